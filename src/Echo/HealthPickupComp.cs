/*
 * A pooled health pickup that heals a Player-tagged object on trigger contact by a fraction of its
 * full health. It plays sounds and an effect, announces the pickup, and hands itself back to the
 * prefab factory. OnPoolGet and Start clear the destroy flag, so a reused pickup can be collected
 * again.
 */
using UnityEngine;
using VelvaLia.Util.Impl;

namespace Echo
{
    public class HealthPickupComp : TALDEVANPoolable_Generic
    {
        public override void OnPoolGet()
        {
            InitializeForActivate();
        }

        /// <summary>
        /// Fraction of the collector's full health to heal, e.g. 0.1 of 50 gives 5.
        /// </summary>
        [SerializeField]
        private float m_value = .1f;

        [SerializeField]
        private GameObject m_pickupFx;

        [SerializeField]
        private string m_collectClipName;

        /// <summary>
        /// A positive height pins the pickup's Y to this value every frame; zero or less leaves its
        /// position alone.
        /// </summary>
        public float m_height;

        private float m_timeSinceStart;

        /// <summary>
        /// Set after collection so further trigger contacts are ignored until OnPoolGet clears it.
        /// </summary>
        private bool m_markedForDestroy;

        private void InitializeForActivate()
        {
            m_markedForDestroy = false;
        }
        
        private void Start()
        {
            InitializeForActivate();
            m_timeSinceStart = 0;
        }
        private void Awake()
        { }
        private void OnDestroy()
        { }

        public void setObjToFollow( GameObject _objToFollow )
        {}

        private void Update()
        {
            if ( m_height <= 0f )
            {
                return;
            }

            m_timeSinceStart += Time.deltaTime;
            transform.position = new Vector3( transform.position.x, m_height, transform.position.z );
        }
        void OnTriggerEnter( Collider other )
        {
            if ( m_markedForDestroy )
            {
                return;
            }

            if ( other.gameObject.CompareTag( "Player" ) )
            {
                HealthComp hc = other.gameObject.GetComponent<HealthComp>();
                
                if ( hc != null )
                {
                    // The heal goes through AddDelta with hit type Pickup, which skips the car
                    // wobble and caps health at full.
                    hc.AddDelta( m_value * hc.FullHealth, gameObject.transform.position, null, "Pickup" );
                    EchoServiceLocator.singleton.SoundManager.PlayClip( "Health Charge", 128, 0.5f, false, true, true, true );
                    if ( m_pickupFx != null )
                    {
                        // The effect is placed at the player plus the prefab's local offset,
                        // parented to the player so it follows, and removed after 2 s.
                        GameObject gPickupFx = Instantiate( m_pickupFx, ( hc.gameObject.transform.position + m_pickupFx.transform.localPosition ), hc.gameObject.transform.rotation );
                        if ( gPickupFx != null )
                        {
                            gPickupFx.transform.SetParent( hc.gameObject.transform );
                            gPickupFx.Exterminate( 2f );
                        }
                    }
                }
                
                // The collect clip plays even when the player has no HealthComp.
                if ( !string.IsNullOrEmpty( m_collectClipName ) )
                {
                    EchoServiceLocator.singleton.SoundManager.PlayClip( m_collectClipName, 128, 1f, false, true, true, true );
                }

                EchoSignalManager.Instance.EmitSignal<HealthPickupComp>( "HealthPickupCollected", this );
                
                // The flag is set after handing back so no second contact is processed before
                // reuse.
                EchoServiceLocator.singleton.PrefabFactory.Exterminate( gameObject, 0f );
                m_markedForDestroy = true;
            }
        }
    }
}
