/*
 * Drives a pooled projectile that flies each frame along a direction and can steer toward a
 * target. It adds the launcher's speed at launch to world z and ray-casts over the distance just
 * travelled to find hits. On a hit it scales the damage, spawns a hit effect, emits a signal and
 * returns itself through the prefab factory. Activation, from the pool or from Start, resets the
 * movement state and schedules removal after the duration. SetLauncher and SetTarget then supply
 * the launch speed and the homing settings. OnPoolStart clears the target, so a target set before
 * it is lost.
 */
using UnityEngine;
using VelvaLia.Util.API;
using VelvaLia.Math;
using VelvaLia.Extentions;
using VelvaLia.Util.Impl;

namespace Echo
{
    public class Projectile : MonoBehaviour, IPoolable, IProjectile
    {
        /// <summary>
        /// Size reported to the pool through GetInitialPoolSize.
        /// </summary>
        [SerializeField] private int        m_initialPoolSize = 5;

        [SerializeField] private float      m_damage = 10;
        [SerializeField] private string     m_weaponId = string.Empty;
        [SerializeField] private float      m_speed = 50;
        [SerializeField] private float      m_duration = 4.0f;
        [SerializeField] private GameObject m_hitFxPrefab;

        private string      m_typeId;
        private GameObject  m_launcher;
        private GameObject  m_target;
        private float       m_targetSpeed;
        /// <summary>
        /// The three homing values start at -1. A smoother at or below zero turns off that axis of
        /// steering, and a radius of -1 means steering at any distance.
        /// </summary>
        private float       m_pitchSmoother = -1;
        private float       m_headingSmoother = -1;
        private float       m_homingRadius = -1;
        private float       m_activeTime;
        /// <summary>
        /// Speed added to world z on every frame of flight. It falls back to 1 when the launcher
        /// has no CarScript.
        /// </summary>
        private float       m_launcherSpeedAtLaunch;
        private Vector3     m_movement;
        private Vector3     m_normalizedMovementDirVec;
        private Vector3     m_prevTrans;
        /// <summary>
        /// Stays zero until the first Update after activation and then holds the first direction of
        /// flight. It is used to detect a projectile that has turned back.
        /// </summary>
        private Vector3     m_startingMovementDirVec;
        private int         m_weaponUpgradeCategory;

        public float        Damage
        {
            get { return m_damage; }
            set { m_damage = value; }
        }

        public float        Speed
        {
            get { return m_speed; }
            set { m_speed = value; }
        }

        public float        Duration
        {
            get { return m_duration; }
            set { m_duration = value; }
        }

        public GameObject   HitFxPrefab
        {
            get { return m_hitFxPrefab; }
            set { m_hitFxPrefab = value; }
        }

        public string       WeaponId
        {
            get { return m_weaponId; }
        }

        public GameObject   Launcher
        {
            get { return m_launcher; }
        }

        public int          GetInitialPoolSize()
        {
            return m_initialPoolSize;
        }

        public PoolExpandType GetPoolExpandType()
        {
            return PoolExpandType.INCREMENT;
        }

        public void         OnPoolCreate()
        {
        }

        public void         OnPoolGet()
        {
            InitializeForActivate();
        }

        public void         OnPoolStart()
        {
            m_target = null;
        }

        public void         OnRepool()
        {
        }

        /// <summary>
        /// Runs on Start and on each pool get. It schedules removal after m_duration and takes the
        /// current forward as the flight direction. It also sets the audio volume to the sound
        /// manager's SFX volume.
        /// </summary>
        private void        InitializeForActivate()
        {
            EchoServiceLocator.singleton.GlobalPrefabFactory.Exterminate(gameObject, m_duration);
            transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
            m_normalizedMovementDirVec = transform.forward;
            // Zeroing this makes Update capture a fresh starting direction on the next frame.
            m_startingMovementDirVec = Vector3.zero;
            m_prevTrans = transform.position;
            m_activeTime = 0.0f;

            AudioSource audio = GetComponent<AudioSource>();

            if (audio != null)
            {
                audio.volume = EchoServiceLocator.singleton.SoundManager.SFXVolume;
            }
        }

        private void        Start()
        {
            InitializeForActivate();
        }

        private void        OnDestroy()
        {
        }

        public void         SetWeaponUpgradeCategory(int _value)
        {
            m_weaponUpgradeCategory = _value;
        }

        public void         SetTypeId(string typeId)
        {
            m_typeId = typeId;
        }

