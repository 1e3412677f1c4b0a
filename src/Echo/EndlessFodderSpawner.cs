/*
 * Keeps a stream of traffic cars, ramps and static barriers spawned ahead of the player car on a
 * five-lane road. StartUp resets the lane counters, subscribes to game signals and, outside
 * endless mode, prefills the road. After that, each Update compares a z marker taken from the last
 * spawned object with the player's z, and spawns at most one new object when the gap drops under
 * the spawn range. Lane choice goes through per-lane counters shared by
 * CalculateNextFodderSpawnLane and the barrier branch. A trigger kept ahead of the player reads
 * road tiles to learn when the center lane is blocked. Spawned objects are parented to this
 * spawner and tracked in lists that callers trim through FodderDied and StaticHazardDied.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Echo
{
    public class EndlessFodderSpawner : MonoBehaviour
    {
        [SerializeField]
        GameObject m_SpawnPointTrigger;

        [SerializeField]
        bool m_SpawnFodder = true;

        [SerializeField]
        float m_FodderSpread = 20.0f;

        public bool SpawnFodder
        {
            get { return m_SpawnFodder; }
            set { m_SpawnFodder = value; }
        }

        public float FodderSpread
        {
            get { return m_FodderSpread; }
            set { m_FodderSpread = value; }
        }
		
        private GameObject m_lastChaseFodderSpawned;
        /// <summary>
        /// Each Update sets this from the last spawned object's z while that object is live. While
        /// spawning is off, it is pushed a full spawn range ahead of the player. New fodder is
        /// placed one FodderSpread beyond it.
        /// </summary>
        private float m_lastCreatedFodderZ; // Last fodder created in reference to the track
        /// <summary>
        /// Counts fodder cars spawned since the last barrier. A barrier needs more than 5, and
        /// spawning one resets this to 0.
        /// </summary>
        private int m_carsSinceLastStaticHazard;
        /// <summary>
        /// createFodder places a ramp only once a spawn z passes this value by more than 1000.
        /// StartGame sets it to the current marker.
        /// </summary>
        private float m_lastRampZ;
        private float m_lastSpawnDistance;	// The most recent spawn distance

        /// <summary>
        /// A value of 0 means the lane was just picked, and every other lane gains 1 per pick.
        /// StartUp sets all five to 100, so every lane starts eligible.
        /// </summary>
        private int[] m_numCarsSinceLastSpawn;	// How many cars have passed by since we last spawned a fodder in each lane?

        private int[] m_fodderLanes;	// Which lanes did we most recently spawn our last few chase fodder in? 5 most recent or less?
        private GameObject[] mFodderLanes; // What game objects?

        // Private lists
        List<CarScript> m_fodderCars;
        List<GameObject> m_staticHazards;

        private int m_numFodderCarsSpawned;

        /// <summary>
        /// Also sets the trigger's position, which Update keeps 100 beyond this range.
        /// </summary>
        private float m_chaseSpawnRange = 300.0f; // How far in front of the player will kill chase go
        bool m_inGame = false;
        /// <summary>
        /// Written by OnTriggerEnter from the road tile last touched. While it is true, no barrier
        /// spawns and CalculateNextFodderSpawnLane never returns lane 2.
        /// </summary>
        bool m_centerBlocked;

        public float SpawnRange
        {
            get { return m_chaseSpawnRange; }
            set { m_chaseSpawnRange = value; }
        }

        public GameObject MyGameObject()
        {
            return gameObject;
        }

        public List<CarScript> FodderCars
        {
            get { return m_fodderCars; }
        }
        
        public List<GameObject> StaticHazards
        {
            get { return m_staticHazards; }
        }

        public int NumFodderCarsSpawned
        {
            get { return m_numFodderCarsSpawned; }
        }

        public GameObject GetLastFodderCar()
        {
            GameObject lastFodder = null;
            if (m_fodderCars.Count > 0)
            {
                lastFodder = m_fodderCars[m_fodderCars.Count - 1].gameObject;
            }
            
            return lastFodder;
        }

        /// <summary>
        /// An index at or past the end returns the newest car instead.
        /// </summary>
        public GameObject GetFodderCarN(int _index)
        {
            if (_index >= m_fodderCars.Count)
            {
                _index = m_fodderCars.Count - 1;
            }
            return m_fodderCars[_index].gameObject;
        }

        /// <summary>
        /// The five-entry lane arrays and the lists are allocated here, so StartUp can write the
        /// lane counters and the accessors never return null lists.
        /// </summary>
        void Awake()
        {
            m_numCarsSinceLastSpawn = new int[5];
            mFodderLanes = new GameObject[5];
            m_fodderCars = new List<CarScript>();
            m_staticHazards = new List<GameObject>();
        }

        void OnDestroy()
        {
            m_fodderCars.Clear();
            m_staticHazards.Clear();

            EchoSignalManager.Instance.UnsubscribeToSignal("StartGame", StartGame);
            EchoSignalManager.Instance.UnsubscribeToSignal("StopGame", StopGame);
            EchoSignalManager.Instance.UnsubscribeToSignal("kLowerHazards", LowerHazards);
        }

        /// <summary>
        /// Moving the ramp reference to the current marker puts the first ramp of a run more than
        /// 1000 beyond where traffic currently ends.
        /// </summary>
        void StartGame()
        {
            m_inGame = true;
            m_lastRampZ = m_lastCreatedFodderZ;
        }
        void StopGame()
        {
            m_inGame = false;
        }

        /// <summary>
        /// Must run after Awake, since it writes into the arrays Awake allocates. Signals are
        /// subscribed even when spawning is off, so StartGame and StopGame still track game state.
        /// </summary>
        public void StartUp()
        {
            for (int i = 0; i < 5; i++)
            {
                mFodderLanes[i] = null;
                m_numCarsSinceLastSpawn[i] = 100;
            }

            m_lastChaseFodderSpawned = null;

            EchoSignalManager.Instance.SubscribeToSignal("StartGame", StartGame);
            EchoSignalManager.Instance.SubscribeToSignal("StopGame", StopGame);
            EchoSignalManager.Instance.SubscribeToSignal("kLowerHazards", LowerHazards);

            if (!m_SpawnFodder) return;

            float playerPos = EchoServiceLocator.singleton.PlayerCar.transform.position.z;

            // The trigger starts at z 300 until Update begins moving it with the player.
            m_SpawnPointTrigger.transform.position = new Vector3(0, 2, 300);

            // Set up chase fodder as required
            if (!EchoServiceLocator.singleton.LaneBuilder.IsEndlessMode())
            {
                // With the player at z 0, spread 20 and range 300, pos runs from 20 to 280, giving
                // 14 cars at z 40 to 300. Each car overwrites m_lastChaseFodderSpawned, so Update
                // takes the farthest one as its marker.
                for (float pos = playerPos + 20.0f; (pos - playerPos) < m_chaseSpawnRange; pos += m_FodderSpread)
                {
                    int lane = CalculateNextFodderSpawnLane();
                    m_lastChaseFodderSpawned = createFodder(pos + m_FodderSpread, lane);
                }
            }
        }

        /// <summary>
        /// Handles the kLowerHazards signal, which EnemyHeliBrain emits in Start. Plays
        /// BaracadeDown on each tracked hazard that has an Animator.
        /// </summary>
        private void LowerHazards()
        {
            for (int i = 0; i < m_staticHazards.Count; i++){
                Animator bHazard = m_staticHazards[i].GetComponent<Animator>();
                if (bHazard != null){
                    bHazard.SetTrigger("BaracadeDown");
                }
            }
        }

        void Update()
        {
            // Nothing spawns or moves until a player car exists.
            if (EchoServiceLocator.singleton.PlayerCar == null) return;

            Vector3 playerPos = EchoServiceLocator.singleton.PlayerCar.transform.position;
            float positionZ = playerPos.z;

            // With spawning off, the marker is kept a full range ahead of the player. Turning
            // spawning back on then resumes from there instead of filling in the road the player
            // has already driven, so the last car spawned no longer moves the marker.
            if (!m_SpawnFodder){
                m_lastCreatedFodderZ = positionZ + m_chaseSpawnRange;
                m_lastChaseFodderSpawned = null;
                return;
            }

            // Each frame the road-tile trigger moves to 100 beyond the spawn range ahead of the
            // player.
            m_SpawnPointTrigger.transform.position = new Vector3(0, 2, positionZ + m_chaseSpawnRange + 100.0f);

            if (m_lastChaseFodderSpawned != null){
                // A pooled object that is inactive no longer marks the end of traffic, so the
                // marker keeps its previous value.
                if (!EchoServiceLocator.singleton.PoolableManager.IsObjectPooledAndInactive(m_lastChaseFodderSpawned))
                {
                    m_lastCreatedFodderZ = m_lastChaseFodderSpawned.transform.position.z;
                }
            }

            // Example: with the player at z 1000, the marker at 1250 and range 300, the gap of 250
            // is under 300, so the next object spawns at 1270 when spread is 20.
            if ((m_lastCreatedFodderZ - positionZ) < m_chaseSpawnRange)
            {
                bool SpawnBarrier = false;
                // The roll is taken over 0 to 2, so the chance is half of spawnChance. With 4
                // waves spawned, spawnChance is 0.4 and a barrier is attempted about 20% of the
                // time.
                float spawnChance = Mathf.Clamp(EchoServiceLocator.singleton.AiSpawner.NumAiWavesSpawned/10.0f, 0.0f, 1.0f);
                if (EchoServiceLocator.singleton.AiSpawner.NumAiWavesSpawned > 1 && Random.Range(0.0f, 2.0f) < spawnChance
                    && m_carsSinceLastStaticHazard > 5 && m_inGame)
                {
                    SpawnBarrier = true;
                }

                // Barriers are off while the current AI type is Behemoth, Copter or one of the
                // three boss types. createFodder uses the same list to block ramps.
                if (EchoServiceLocator.singleton.AiSpawner.CurrentSpawnType == AiChaserSpawnerScript.AiType.Behemoth ||
                    EchoServiceLocator.singleton.AiSpawner.CurrentSpawnType == AiChaserSpawnerScript.AiType.Copter ||
                    EchoServiceLocator.singleton.AiSpawner.CurrentSpawnType == AiChaserSpawnerScript.AiType.BossCream ||
                    EchoServiceLocator.singleton.AiSpawner.CurrentSpawnType == AiChaserSpawnerScript.AiType.BossGhost ||
                    EchoServiceLocator.singleton.AiSpawner.CurrentSpawnType == AiChaserSpawnerScript.AiType.BossJet)
                {
                    SpawnBarrier = false;  //Don't spawn hazards with behemoths
                }

                int expLevel = EchoServiceLocator.singleton.StatsManager.GetIntItem("kExpLevel");
                if (expLevel < 3)
                {
                    SpawnBarrier = false;  // not enough exp to need barriers
                }

                if (m_centerBlocked)
                {
                    SpawnBarrier = false;
                }

                if (SpawnBarrier == true){
                    m_carsSinceLastStaticHazard = 0;
                    int lane = 0;
                    // Chooses the lane that has gone longest without a car, with ties going to the
                    // lowest index. The counters are not changed, so the barrier does not affect
                    // later lane picks.
                    for (int i = 0; i < 5; i++)
                    {
                        if (m_numCarsSinceLastSpawn[i] > m_numCarsSinceLastSpawn[lane])
                        {
                            lane = i;
                        }
                    }
                    float laneXFeet = ((float)lane * 10) - 20;
                    float laneXMeters = laneXFeet * MathHelper.FeetToMeters;
                    // The barrier sits 120 beyond the usual spacing. With the marker at 500 and
                    // spread 20, it lands at z 640.
                    Vector3 spawnPos = new Vector3(laneXMeters, 0.25f, m_lastCreatedFodderZ + m_FodderSpread + 120.0f);
                    m_lastChaseFodderSpawned = EchoServiceLocator.singleton.PrefabFactory.GetRandom("Static Hazards", spawnPos, transform.rotation);

                    Animator bHazard = m_lastChaseFodderSpawned.GetComponent<Animator>();
                    if (bHazard != null){
                        bHazard.SetTrigger("BaracadeUp");
                    }
                    m_staticHazards.Add(m_lastChaseFodderSpawned);
                    // Becoming m_lastChaseFodderSpawned makes the barrier the new marker, so the
                    // next car is placed beyond it.
                    m_lastChaseFodderSpawned.transform.parent = transform;
                    // Returning here skips the fodder car for this frame and leaves
                    // m_carsSinceLastStaticHazard at 0.
                    return;
                }
                m_carsSinceLastStaticHazard++;

                int nextLane = CalculateNextFodderSpawnLane();
                m_lastChaseFodderSpawned = createFodder(m_lastCreatedFodderZ + m_FodderSpread, nextLane);
            }
        }


        /// <summary>
        /// Draws random lanes until one passes the spacing rules, then updates the shared per-lane
        /// counters for the chosen lane. Both StartUp and Update call it before each createFodder.
        /// </summary>
        int CalculateNextFodderSpawnLane()
        {
            int outLane = 0;

            bool fodderShouldSpawn = false;
            int pIterCounter = 0;

            while (!fodderShouldSpawn)
            {
                // Allows at most 21 draws. If every draw is rejected, the check after the loop
                // falls back to lane 0.
                if(pIterCounter++>20) break;
                // The modulo maps the draw to a lane from 0 to 4.
                int randLane = Random.Range(0, 99) % 5;
                // Rejects a lane that got a car in either of the last two picks.
                if (m_numCarsSinceLastSpawn[randLane] < 2)
                {
                    continue;
                }
                # region Nearby Lane Checker
                // Check nearby lanes
                if (randLane > 0 && m_numCarsSinceLastSpawn[randLane - 1] == 0)
                {
                    continue;
                }
                if (randLane < 4 && m_numCarsSinceLastSpawn[randLane + 1] == 0)
                {
                    continue;
                }
                #endregion
                if (randLane == 2 && m_centerBlocked){
                    continue;
                }
                outLane = randLane;
                fodderShouldSpawn = true;
            }

            if (!fodderShouldSpawn)
            {
                outLane = 0;
            }

            // Example: picking lane 3 with counters {4,0,2,5,1} gives {5,1,3,0,2}.
            for (int i = 0; i < 5; i++)
            {
                if (i == outLane)
                {
                    m_numCarsSinceLastSpawn[i] = 0;
                }
                else
                {
                    m_numCarsSinceLastSpawn[i]++;
                }
            }

            return outLane;
        }

        /// <summary>
        /// _distanceAheadOfPlayer is used as an absolute world z, not an offset from the player.
        /// </summary>
        GameObject createFodder(float _distanceAheadOfPlayer, int _spawnLane)
        {
            // Lanes 0 to 4 map to -20, -10, 0, 10 and 20 feet, so lane 2 is the center line. The
            // value is then converted to meters.
            float laneX = ((float)_spawnLane * 10) - 20;
            laneX = laneX * MathHelper.FeetToMeters;

            Vector3 pos = new Vector3(laneX, 0.0f, _distanceAheadOfPlayer);
            bool rampsAllowed = true;
            if (EchoServiceLocator.singleton.AiSpawner.CurrentSpawnType == AiChaserSpawnerScript.AiType.Behemoth ||
                EchoServiceLocator.singleton.AiSpawner.CurrentSpawnType == AiChaserSpawnerScript.AiType.Copter ||
                EchoServiceLocator.singleton.AiSpawner.CurrentSpawnType == AiChaserSpawnerScript.AiType.BossCream ||
                EchoServiceLocator.singleton.AiSpawner.CurrentSpawnType == AiChaserSpawnerScript.AiType.BossJet ||
                EchoServiceLocator.singleton.AiSpawner.CurrentSpawnType == AiChaserSpawnerScript.AiType.BossGhost)
            {
                rampsAllowed = false; // no ramps during boss fights
            }

            GameObject randomFodder = null;
            // A ramp replaces the car when the spawn z is more than 1000 past the last ramp, the
            // game is running and no boss-type wave is active.
            if (pos.z > (m_lastRampZ + 1000) && m_inGame && rampsAllowed != false)
            {
                m_lastRampZ = pos.z;
                randomFodder = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("Special Fodder", "Ramp", pos, transform.rotation);
                // The coin sits 2 ahead of and 5 above the ramp, parented to it so it moves with
                // the ramp.
                pos.z += 2;
                pos.y += 5;
                GameObject tmpCOIN = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("Pickups", "Coin", pos, transform.rotation);
                tmpCOIN.transform.parent = randomFodder.transform;
            }
            else
            {
                randomFodder = EchoServiceLocator.singleton.PrefabFactory.GetRandom("Fodder Cars", pos, transform.rotation);
            }
            
            // Ramps and cars alike are counted here, given speed 35 and the player as target
            // through their CarScript, and added to m_fodderCars.
            m_numFodderCarsSpawned++;
            CarScript cs2 = randomFodder.GetComponent<CarScript>();
            cs2.Speed = 35.0f;
            cs2.SetTarget(EchoServiceLocator.singleton.PlayerCar.gameObject);

            randomFodder.transform.parent = transform;
            m_fodderCars.Add(cs2);
            
            return randomFodder;
        }

        /// <summary>
        /// Removing an object that is not in the list changes nothing.
        /// </summary>
        public void FodderDied(GameObject _deadFodder)
        {
            if (m_fodderCars != null)
            {
                m_fodderCars.Remove(_deadFodder.GetComponent<CarScript>());
            }
        }

        public void StaticHazardDied(GameObject _deadHazard)
        {
            if (m_staticHazards != null)
            {
                m_staticHazards.Remove(_deadHazard);
            }
        }

        /// <summary>
        /// Only colliders tagged RoadExtents whose parent has a RoadTileScript update
        /// m_centerBlocked. Each such tile overwrites the flag, so it follows the latest tile
        /// entered.
        /// </summary>
        public void OnTriggerEnter(Collider _other)
        {
            if (!_other.gameObject.CompareTag("RoadExtents")) return;

            var tiledBase = ((_other.gameObject.transform.parent) ? _other.gameObject.transform.parent.gameObject : null);
            if (tiledBase)
            {
                var tile = tiledBase.GetComponent<RoadTileScript>();
                if (tile)
                {
                    m_centerBlocked = tile.MyLaneRestriction == RoadTileScript.LaneRestriction.CenterBlocked
                        ? true
                        : false;
                }
            }
        }
    }
}
