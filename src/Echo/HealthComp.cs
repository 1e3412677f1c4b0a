/*
 * Tracks a game object's health, applies instant and timed damage and healing, and runs the death
 * sequence when health first drops to zero or below. Awake copies the inspector health into the
 * full-health cap. Start resets health to that cap and caches the car component used to scale
 * damage by armour. The TakeDamage overloads, and each Update tick of queued damage-per-second
 * entries, all pass through AddDelta. AddDelta clamps health, updates the slider and health
 * signal, and handles drops, kill signals, effects and removal. Pickups heal through the same
 * AddDelta with a positive delta.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using VelvaLia.Util.Impl;

namespace Echo
{
    public class HealthComp : MonoBehaviour
    {
        public float DeathDelay { get { return m_deathDelay; } }
        public GameObject Drop { get { return m_drop; } set { m_drop = value; } }

        public GameObject HitFxPrefab { get { return m_hitFxPrefab; } }
        /// <summary>
        /// God mode blocks only negative deltas in AddDelta; healing still applies.
        /// </summary>
        public bool GodMode { get { return m_godMode; } set { m_godMode = value; } }
        /// <summary>
        /// Setting Health writes the value directly, skipping the clamp, slider update and signal
        /// that AddDelta applies.
        /// </summary>
        public float Health { get { return m_health; } set { m_health = value; } }
        /// <summary>
        /// FullHealth is the inspector health captured in Awake, not the 10 set on the field below.
        /// </summary>
        public float FullHealth { get { return m_fullHealth; } }

        #region Private Fields
        

        /// <summary>
        /// Should we destroy the game object when health reaches zero?
        /// </summary>
        [SerializeField]
        private bool m_destroyOnZeroHealth = true;

        /// <summary>
        /// If true - damage will not lower health.
        /// </summary>
        private bool m_godMode = false;

        /// <summary>
        /// Amount of time UNITY will wait before deleting the game object. A little delay will allow particle effects and sound to finish.
        /// </summary>
        [SerializeField]
        private float m_deathDelay = 0.0f;

        /// <summary>
        /// The maximum health this instance can have.
        /// </summary>
        [SerializeField]
        private float m_health;

        /// <summary>
        /// The 10 here is overwritten in Awake by the serialized m_health, so it only holds until
        /// then.
        /// </summary>
        private float m_fullHealth = 10f;

        /// <summary>
        /// Place in prefab folder, can be null.
        /// </summary>
        [SerializeField]
        private GameObject m_hitFxPrefab = null;

        /// <summary>
        /// 'Destroyed Explosion' - Should be in the pool prefab folder! MUST COME WITH AN INSTANTIATETXT.
        /// </summary>
        [SerializeField]
        private GameObject m_destroyFxPrefab = null;

        /// <summary>
        /// Optional; when set it shows health as a fraction of full, e.g. 5 of 20 shows 0.25.
        /// </summary>
        [SerializeField]
        private Slider m_healthSlider;

        /// <summary>
        /// Name of the signal emitted with the health fraction; leaving it empty turns the signal
        /// off.
        /// </summary>
        [SerializeField]
        private string m_onHealthChangeSignal;

        /// <summary>
        /// Spawned 1 unit above this object when it dies.
        /// </summary>
        [SerializeField]
        private GameObject m_drop;
        #endregion

        /// <summary>
        /// Cached in Start; while it is null (no CarScript, or before Start) damage is not reduced
        /// by armour.
        /// </summary>
        CarScript m_myCar;

        #region DPS Fields
        /// <summary>
        /// One timed damage source: DPS is applied per second, a share each frame, until DPSTimer
        /// runs out. The attacker and hit type are passed to AddDelta so a kill is credited.
        /// </summary>
        private class DPSEntry
        {
            public DPSEntry( float dps, float duration, GameObject fromCar = null, string hitByType = "" )
            {
                DPS = dps;
                DPSTimer = duration;
                FromCar = fromCar;
                HitByType = hitByType;
            }
            public float DPS;
            public float DPSTimer;
            public GameObject FromCar;
            public string HitByType;
        }

        private List<DPSEntry> m_dpsEntries = new List<DPSEntry>();
        #endregion
        #region Private Methods
        /// <summary>
        /// Reset our health to full (maxHealth).
        /// </summary>
        public void ResetHealth()
        {
            // Restores full health; Start uses it, and so does revive in the level registrar.
            m_health = m_fullHealth;

            if ( m_healthSlider != null )
            {
                m_healthSlider.value = m_health / m_fullHealth;
            }
            
            TryEmitHealthSignal();
        }

        /// <summary>
        /// Initialize things each time the script starts.
        /// </summary>
        private void InitializeForActivate()
        {
            ResetHealth();
        }
        private void Awake()
        {
            // Awake runs before Start, so the cap is fixed before ResetHealth in Start copies it
            // back; e.g. inspector health 50 gives full health 50.
            m_fullHealth = m_health;
        }
        private void Start()
        {
            m_myCar = gameObject.GetComponent<CarScript>();

            InitializeForActivate();
        }
        
        /// <summary>
        /// This overload takes the first contact point as the impact position, so the collision
        /// must have at least one contact.
        /// </summary>
        public void TakeDamage( float damage, Collision collision, GameObject fromCar, string hitByType )
        {
            if ( m_myCar != null )
            {
                // Armour reduces damage linearly, by up to half at armour 7: armour 7 gives 10 *
                // (1 - 0.5) = 5, armour 0 leaves 10 unchanged. CarScript keeps armour within 0..7.
                damage *= (1f - m_myCar.GetArmorLevel()/7f * 0.5f);
            }
            AddDelta( -damage, collision.contacts[0].point, fromCar, hitByType );
        }

        public void TakeDamage( float damage, RaycastHit hitInfo, GameObject fromCar, string hitByType )
        {
            if ( m_myCar != null )
            {
                damage *= (1f - m_myCar.GetArmorLevel()/7f * 0.5f);
            }
            AddDelta( -damage, hitInfo.point, fromCar, hitByType );
        }

        public void TakeDamage( float damage, Vector3 impactPos, GameObject fromCar, string hitByType )
        {
            if ( m_myCar != null )
            {
                damage *= (1f - m_myCar.GetArmorLevel()/7f * 0.5f);
            }
            AddDelta( -damage, impactPos, fromCar, hitByType );
        }

        /// <summary>
        /// Armour is applied once when the entry is queued, so a later armour change does not alter
        /// an entry already running.
        /// </summary>
        public void TakeDamagePerSecond( float dps, float duration, GameObject fromCar, string hitByType )
        {
            if ( m_myCar != null )
            {
                dps *= (1f - m_myCar.GetArmorLevel()/7f * 0.5f);
            }

            m_dpsEntries.Add( new DPSEntry( dps, duration, fromCar, hitByType ) );
        }

        private void Update()
        {
            // Iterates backwards so RemoveAt does not skip the entry that shifts into the removed
            // slot.
            for ( int i = m_dpsEntries.Count - 1; i >= 0; --i )
            {
                // Per-frame share of the rate, e.g. 4 per second at 0.02 s gives 0.08, taken off
                // health.
                float dps = m_dpsEntries[i].DPS * Time.deltaTime;

                // Per-second damage lands at this object's own position rather than at an impact
                // point.
                AddDelta( -dps, transform.position, m_dpsEntries[i].FromCar, m_dpsEntries[i].HitByType );

                m_dpsEntries[i].DPSTimer -= Time.deltaTime;
                // The last tick still applies a full frame share: duration 1 s at 0.3 s frames
                // runs four ticks (timer 0.7, 0.4, 0.1, -0.2), which is 1.2 s worth of damage.
                if ( m_dpsEntries[i].DPSTimer <= 0.0f )
                {
                    m_dpsEntries.RemoveAt( i );
                }
            }
        }

        /// <summary>
        /// Add a delta to our health. This includes a negative number to subtract health.
        /// </summary>
        public void AddDelta( float delta, Vector3 _impactPos, GameObject fromCar, string hitByType )
        {
            // Objects whose name contains Boss ignore static hazard hits entirely, with no flash
            // and no wobble.
            if ( name.Contains( "Boss" ) && ( hitByType == "StaticHazard" ) )
            {
                return;
            }

            // The flash fires for any damage, even in god mode or when the object is already dead.
            if ( delta < 0f )
            {
                TakeDamageFlash flash = GetComponent<TakeDamageFlash>();
                if ( flash != null )
                {
                    flash.Flash();
                }
            }

            var healthBefore = m_health;
            if ( m_godMode == false || delta > 0 )
            {
                m_health = m_health + delta;
            }
            
            // Health is capped at full but has no lower bound, so it can go below zero.
            if ( m_health > m_fullHealth )
            {
                m_health = m_fullHealth;
            }

            // Death handling runs only on the hit that takes health from above zero to zero or
            // below. E.g. 3 minus 5 gives -2 and dies once. Any later delta still changes health
            // but returns here, skipping the slider, the signal and a second death.
            if ( healthBefore <= 0f)
            {
                return;
            }

            if ( m_healthSlider != null )
            {
                m_healthSlider.value = m_health / m_fullHealth;

            }
            TryEmitHealthSignal();

            CarScript cr = gameObject.GetComponent<CarScript>();

            // Pickup heals do not wobble the car.
            if ( cr != null && hitByType != "Pickup" )
            {
                cr.WobbleImpact( _impactPos, hitByType );
            }

            if (m_health <= 0)
            {
                if( m_drop != null )
                {
                    // The drop keeps this object's rotation.
                    Instantiate( m_drop, new Vector3( transform.position.x, transform.position.y + 1f, transform.position.z ), transform.rotation );
                }

                // Kill credit: a Player-tagged attacker causes PlayerDestroyedObj to be emitted
                // with this object, 25, false and the hit type.
                if( fromCar != null && fromCar.CompareTag("Player") )
                {
                    EchoSignalManager.Instance.EmitSignal<GameObject,int,bool,string>("PlayerDestroyedObj", gameObject, 25, false, hitByType);
                }

                // When the player itself dies the state machine is told. If the killer is a
                // BossCream or BossJet object, the lose title is shown as well.
                if ( gameObject.CompareTag("Player") )
                {
                    EchoSignalManager.Instance.EmitSignal<string>( "SetStateTrigger", "Player Dieing" );
                    if ( fromCar != null )
                    {
                        if ( fromCar.name.Contains( "BossCream" )  || fromCar.name.Contains( "BossJet" ) )
                        {
                            EchoSignalManager.Instance.EmitSignal( "kDisplayYouLoseTitle" );
                        }
                    }
                }

                //FX
                if ( m_destroyFxPrefab != null )
                {
                    //position the fx
                    Vector3 fxPos = _impactPos;
                    Quaternion rot = transform.rotation;
                    
                    // The player's death effect is raised 1 unit and becomes the camera target;
                    // OnRevive in the registrar points the camera back at the car.
                    if ( gameObject == EchoServiceLocator.singleton.PlayerCar.gameObject )
                    {
                        fxPos.y += 1f;
                    }

                    GameObject fx = Instantiate( m_destroyFxPrefab, fxPos, rot );

                    // Passes the car's speed (0 for objects without a CarScript) to any SetSpeed
                    // receiver on the effect.
                    fx.SendMessage( "SetSpeed", cr != null ? cr.Speed : 0f, SendMessageOptions.DontRequireReceiver );

                    if ( gameObject == EchoServiceLocator.singleton.PlayerCar.gameObject )
                    {
                        EchoServiceLocator.singleton.CameraMgr.SetTarget( fx );
                    }

                    float fxTime = 0f;

                    //delete the fx
                    var selfDestructScript = fx.GetComponent<SelfDestruct>();
                    // If the effect has a SelfDestruct script, that script's timer gives fxTime
                    // and this code does not schedule the effect's removal. Otherwise fxTime is
                    // the particle duration, or 1 s with no particle system, and the effect is
                    // removed after it.
                    if ( selfDestructScript )
                    {
                        fxTime = selfDestructScript.selfdestruct_in;
                    }
                    else
                    {
                        var particleFX = fx.GetComponent<ParticleSystem>();
                        fxTime = particleFX != null ? particleFX.duration : 1.0f;
                        fx.Exterminate( fxTime );
                    }
                    
                    if ( m_destroyOnZeroHealth == true )
                    {
                        // A positive death delay goes through the prefab factory. With no delay
                        // the object lingers for fxTime with its mesh renderers hidden, so it
                        // disappears at once while the effect plays.
                        if ( m_deathDelay > 0.0f )
                            EchoServiceLocator.singleton.PrefabFactory.Exterminate( gameObject, m_deathDelay ); //wait a little bit to delete our self so the fx doesn't abrubtly cut off
                        else
                        {
                            gameObject.Exterminate( fxTime );
                            foreach( var child in gameObject.GetComponentsInChildren<MeshRenderer>() )
                            {
                                child.enabled = false;
                            }
                        }
                    }
                }
                else if ( m_destroyOnZeroHealth == true )
                {
                    // With no destroy effect, removal uses the death delay directly.
                    EchoServiceLocator.singleton.PrefabFactory.Exterminate( gameObject, m_deathDelay );
                }
                //tell gameObject that we are destroyed
                gameObject.SendMessage( "HealthWentToZero", !string.IsNullOrEmpty( hitByType ) ? hitByType : string.Empty, SendMessageOptions.DontRequireReceiver );
            }
            else if ( hitByType == "Fodder" || hitByType == "Player" ) // some objects are stopped while hit, this code is to prevent multiple small hit fx for those objects
            {
                // A hit effect is shown only for Fodder or Player hits that did not kill. It is
                // parented to this object so it follows it, and is removed after the particle
                // duration or 1 s.
                if ( m_hitFxPrefab != null )
                {
                    Vector3 fxPos = _impactPos;
                    Quaternion rot = transform.rotation;
                    GameObject fx = Instantiate( m_hitFxPrefab, fxPos, rot );
                    fx.transform.SetParent( transform );

                    var particleFX = fx.GetComponent<ParticleSystem>();
                    var fxTime = particleFX != null ? particleFX.duration : 1.0f;
                    fx.Exterminate( fxTime );
                }
            }
        }
        #endregion

        /// <summary>
        /// Does nothing when no signal name is set.
        /// </summary>
        private void TryEmitHealthSignal()
        {
            if ( !string.IsNullOrEmpty( m_onHealthChangeSignal ) )
            {
                // Sends health as a fraction of full, e.g. 5 of 20 sends 0.25; because health has
                // no lower bound the value can be negative.
                EchoSignalManager.Instance.EmitSignal<float>( m_onHealthChangeSignal, m_health / m_fullHealth );
            }
        }
    }

}
