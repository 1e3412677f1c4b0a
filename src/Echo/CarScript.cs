using UnityEngine;

namespace Echo
{
    /// <summary>
    /// The car of the player, the AI and the traffic: drives forward along z at Speed, easing
    /// toward a target speed, and holds its target, armour and weapon levels. The player's car
    /// reports the distance it covers and keeps GameInfo.PlayerZ.
    /// </summary>
    public class CarScript : MonoBehaviour
    {
        /// <summary>
        /// Speed change per second while easing toward the target speed.
        /// </summary>
        [SerializeField] private float m_acceleration = 20.0f;
        [SerializeField] private int m_armorLevel = 0;
        /// <summary>
        /// Upgrade levels by weapon slot: 0 front, 1 left, 2 right.
        /// </summary>
        [SerializeField] private int[] m_weaponLevels = new int[3];
        /// <summary>
        /// Damage bonus per weapon level: level 2 at 0.1 gives 0.2 (20% more).
        /// </summary>
        [SerializeField] private float m_weaponUpgradeStep = 0.1f;
        [SerializeField] private float m_wobbleTime = 0.5f;
        [SerializeField] private float m_wobbleAngle = 10.0f;
        [SerializeField] private Transform m_body = null;

        public Color m_debrisCubeColor = Color.white;

        private float m_speed;
        private float m_targetSpeed;
        private GameObject m_target;
        private float m_wobbleTimer;
        private bool m_tumbling;
        private bool m_inDividedTunnel;

        public float Speed
        {
            get { return m_speed; }
            set { m_speed = value; m_targetSpeed = value; }
        }

        public GameObject Target
        {
            get { return m_target; }
        }

        /// <summary>
        /// True while the car wobbles from an impact; the AI path grid ignores tumbling traffic.
        /// </summary>
        public bool Tumbling
        {
            get { return m_tumbling; }
        }

        /// <summary>
        /// True while the car drives on a tile whose centre lane is walled off.
        /// </summary>
        public bool InDividedTunnel
        {
            get { return m_inDividedTunnel; }
        }

        public bool KillerWeapons { get; set; }
        public bool InfiniteWeapons { get; set; }

        public void SetTarget(GameObject target)
        {
            m_target = target;
        }

        public void SetTargetSpeed(float speed)
        {
            m_targetSpeed = speed;
        }

        public float GetTargetSpeed()
        {
            return m_targetSpeed;
        }

        public int GetArmorLevel()
        {
            return m_armorLevel;
        }

        public void SetArmorLevel(int level)
        {
            m_armorLevel = Mathf.Clamp(level, 0, 7);
        }

        public void SetWeaponLevel(int slot, int level)
        {
            m_weaponLevels[slot] = level;
        }

        public float GetWeaponUpgradePercentage(int category)
        {
            if (category < 0 || category >= m_weaponLevels.Length)
            {
                return 0.0f;
            }
            return m_weaponLevels[category] * m_weaponUpgradeStep;
        }

        /// <summary>
        /// Shakes the body for a moment after a hit.
        /// </summary>
        public void WobbleImpact(Vector3 impactPos, string hitByType)
        {
            m_wobbleTimer = m_wobbleTime;
            m_tumbling = true;
        }

        /// <summary>
        /// Destroys the car at once; the kill is credited to the player.
        /// </summary>
        public void BlowUpCar()
        {
            HealthComp health = GetComponent<HealthComp>();
            GameObject player = EchoServiceLocator.singleton.PlayerCar != null ? EchoServiceLocator.singleton.PlayerCar.gameObject : null;
            if (health != null)
            {
                health.AddDelta(-health.FullHealth, transform.position, player, "BlowUp");
            }
            else
            {
                VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(gameObject);
            }
        }

        void Update()
        {
            m_speed = Mathf.MoveTowards(m_speed, m_targetSpeed, m_acceleration * Time.deltaTime);

            float distance = m_speed * Time.deltaTime;
            transform.position += Vector3.forward * distance;

            if (EchoServiceLocator.singleton != null && EchoServiceLocator.singleton.PlayerCar == this)
            {
                EchoSignalManager.Instance.EmitSignal<float>("kPlayerMovedForward", distance);
                EchoServiceLocator.singleton.GameInfo.PlayerZ = (int)transform.position.z;
            }

            if (m_wobbleTimer > 0.0f)
            {
                m_wobbleTimer -= Time.deltaTime;
                m_tumbling = m_wobbleTimer > 0.0f;
                if (m_body != null)
                {
                    float roll = m_tumbling ? Mathf.Sin(m_wobbleTimer * 40.0f) * m_wobbleAngle * (m_wobbleTimer / m_wobbleTime) : 0.0f;
                    m_body.localRotation = Quaternion.Euler(0.0f, 0.0f, roll);
                }
            }
        }

        /// <summary>
        /// Takes a destroyed traffic car off the spawner's list, which Nuke and the AI path grid
        /// walk.
        /// </summary>
        void OnDestroy()
        {
            if (EchoServiceLocator.singleton != null && EchoServiceLocator.singleton.FodderSpawner != null)
            {
                EchoServiceLocator.singleton.FodderSpawner.FodderDied(gameObject);
            }
        }

        void OnTriggerEnter(Collider other)
        {
            if (!other.CompareTag("RoadExtents") || other.transform.parent == null)
            {
                return;
            }

            RoadTileScript tile = other.transform.parent.GetComponent<RoadTileScript>();
            if (tile != null)
            {
                m_inDividedTunnel = tile.MyLaneRestriction == RoadTileScript.LaneRestriction.CenterBlocked;
            }
        }
    }
}
