using UnityEngine;

namespace Echo
{
    /// <summary>
    /// Spins a car's wheels to match its driving speed.
    /// </summary>
    public class Propulsion : MonoBehaviour
    {
        [SerializeField] private Transform[] m_wheels = new Transform[0];
        [SerializeField] private float m_wheelRadius = 0.5f;

        public float Speed { get; set; }

        void Update()
        {
            float degrees = Speed * Time.deltaTime / m_wheelRadius * Mathf.Rad2Deg;
            foreach (Transform wheel in m_wheels)
            {
                wheel.Rotate(Vector3.right, degrees);
            }
        }
    }
}