        /// <summary>
        /// Calls GetComponentInParent on launcher, so launcher must not be null.
        /// </summary>
        public void         SetLauncher(GameObject launcher)
        {
            m_launcher = launcher;

            CarScript carScript = launcher.GetComponentInParent<CarScript>();
            
            if (carScript != null)
            {
                m_launcherSpeedAtLaunch = carScript.Speed;
            }
            else
            {
                m_launcherSpeedAtLaunch = 1.0f;
            }
        }

        /// <summary>
        /// With a weapon id, both smoothers are multiplied by that weapon's homing modifier. For
        /// example, 0.5 with a modifier of 2 gives 1.
        /// </summary>
        public void         SetTarget(GameObject target, float pitchSmoother, float headingSmoother, float homingRadius)
        {
            m_target = target;
            m_pitchSmoother = pitchSmoother;
            m_headingSmoother = headingSmoother;
            m_homingRadius = homingRadius;
            
            if (string.IsNullOrEmpty(m_weaponId) == false)
            {
                float homingModifier = EchoServiceLocator.singleton.GameInfo.GetWeaponHomingModifier(m_weaponId);
                m_pitchSmoother *= homingModifier;
                m_headingSmoother *= homingModifier;
            }

            if (m_target != null)
            {
                CarScript carScript = m_target.GetComponentInParent<CarScript>();

                if (carScript != null)
                {
                    m_targetSpeed = carScript.Speed;
                }
            }
        }

        private void        Update()
        {
            // Without active pitch steering, the height eases 10% of the way toward 1 each frame.
            // For example, y = 3 becomes 2.8.
            if (m_target == null || m_pitchSmoother <= 0)
            {
                Vector3 pos = transform.position;
                pos.y = Mathf.Lerp(pos.y, 1.0f, 0.1f);
                transform.position = pos;
            }

            m_activeTime += Time.deltaTime;

            if (m_target != null)
            {
                if (m_pitchSmoother > 0 || m_headingSmoother > 0)
                {
                    UpdateTracking();
                }
            }

            // Captured after any tracking in the first frame, so the initial turn toward the
            // target counts as the start.
            if (m_startingMovementDirVec.magnitude == 0.0f)
            {
                m_startingMovementDirVec = m_normalizedMovementDirVec;
            }

            UpdateMovement();
        }

