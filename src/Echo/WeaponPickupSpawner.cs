/*
 * Places pickups on the road a set distance ahead of the player car, at random time intervals.
 * Game signals turn spawning on and off. A countdown timer paces the drops, and a timer of zero
 * means no drop is pending. Each frame Update moves this object and its trigger ahead of the car,
 * so OnTriggerEnter meets upcoming road tiles and records whether their center lane is blocked.
 * When the timer runs out, that flag and any nearby static hazards limit the lane, and a roulette
 * weighted by player level picks the pickup.
 */
using UnityEngine;

namespace Echo
{
    public class WeaponPickupSpawner : MonoBehaviour
    {
        /// <summary>
        /// Pairs a pickup prefab with a curve that maps player level to that pickup's drop weight;
        /// GetDropRateInfo returns these entries by weapon category.
        /// </summary>
        [System.Serializable]
        public class DropRateInfo
        {
            public GameObject PickupPrefab;
            public AnimationCurve DropPercentPerLevel;

            /// <summary>
            /// You must pass in the factional percent based on player level.
            /// </summary>
            /// <returns>The factional percent chance to get this drop. 25% == 0.25</returns>
            /// <param name="level">Level.</param>
            public float GetDropRate(float level)
            {
                // The result is used as a weight and summed with the other entries' weights, so
                // the entries do not need to add up to 1.
                return DropPercentPerLevel.Evaluate(level);
            }
        }

        [SerializeField]
        public DropRateInfo[] DropRateItems;
        /// <summary>
        /// Measured in feet; every use converts it with MathHelper.FeetToMeters.
        /// </summary>
        [SerializeField] private float m_spawnAheadFeet = 100f;
        [SerializeField] private UnityEngine.GameObject m_SpawnPointTrigger;
        /// <summary>
        /// Minimum (x) and maximum (y) seconds between drops; the default of 5..5 always gives
        /// exactly 5 seconds.
        /// </summary>
        [SerializeField] private Vector2 m_dropInterval = new Vector2(5, 5);
        /// <summary>
        /// Only a positive value counts down, so 0 means no drop is pending.
        /// </summary>
        private float m_powerupDropTimer = 0.0f;
        /// <summary>
        /// Set by OnTriggerEnter from the last road tile touched; while true, lane 2 gets no drops.
        /// </summary>
        private bool m_centerLaneBlocked = false;
        private bool m_spawnPickups = true;
        /// <summary>
        /// While true, only entries whose prefab has an AmmoPickupComp can be chosen.
        /// </summary>
        private bool m_onlySpawnWeapons = false;

        void Awake()
        {
            // Matched by the unsubscribes in OnDestroy, so the signal manager does not keep
            // handlers of a destroyed spawner.
            EchoSignalManager.Instance.SubscribeToSignal("StartGame", OnStartGame);
            EchoSignalManager.Instance.SubscribeToSignal("kPlayerDeathStart", PlayerDied);
            EchoSignalManager.Instance.SubscribeToSignal("Revive", OnRevive);
        }

        // Use this for initialization
        void Start()
        {
            // Holds the trigger 300 units down the road until Update starts moving it with the
            // car.
            m_SpawnPointTrigger.transform.position = new Vector3(0, 2, 300);
        }

        private void OnDestroy()
        {
            EchoSignalManager.Instance.UnsubscribeToSignal("StartGame", OnStartGame);
            EchoSignalManager.Instance.UnsubscribeToSignal("kPlayerDeathStart", PlayerDied);
            EchoSignalManager.Instance.UnsubscribeToSignal("Revive", OnRevive);
        }

        private void OnStartGame()
        {
            // No drops happen until the game tutorial has been seen. Until then the timer stays at
            // 0 and never counts down. After it, each game turns drops back on, also after a death.
            if (EchoServiceLocator.singleton.FTUEManager.HasSeenGameFTUE)
            {
                m_spawnPickups = true;
                SetNextDropTime();
            }
        }

        public void PlayerDied()
        {
            OnDisableWeaponSpawn();
        }

        void OnRevive()
        {
            OnEnableWeaponSpawn();
        }

