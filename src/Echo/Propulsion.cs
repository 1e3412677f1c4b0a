using UnityEngine;

namespace Echo
{
    /// <summary>
    /// The engine of a boss car: while it is enabled, the speed it is given becomes the speed its
    /// CarScript eases toward.
    /// </summary>
    public class Propulsion : MonoBehaviour
    {
        private float m_speed;

        public float Speed
        {
            get { return m_speed; }
            set
            {
                m_speed = value;
                if (isActiveAndEnabled)
                {
                    GetComponent<CarScript>().SetTargetSpeed(value);
                }
            }
        }
    }
}