        /// <summary>
        /// Moves the projectile and checks for hits along the segment just covered. It then removes
        /// a projectile whose direction has turned more than 90 degrees from its start.
        /// </summary>
        private void        UpdateMovement()
        {
            float moveSpeed = m_speed;

            if (string.IsNullOrEmpty(m_weaponId) == false)
            {
                float speedModifier = EchoServiceLocator.singleton.GameInfo.GetWeaponSpeedModifier(m_weaponId);
                moveSpeed *= speedModifier;
            }

            // When an AI car's projectile flies with negative z, the launch speed added to z is
            // halved. This repeats on each such frame.
            if (m_normalizedMovementDirVec.z < 0)
            {
                CarScript carScript = m_launcher != null ? m_launcher.GetComponentInParent<CarScript>() : null;
                if (carScript && carScript.CompareTag("AiCar"))
                {
                    m_launcherSpeedAtLaunch *= 0.5f;
                }
            }

            m_movement = m_normalizedMovementDirVec * moveSpeed;

            // LookRotation needs a non-zero vector, so a stationary projectile keeps its rotation.
            if (m_movement.magnitude > 0)
            {
                transform.rotation = Quaternion.LookRotation(m_movement);
            }

            // Added after the rotation is set, so the facing shows only the projectile's own
            // direction and not the launcher's forward speed.
            m_movement.z += m_launcherSpeedAtLaunch;

            m_prevTrans = transform.position;
            transform.position = transform.position + (m_movement * Time.deltaTime);

            var moveDir = (transform.position - m_prevTrans);
            moveDir.Normalize();

            // Reach scales with the square of the z component. Flying straight along z gives 5,
            // and at 45 degrees (z ≈ 0.707) it gives about 2.5.
            float reach = 5.0f * (moveDir.z * moveDir.z);

            // A stationary projectile sinks halfway to the ground each frame. The ray then starts
            // 10 units ahead in z and points back along -z to the current position.
            if (moveSpeed == 0.0f)
            {
                Vector3 dustPos = transform.position;
                dustPos.y = Mathf.Lerp(dustPos.y, 0.0f, 0.5f);
                transform.position = dustPos;

                moveDir = new Vector3(0.0f, 0.0f, -1.0f);
                reach = 10.0f;
            }

            var checkVec = moveDir * reach;
            var checkPos = transform.position;
            // The ray starts reach units behind the current position and ends at it, which covers
            // the movement just made.
            var origin = checkPos - checkVec;
            RaycastHit hit;
            int layerMask = LayerMask.GetMask("Fodder");
            layerMask |= LayerMask.GetMask("Player");
            layerMask |= LayerMask.GetMask("AiCar");
            layerMask |= LayerMask.GetMask("StaticHazard");
            layerMask |= LayerMask.GetMask("FodderRamp");

            if (Physics.Raycast(origin, moveDir, out hit, reach, layerMask))
            {
                HealthComp         target = hit.collider.gameObject.GetComponent<HealthComp>();
                CarScript          launcherCarScript = m_launcher != null ? m_launcher.GetComponentInParent<CarScript>() : null;
                CarScript          hitCarScript = hit.collider.gameObject.GetComponentInParent<CarScript>();
                bool               ignoreMyShots = false;
                
                // Hits between two AI cars are ignored, so AI shots pass through other AI cars.
                if (launcherCarScript && hitCarScript)
                {
                    if (launcherCarScript.CompareTag("AiCar") && hitCarScript.CompareTag("AiCar"))
                    {
                        ignoreMyShots = true;
                    }
                }

                if (ignoreMyShots == false)
                {
                    // A launcher without a CarScript can hit anything. Otherwise the projectile
                    // skips the car that fired it.
                    if (launcherCarScript == null || launcherCarScript != hitCarScript)
                    {
                        GameObject  launcherGO = null;
                        if (launcherCarScript != null)
                        {
                            launcherGO = launcherCarScript.gameObject;
                        }

                        CarScript   carScript = m_launcher != null ? m_launcher.GetComponentInParent<CarScript>() : null;
                        // Base damage is scaled by the launcher's upgrade percentage for this
                        // category. For example, 10 with 0.2 gives 12, a weapon modifier of 1.5
                        // makes it 18, and a consecutive-hit modifier of 2 makes it 36.
                        float       totalDamage = m_damage;
                        if (carScript != null)
                        {
                            float   weaponUpgradePercentage = carScript.GetWeaponUpgradePercentage(m_weaponUpgradeCategory);
                            totalDamage = m_damage * (1.0f + weaponUpgradePercentage);
                        }

                        if (string.IsNullOrEmpty(m_weaponId) == false)
                        {
                            float       damageModifier = EchoServiceLocator.singleton.GameInfo.GetWeaponDamageModifier(m_weaponId);
                            // With a weapon id, the upgraded damage is also scaled by the weapon
                            // modifier.
                            totalDamage *= damageModifier;

                            if (launcherCarScript != null)
                            {
                                PlayerWeaponManager playerWeaponManager = launcherCarScript.GetComponent<PlayerWeaponManager>();
                                // The consecutive-hit bonus applies only when the launcher's last
                                // run of hits was with this same weapon and its count is above
                                // zero.
                                if (playerWeaponManager != null && playerWeaponManager.ConsecutiveHitWeaponId == m_weaponId && playerWeaponManager.ConsecutiveHitCount > 0)
                                {
                                    totalDamage *= EchoServiceLocator.singleton.GameInfo.GetConsecutiveHitDamageModifier(m_weaponId, playerWeaponManager.ConsecutiveHitCount);
                                }
                            }
                        }

                        // When the launcher is the player car and KillerWeapons is set, damage is
                        // multiplied by a million.
                        if (launcherCarScript != null && launcherCarScript == EchoServiceLocator.singleton.PlayerCar && launcherCarScript.KillerWeapons)
                        {
                            totalDamage = totalDamage * 1000000;
                        }

                        if (m_hitFxPrefab != null)
                        {
                            // The effect is raised 1 unit and pulled back 1 unit in z when the hit
                            // is not on a car. It is parented to a hit car so it moves with it.
                            var         hitFxPos = hit.point;
                            hitFxPos.y += 1;

                            if (hitCarScript == null)
                            {
                                hitFxPos.z -= 1;
                            }

                            var         rotVals = transform.rotation;
                            GameObject  go = Instantiate(m_hitFxPrefab, hitFxPos, rotVals);

                            if (hitCarScript != null)
                            {
                                go.transform.SetParent(hitCarScript.transform);
                            }

                            ParticleSystem  particleSystem = go.GetComponent<ParticleSystem>();
                            // The effect lives for its particle system's duration, or 1 second
                            // without one.
                            float           duration = particleSystem != null ? particleSystem.duration : 1.0f;

                            TALDEVANGameObject.Exterminate(go, duration);
                        }

						if (target)
                        {
							target.TakeDamage(totalDamage, hit, launcherGO, m_typeId);
                        }

                        EchoSignalManager.Instance.EmitSignal("ProjectileHit", this, launcherCarScript, hitCarScript);

                        // The impact clip plays for every projectile type except "bullet01".
                        if (m_typeId != "bullet01")
                        {
                            EchoServiceLocator.singleton.SoundManager.PlayClip("Missile Impact");
                        }

                        // Removed at once so the same projectile cannot hit again on a later
                        // frame.
                        EchoServiceLocator.singleton.GlobalPrefabFactory.Exterminate(gameObject, 0.0f);
                    }
                }
            }

            if (Vector3.Dot(m_startingMovementDirVec, m_normalizedMovementDirVec) < 0)
            {
                EchoServiceLocator.singleton.GlobalPrefabFactory.Exterminate(gameObject, 0.1f);
            }
        }
        