        public void OnEnableWeaponSpawn()
        {
            m_spawnPickups = true;
            // A tiny positive timer makes the next frame with a deltaTime of at least 0.01 drop a
            // pickup, for example right after a revive.
            m_powerupDropTimer = 0.01f;
        }

        public void OnDisableWeaponSpawn()
        {
            m_spawnPickups = false;
            // Zeroing the timer also cancels any pending countdown.
            m_powerupDropTimer = 0.0f;
        }

        public void SetOnlyWeaponPickups(bool onlyWeapons)
        {
            m_onlySpawnWeapons = onlyWeapons;
        }

        // Update is called once per frame
        void Update()
        {
            // While spawning is off, the trigger also stops following the car, so the center-lane
            // flag can go stale until spawning resumes.
            if (!m_spawnPickups)
            {
                return;
            }

            Vector3 vPlayerLoc = EchoServiceLocator.singleton.PlayerCar.transform.position;
            float playerZ = vPlayerLoc.z;
            m_SpawnPointTrigger.transform.position = new Vector3(0, 2, playerZ + m_spawnAheadFeet * MathHelper.FeetToMeters);
            Rigidbody rigidBodyComponent = gameObject.GetComponent<Rigidbody>();
            // This object's rigidbody moves to the same point, so its trigger collider meets road
            // tiles ahead of the car and not under it.
            rigidBodyComponent.position = m_SpawnPointTrigger.transform.position;

            if (m_powerupDropTimer > 0.0f)
            {
                m_powerupDropTimer -= Time.deltaTime;
                // True only on the frame the countdown crosses zero, which gives one drop per
                // interval.
                if (m_powerupDropTimer <= 0.0f)
                {
                    Vector3 playerPos = EchoServiceLocator.singleton.PlayerCar.transform.position;
                    float z = playerPos.z + m_spawnAheadFeet * MathHelper.FeetToMeters;

                    //Check Static Hazard Objects to see if they are by us. Don't spawn near hazards.
                    int lane = -1;

                    var staticHazards = EchoServiceLocator.singleton.FodderSpawner.StaticHazards;
                    for (int i = 0; i < staticHazards.Count; i++)
                    {
                        Vector3 pos = staticHazards[i].transform.position;
                        // Any hazard within 50 units along z counts; if several do, the last one
                        // in the list sets the lane.
                        if (Mathf.Abs(pos.z - z) < 50.0f)
                        {
                            lane = MathHelper.calculateLane(staticHazards[i].transform.position.x);
                        }
                    }

                    // Integer Random.Range excludes its upper bound, so lanes run 0 to 4 with 2 in
                    // the middle.
                    int randomWidth = Random.Range(0, 5);

                    // Draws again until the lane is neither the blocked center nor the hazard
                    // lane; at most two of the five lanes are excluded, so a free lane always
                    // remains.
                    while ((m_centerLaneBlocked && randomWidth == 2) || randomWidth == lane)
                    {
                        randomWidth = Random.Range(0, 5);
                    }

                    

                    //random spawn position values of 0, -10, 10, -20, 20
                    float width = randomWidth * 10f - 20f;
                    //Convert to meters
                    width *= MathHelper.FeetToMeters;

                    // Example: lane 3 gives 3 * 10 - 20 = 10 feet right of center before the meter
                    // conversion.
                    Vector3 spawnPosition = new Vector3(width, 0.25f, z);
                    GameObject powerup = GetRandomDropForCurrentLevel();
                    // If no pickup comes back, nothing is placed, but the next interval still
                    // starts below.
                    if (powerup)
                    {
                        // The pickup sits at a height of 1.25: 0.25 from spawnPosition plus 1.
                        powerup.transform.position = new Vector3(spawnPosition.x, spawnPosition.y + 1f, spawnPosition.z);
                    }

                    SetNextDropTime();
                }
            }
        }

