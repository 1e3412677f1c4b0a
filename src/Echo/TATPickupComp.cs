/*
 * Turns a trigger collider into a one-time pickup. The first object tagged "Player" to enter emits
 * "kActivateTAT" and gets an optional effect attached, and the pickup is destroyed.
 */
using VelvaLia.Util.Impl;
using UnityEngine;

namespace Echo
{
    /// <summary>
    /// Makes car gain TAT capability
    /// </summary>
    public class TATPickupComp : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_pickupFx;

        /// <summary>
        /// Destroy takes effect only at the end of the frame, so this flag stops a second trigger
        /// in the same frame from emitting the signal again.
        /// </summary>
        bool m_markedForDestroy = false;

        void Start()
        {
            m_markedForDestroy = false;
        }

        void OnTriggerEnter(Collider other)
        {
            if (m_markedForDestroy)
            {
                return;
            }

            if (other.gameObject.CompareTag("Player"))
            {
                EchoSignalManager.Instance.EmitSignal("kActivateTAT");

                if (m_pickupFx != null)
                {
                    var go = Instantiate(m_pickupFx, other.transform.position, other.transform.rotation);
                    if (go != null)
                    {
                        go.transform.SetParent(other.transform);
                        TALDEVANGameObject.Exterminate(go, 2.0f);
                    }
                }

                // Make the pickup disappear and become inactive
                Destroy(gameObject);

                m_markedForDestroy = true;
            }
        }
    }
}