        /// <summary>
        /// Rotates toward the target's collider position only while the target is within the homing
        /// radius. Pitch and heading are eased separately through TALDEVANMath.SmoothEasyInAngle in
        /// radians, then converted back to degrees. Roll is kept.
        /// </summary>
        private void        UpdateTracking()
        {
            Vector3     targetVec = m_target.GetColliderPosition() - gameObject.GetColliderPosition();

            if (m_homingRadius == -1 || targetVec.magnitude <= m_homingRadius)
            {
                Quaternion  lookRot = Quaternion.LookRotation(targetVec);
                Vector3     targetRot = lookRot.eulerAngles;
                float       setPitch;
                float       setHeading;

                setPitch = transform.rotation.eulerAngles.x;

                if (m_pitchSmoother > 0)
                {
                    setPitch = (180.0f / Mathf.PI) * TALDEVANMath.SmoothEasyInAngle(setPitch * (Mathf.PI / 180.0f), targetRot.x * (Mathf.PI / 180.0f), m_pitchSmoother, Time.deltaTime * 0.003f);
                }

                setHeading = transform.rotation.eulerAngles.y;

                if (m_headingSmoother > 0)
                {
                    setHeading = (180.0f / Mathf.PI) * TALDEVANMath.SmoothEasyInAngle(setHeading * (Mathf.PI / 180.0f), targetRot.y * (Mathf.PI / 180.0f), m_headingSmoother, Time.deltaTime * 0.003f);
                }

                transform.rotation = Quaternion.Euler(new Vector3(setPitch, setHeading, transform.rotation.eulerAngles.z));
                // The flight direction follows the new facing, so the steering takes effect in
                // UpdateMovement on the same frame.
                m_normalizedMovementDirVec = transform.forward;

                // Within 5 units both smoothers drop to zero, so steering stops for good. Update
                // then eases the height toward 1.
                if (targetVec.magnitude < 5)
                {
                    m_pitchSmoother = 0.0f;
                    m_headingSmoother = 0.0f;
                }
            }
        }

        /// <summary>
        /// Physics contacts apply only the base m_damage, without the upgrade, weapon or
        /// consecutive-hit scaling of the ray hit. The launcher's own car is excluded.
        /// </summary>
        private void        OnCollisionEnter(Collision collision)
        {
            HealthComp      target = collision.collider.gameObject.GetComponent<HealthComp>();

            if (target != null)
            {
                CarScript   launcherCarScript = m_launcher != null ? m_launcher.GetComponentInParent<CarScript>() : null;
                CarScript   hitCarScript = collision.collider.gameObject.GetComponentInParent<CarScript>();

                if (launcherCarScript == null || launcherCarScript != hitCarScript)
                {
                    target.TakeDamage(m_damage, collision, launcherCarScript != null ? launcherCarScript.gameObject : null, m_typeId);
                    TALDEVANGameObject.Exterminate(gameObject, 0);
                }
            }
        }

        /// <summary>
        /// Removes projectiles that reach the cleanup trigger behind the player, unless they carry
        /// DontCleanUp.
        /// </summary>
        private void        OnTriggerEnter(Collider _other)
        {
            if (_other.CompareTag("PlayerRearCleanupTrigger"))
            {
                if (GetComponent<DontCleanUp>() == null)
                {
                    EchoServiceLocator.singleton.GlobalPrefabFactory.Exterminate(gameObject, 0.0f);
                }
            }
        }
        
        /// <summary>
        /// Leaving a trigger collider tagged Player emits a near miss. This happens only for
        /// projectiles fired by a car other than the player car.
        /// </summary>
        private void        OnTriggerExit(Collider _other)
        {
            if (_other.CompareTag("Player"))
            {
                if (_other.isTrigger == true)
                {
                    CarScript   launcherCarScript = m_launcher != null ? m_launcher.GetComponentInParent<CarScript>() : null;
                    if (launcherCarScript != null && launcherCarScript != EchoServiceLocator.singleton.PlayerCar)
                    {
                        EchoSignalManager.Instance.EmitSignal("ProjectileNearMiss", this);
                    }
                }
            }
        }
    }
}
