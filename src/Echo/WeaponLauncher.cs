/*
 * Serves as a launch point that spawns projectiles, plays a muzzle flash and can turn its heading
 * toward a target. Shoot takes the projectile prefab from the weapon manifest at the stored weapon
 * level, falls back to the global prefab factory, and then configures the projectile through
 * IProjectile. TATViewLoc exposes the camera pose that the targeting manager blends to. Update
 * eases the yaw toward the target given by SetTarget when m_headingSmoother is positive.
 */
using UnityEngine;
using VelvaLia.Extentions;

namespace Echo 
{
    public class WeaponLauncher : MonoBehaviour
    {
        /// <summary>
        /// USE_Z keeps only the z part of the fire direction. For example, forward (0.6,0.2,0.77)
        /// becomes (0,0,0.77), so the launch faces world +z.
        /// </summary>
        enum LaunchRotConfig
        {
            USE_Z,
            USE_FIRE_LOC
        }

        [SerializeField] private LaunchRotConfig m_launchRotConfig;
        [SerializeField] private string m_muzzleFlash;
        [SerializeField] private Transform m_fireLoc;
        [SerializeField] private Transform m_tatViewLoc;
        [SerializeField] private string m_launcherId = null;

        private GameObject m_target;
        private float m_muzzleFlashTimer;
        /// <summary>
        /// Created on the first flash and reused afterwards, parented to the launcher so it follows
        /// it.
        /// </summary>
        private GameObject m_muzzleFlashPfx;

        /// <summary>
        /// Heading turning only runs when this is above zero, so the default -1 leaves the
        /// launcher's rotation alone.
        /// </summary>
        [SerializeField] private float m_headingSmoother = -1.0f;

        /// <summary>
        /// Looks up CarScript in the parents on every read.
        /// </summary>
        public float speed
        {
            get {
                CarScript carScript = GetComponentInParent<CarScript>();
                return carScript.Speed;
            }
        }

        public Vector3 launchPos
        {
            get {
                return m_fireLoc.position;
            }
        }

        public Quaternion launchRot
        {
            get {
                return GetLaunchRotation();
            }
        }

        public Transform TATViewLoc
        {
            get {
                return m_tatViewLoc;
            }
        }

        public Transform FireLoc
        {
            get {
                return m_fireLoc;
            }
        }

        public string LauncherId
        {
            get { return m_launcherId; }
        }

        public void SetTarget( GameObject target )
        {
            m_target = target;
        }
        
        /// <summary>
        /// An empty effect name skips the flash entirely. Later calls replay the existing particle
        /// system instead of spawning another one.
        /// </summary>
        public void StartMuzzleFlash()
        {
            if (string.IsNullOrEmpty(m_muzzleFlash))
            {
                return;
            }

            if (m_muzzleFlashPfx != null)
            {
                ParticleSystem system = m_muzzleFlashPfx.GetComponent<ParticleSystem>();
                system.Play();
            }
            else
            {
                m_muzzleFlashPfx = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("ParticleFX", m_muzzleFlash, launchPos, m_fireLoc.rotation);
                if (m_muzzleFlashPfx != null)
                {
                    m_muzzleFlashPfx.transform.SetParent(transform);
                }
            }
        }

        public void StopMuzzleFlash()
        { 
            if (m_muzzleFlashPfx != null)
            {
                ParticleSystem system = m_muzzleFlashPfx.GetComponent<ParticleSystem>();

                system.Stop();
            }
        }

        private Quaternion GetLaunchRotation()
        {
            if (m_launchRotConfig == LaunchRotConfig.USE_Z)
            {
                Vector3 dir = m_fireLoc.rotation * Vector3.forward;
                dir.x = 0.0f;
                dir.y = 0.0f;
                return Quaternion.LookRotation(dir);
            }

            return m_fireLoc.rotation;
        }

