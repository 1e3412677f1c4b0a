using UnityEngine;

namespace Echo
{
    /// <summary>
    /// Turns the car's body with its steering: the body yaws by the heading value times
    /// m_headingScale, on top of BodyHeading (180 drives facing backward).
    /// </summary>
    public class CarVisualDynScript : MonoBehaviour
    {
        [SerializeField] private Transform m_body = null;
        [SerializeField] private float m_headingScale = 10.0f;
        [SerializeField] private float m_smoothing = 5.0f;

        private float m_headingValue;
        private float m_bodyHeading;

        public float BodyHeading
        {
            set { m_bodyHeading = value; }
        }

        public void SetNewHeadingValue(float value)
        {
            m_headingValue = value;
        }

        void Update()
        {
            if (m_body == null)
            {
                return;
            }

            float goal = m_bodyHeading + m_headingValue * m_headingScale;
            float yaw = Mathf.LerpAngle(m_body.localEulerAngles.y, goal, Mathf.Clamp01(m_smoothing * Time.deltaTime));
            m_body.localRotation = Quaternion.Euler(0.0f, yaw, 0.0f);
        }
    }
}