        /// <summary>
        /// Weighted roulette. The first pass sums the weights of the eligible entries at the
        /// player's level. A roll is then drawn between 0 and that sum. The second pass returns a
        /// new instance of the first entry whose running total reaches the roll. Example: weights
        /// 0.2, 0.5 and 0.3 with a roll of 0.6 give running totals of 0.2 and then 0.7, so the
        /// second entry is chosen.
        /// </summary>
        private GameObject GetRandomDropForCurrentLevel()
        {
            int currLevel = EchoServiceLocator.singleton.StatsManager.GetIntItem("kExpLevel");

            float dropRateInterval = 0f;
            for (int i = 0; i < DropRateItems.Length; i++)
            {

                // Before the game tutorial is seen, or in weapons-only mode, entries without
                // AmmoPickupComp are skipped. Both passes must skip the same entries, or the two
                // totals would not line up.
                if (EchoServiceLocator.singleton.FTUEManager.HasSeenGameFTUE == false || m_onlySpawnWeapons == true)
                {
                    if (DropRateItems[i].PickupPrefab.GetComponent<AmmoPickupComp>() == null)
                    {
                        continue;
                    }
                }

                float dropRate = DropRateItems[i].GetDropRate(currLevel);
                dropRateInterval += dropRate;
            }

            // Float Random.Range includes both ends; if the sum is zero the roll is 0, and the
            // first eligible entry wins because 0 <= 0.
            float trueDropPercent = Random.Range(0f, dropRateInterval);
            dropRateInterval = 0f;
            for (int i = 0; i < DropRateItems.Length; i++)
            {
                if (EchoServiceLocator.singleton.FTUEManager.HasSeenGameFTUE == false || m_onlySpawnWeapons == true)
                {
                    if (DropRateItems[i].PickupPrefab.GetComponent<AmmoPickupComp>() == null)
                    {
                        continue;
                    }
                }

                // since the lower boundary can never be less than the previous upper boundary, we have to store the previous upper boundary
                float dropRate = DropRateItems[i].GetDropRate(currLevel);
                dropRateInterval += dropRate;

                // Upper and lower bounds based on drop rate
                if (trueDropPercent <= dropRateInterval)
                {
                    // Only return these drop items. We still have to calculate the full array so we don't skew the drop "randomness."
                    return GameObject.Instantiate(DropRateItems[i].PickupPrefab);
                }
            }

            // oops, we messed up, should have returned an item, if we end up here this is a bug and we aren't iterating thru
            // GetDropRate() correctly
            if (Debug.isDebugBuild)
            {
                Debug.LogWarning("WeaponPickupSpawner couldn't figure out a random pickup, defauling to prefab map.");
            }
            // Reached when no entry is eligible, or when DropRateItems is empty.
            return EchoServiceLocator.singleton.PrefabFactory.GetRandom("Weapon Pickups");
        }

        /// <summary>
        /// Returns the first entry whose prefab's AmmoPickupComp has a matching Category, or null
        /// if none does.
        /// </summary>
        public DropRateInfo GetDropRateInfo(string weaponId)
        {
            for (int i = 0; i < DropRateItems.Length; i++)
            {
                AmmoPickupComp ammoPickupComp = DropRateItems[i].PickupPrefab.GetComponent<AmmoPickupComp>();
                if (ammoPickupComp != null && ammoPickupComp.Category == weaponId)
                {
                    return DropRateItems[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Only RoadExtents colliders count. The road tile that is their parent sets the
        /// center-lane flag. A collider with no parent tile, or a parent without RoadTileScript,
        /// leaves the flag as it was.
        /// </summary>
        public void OnTriggerEnter(Collider _other)
        {
            if (_other.gameObject.CompareTag("RoadExtents"))
            {
                GameObject nextRoadTile = null;
                if (_other.gameObject.transform.parent)
                {
                    nextRoadTile = _other.gameObject.transform.parent.gameObject;
                }

                if (nextRoadTile)
                {
                    RoadTileScript rt = nextRoadTile.GetComponent<RoadTileScript>();
                    if (rt)
                    {
                        if (rt.MyLaneRestriction == RoadTileScript.LaneRestriction.CenterBlocked)
                        {
                            m_centerLaneBlocked = true;
                        }
                        else
                        {
                            m_centerLaneBlocked = false;
                        }
                    }
                }
            }
        }

        private void SetNextDropTime()
        {
            // Any time from x to y seconds can come out; an interval of 0..0 would leave the timer
            // at 0 and stop all further drops.
            m_powerupDropTimer = Random.Range(m_dropInterval.x, m_dropInterval.y);
        }
    }
}