        /// <summary>
        /// Spread adds a uniform random offset in plus or minus half the given angle; for example,
        /// hSpread 10 gives a yaw between -5 and 5 degrees. Homing is set only with a target and at
        /// least one smoother of zero or more, so the -1 defaults disable it.
        /// </summary>
        public void Shoot(string projectileType, int weaponUpgradeCategory, float hSpread = 0.0f, float vSpread = 0.0f, GameObject target = null, float pitchSmoother = -1.0f, float headingSmoother = -1.0f, float homingRadius = -1.0f)
        {
            if (projectileType != null)
            {
                Quaternion rot = launchRot;
                if ((hSpread > 0.0f) || (vSpread > 0.0f))
                {
                    float halfVSpread = vSpread / 2.0f;
                    float halfHSpread = hSpread / 2.0f;

                    float pitchOffset = Random.Range(-halfVSpread, halfVSpread);
                    float yawOffset = Random.Range(-halfHSpread, halfHSpread);

                    rot.eulerAngles += new Vector3(pitchOffset, yawOffset, 0.0f);
                }

                WeaponManifest weaponManifest = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest(projectileType);
                GameObject newProjectile;
                if (weaponManifest != null)
                {
                    int weaponLevel = EchoServiceLocator.singleton.GameInfo.GetWeaponLevel(projectileType);
                    newProjectile = Instantiate(weaponManifest.GetUpgradeLevel(weaponLevel).VisualPrefab, launchPos, rot);                  
                }
                else
                {
                    // Used when the inventory has no manifest for this type.
                    newProjectile = EchoServiceLocator.singleton.GlobalPrefabFactory.GetSpecific("Weapons", projectileType, launchPos, rot);
                }

                if (newProjectile != null)
                {
                    IProjectile projectile = newProjectile.GetComponent<IProjectile>();
                    projectile.SetLauncher(gameObject);
                    projectile.SetTypeId(projectileType);
                    projectile.SetWeaponUpgradeCategory(weaponUpgradeCategory);
                    if (target != null)
                    {
                        if (pitchSmoother >= 0.0f || headingSmoother >= 0.0f)
                        {
                            projectile.SetTarget(target, pitchSmoother, headingSmoother, homingRadius);
                        }
                    }
                    // Spawned projectiles are parented under the AI spawner when one exists.
                    if (EchoServiceLocator.singleton.AiSpawner)
                    {
                        newProjectile.transform.parent = EchoServiceLocator.singleton.AiSpawner.transform;
                    }
                }
            }

            // The sound depends only on the type name, so it also plays when no projectile was
            // spawned.
            if (projectileType == "bullet01")
            {
                float gunVolume = 0.25f;
                EchoServiceLocator.singleton.SoundManager.PlayClip("Shoot", 128, gunVolume, true);
            }
        }

        void Update()
        {
            if (m_muzzleFlashTimer > 0.0f)
            {
                m_muzzleFlashTimer -= Time.deltaTime;
            }

            if (m_headingSmoother > 0.0f && m_target != null)
            {
                OrientHeadingToTarget();
            }
        }

        /// <summary>
        /// Changes only the yaw, keeping the current pitch and roll. Angles go to the smoothing
        /// helper in radians, with the frame time scaled by 3/1000.
        /// </summary>
        void OrientHeadingToTarget()
        {
            if (m_target != null)
            {
                Vector3 targetPos = m_target.GetColliderPosition();
                Vector3 diff = targetPos - transform.position;

                Quaternion goalRotation = Quaternion.LookRotation(diff);
                Vector3 goalEuler = goalRotation.eulerAngles;

                float yaw = transform.rotation.eulerAngles.y * Mathf.Deg2Rad;
                float step = VelvaLia.Math.TALDEVANMath.SmoothEasyInAngle(yaw, goalEuler.y * Mathf.Deg2Rad, m_headingSmoother, Time.deltaTime * 3.0f/1000.0f);

                transform.rotation = Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, step * Mathf.Rad2Deg, transform.rotation.eulerAngles.z));
            }
        }
    }
}
