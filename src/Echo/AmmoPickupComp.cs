/*
 * A trigger pickup that reacts when an object tagged Player enters it. It emits one signal asking
 * for an ammo change and a second signal announcing the collection, plays an optional effect and
 * sound, and then destroys itself. m_markedForDestroy keeps the same pickup from being collected
 * twice.
 */
using UnityEngine;
using VelvaLia.Util.Impl;

namespace Echo
{
    public class AmmoPickupComp : MonoBehaviour
    {
        [SerializeField]
        string m_category;
        [SerializeField]
        string m_projectileType;
        [SerializeField]
        int m_value = 10;
        [SerializeField]
        GameObject m_pickupFx;
        [SerializeField]
        string m_collectClipName;

        bool m_markedForDestroy;

        public string Category {  get { return m_category; } }

        // Use this for initialization
        void Start()
        {
            m_markedForDestroy = false;
        }

        void OnTriggerEnter(Collider other)
        {
            if (m_markedForDestroy)
                return;
            if (other.gameObject.CompareTag("Player"))
            {
                // The ammo change is sent before the collected signal, which passes this component
                // so receivers can read Category.
                EchoSignalManager.Instance.EmitSignal<string, string, int>("kChangeWeapAmmoType", m_category, m_projectileType, m_value);
                EchoSignalManager.Instance.EmitSignal<AmmoPickupComp>("AmmoPickupCollected", this);

                if (m_pickupFx != null)
                {
                    // The effect sits at the player's position plus the prefab's own local offset.
                    // It is parented to the player so it follows them, and is removed after 2
                    // seconds.
                    GameObject pickupFx = Instantiate(m_pickupFx, other.transform.position + m_pickupFx.transform.localPosition, other.transform.rotation);
                    if (pickupFx != null)
                    {
                        pickupFx.transform.SetParent(other.transform);
                        TALDEVANGameObject.Exterminate(pickupFx, 2.0f);
                    }
                }
                if (!string.IsNullOrEmpty(m_collectClipName))
                {
                    EchoServiceLocator.singleton.SoundManager.PlayClip(m_collectClipName, 128, 1.0f, false, true, true, true);
                }

                // Destroy only takes effect at the end of the frame, so the flag set next is what
                // blocks another trigger in the meantime.
                Destroy(gameObject);
                m_markedForDestroy = true;

            }
        }

    }
}
