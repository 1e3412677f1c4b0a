/*
 * Keeps an object moving forward with the player car each frame, either pinned to its starting
 * position offset by the car's Z or advanced by the car's speed.
 */
using SplineKitPro;
using UnityEngine;

namespace Echo
{
    /// <summary>
    /// Moves a gameobject along with the player car
    /// </summary>
    public class SplineMover : MonoBehaviour
    {
        [SerializeField]
        private float m_speed = 0.0f;
        /// <summary>
        /// Captured in Start; with m_matchPlayerZ, a start Z of 10 and a car at Z 250 place the
        /// object at Z 260.
        /// </summary>
        private Vector3 m_origPos;
        [SerializeField]
        private bool m_matchPlayerZ = true;

        private bool m_moveEnabled = true;

        void Start()
        {
            m_origPos = transform.position;
        }

        void LateUpdate()
        {
            if (m_moveEnabled &&
                EchoServiceLocator.singleton &&
                EchoServiceLocator.singleton.PlayerCar != null)
            {
                if (m_matchPlayerZ)
                {
                    transform.position = new Vector3(
                        m_origPos.x, m_origPos.y, m_origPos.z + EchoServiceLocator.singleton.PlayerCar.transform.position.z);
                }
                else
                {
                    transform.position += Vector3.forward * EchoServiceLocator.singleton.PlayerCar.Speed * Time.deltaTime;
                }
            }
        }

        /// <summary>
        /// Any nonzero fValue enables movement; zero freezes the object where it is.
        /// </summary>
        void SetMoveEnabled(SKCmd cmd)
        {
            m_moveEnabled = cmd.fValue == 0 ? false : true;
        }
    }
}
