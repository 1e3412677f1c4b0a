/*
 * Spawns enemy AI in waves during a run, picking each wave's type from designer-set wave sets
 * according to the player's experience level and the time since the run began. StartUp wires
 * services and signal handlers, StartGame pre-computes the first wave, and Update promotes the
 * pre-computed "next" wave to current, computes a new "next", filters the type against the road
 * ahead, and then spawns at most one car per frame until the wave's count is reached. SmartAiDied
 * is the only path that lowers the alive count and requests the next wave. Update also reorders
 * the spawned cars and chooses the player's target each frame.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Echo
{
    public class AiChaserSpawnerScript : MonoBehaviour 
    {
#region Public classes/Enums
        /// <summary>
        /// Enemy kinds the spawner can produce; the enum values are matched by the wave
        /// definitions, the AI nav brain and the restriction checks below.
        /// </summary>
        public enum AiType
        {
            Chaser,
            Buzzer,
            Dropper,
            Copter,
            Random,
            Behemoth,
            BossCream,
            BossGhost,
            Chaser2,
            Buzzer2,
            Dropper2,
            Random2,
            BossJet,
            /// <summary>
            /// Used as a sentinel rather than a spawnable type: m_SpawnOverride holds it to mean
            /// "no override".
            /// </summary>
            MaxTypes
        }
      
        [System.Serializable]
        public class WaveDef
        {
            public AiType m_type;
            public int m_min;
            public int m_max;
        }
        [System.Serializable]
        public class WaveSet
        {
            public float m_time;
            public int m_expMin;
            public int m_expMax;
            public List<WaveDef> m_waveDefs = new List<WaveDef>();
        }
#endregion Public classes/Enums

#region Private members
        /// <summary>
        /// Type of the last wave started; it starts as Chaser (the enum's zero value), so the first
        /// wave is never rerolled by the repeat filters.
        /// </summary>
        private AiType m_prevTypeSpawned;
        private AiType m_typeToSpawn;
        private AiType m_nextTypeToSpawn;
        /// <summary>
        /// Any value other than MaxTypes replaces both the current and next wave type in Update,
        /// before the road restriction and repeat checks run.
        /// </summary>
        public AiType m_SpawnOverride = AiType.MaxTypes;
        public bool m_SpawnAi = true;
        public int m_CurrentExpLevel = 0; //debug
        public int m_CurrentWaveRampIndex = 0; //debug
        public int m_CurrentRunTime = 0; //debug
                                         
        private CarScript playerCar = null;
        private EndlessFodderSpawner m_fodderSpawner;
        private List<GameObject> m_aiCars = null;
        private List<AiFormationGroup> m_formationGroups = new List<AiFormationGroup>();
        public List<WaveSet> m_waveSets = new List<WaveSet>();
        /// <summary>
        /// Current and next selections are kept as a pair so the next wave's type is known early
        /// enough for createSmartAi and SmartAiDied to react to it (lowering hazards, suppressing
        /// respawn).
        /// </summary>
        WaveSet m_curWaveSet;
        WaveDef m_curWaveDef;
        WaveSet m_nextWaveSet;
        WaveDef m_nextWaveDef;

        private bool m_inGame;
        /// <summary>
        /// Set by StartUp, SmartAiDied or the delay timer; consumed by Update, which then starts a
        /// wave once the run is past 3 seconds.
        /// </summary>
        private bool m_spawnNextWave = false;
        /// <summary>
        /// Target and progress of the current wave; spawning continues each frame while the spawned
        /// count is below the target.
        /// </summary>
        private int m_numSmartAiToSpawn;
        private int m_numSmartAiSpawned = 0;
        /// <summary>
        /// Counts cars added and not yet reported dead through SmartAiDied; SmartAiDied's
        /// thresholds of 1 and 0 decide when the next wave is triggered.
        /// </summary>
        private int m_numSmartAiAlive = 0;
        private int m_totalWavesSpawned = 0;
        private float m_timeSinceStart = 0.0f;

        /// <summary>
        /// Behemoths replace an existing fodder car instead of spawning fresh: one swap each time
        /// the fodder spawner's count reaches this many cars after the last swap.
        /// </summary>
        private int m_numCarsBetweenHotSwapAi = 2;
        private int m_nextHotSwapAiSpawnIndex;
        /// <summary>
        /// Minimum z distance the player must travel between two cars spawned behind; compared
        /// against the player's z at the previous spawn.
        /// </summary>
        private float m_distanceBetweenSpawnBehindAi = 40.0f;
        private float m_lastDistanceOfSpawnBehindAi;
        /// <summary>
        /// Seconds left before the next wave is requested; only counts down while positive, so zero
        /// means no pending delay.
        /// </summary>
        private float m_waveDelayTimer = 0;

        /// <summary>
        /// Fodder spawning state saved when a BossJet turns fodder off.
        /// </summary>
        private bool m_prevSpawnFodder;
        #endregion Private members

#region Public functions
        public List<GameObject> AiCars
        {
            get { return m_aiCars; }
        }

        public AiType CurrentSpawnType
        {
            get { return m_typeToSpawn; }
        }
        
        public int NumAiWavesSpawned
        {
            get { return m_totalWavesSpawned; }
        }

        /// <summary>
        /// Restarts the clock that both drives the wave ramp and gates the first 3 seconds of a
        /// run.
        /// </summary>
        public void ResetTimeSinceStart()
        {
            m_timeSinceStart = 0.0f;
        }

        void Awake()
        {
            m_aiCars = new List<GameObject>();
        }

        /// <summary>
        /// Must run before the StartGame signal fires, because Update dereferences the player car
        /// and fodder spawner cached here.
        /// </summary>
        public void StartUp()
        {
            playerCar = EchoServiceLocator.singleton.PlayerCar;
            m_fodderSpawner = EchoServiceLocator.singleton.FodderSpawner;
            m_CurrentExpLevel = EchoServiceLocator.singleton.StatsManager.GetIntItem("kExpLevel");
            // Requests a wave immediately; Update still holds it until 3 seconds of run time have
            // passed and StartGame has filled the next-wave pair.
            m_spawnNextWave = true;

            EchoSignalManager.Instance.SubscribeToSignal("StartGame", StartGame);
            EchoSignalManager.Instance.SubscribeToSignal("StopGame", StopGame);

            m_prevSpawnFodder = EchoServiceLocator.singleton.FodderSpawner.SpawnFodder;
        }

        void OnDestroy()
        {
            m_aiCars.Clear();
            EchoSignalManager.Instance.UnsubscribeToSignal("StartGame", StartGame);
            EchoSignalManager.Instance.UnsubscribeToSignal("StopGame", StopGame);
        }
        #endregion Public functions

#region Private functions
        /// <summary>
        /// Primes only the "next" slot; the first Update promotion copies it into the current slot
        /// and computes a fresh next.
        /// </summary>
        void StartGame()
        {
            m_inGame = true;
            playerCar = EchoServiceLocator.singleton.PlayerCar;
            m_typeToSpawn = AiType.Chaser;
            m_timeSinceStart = 0.0f;
            CalculateWaveDefBasedOnRunTimeAndExperience(out m_nextWaveSet, out m_nextWaveDef);

        }

        void StopGame()
        {
            m_inGame = false;
        }

        /// <summary>
        /// Walks the wave sets in list order and keeps the last index whose m_expMin the player
        /// meets, stopping at the first one they do not, so sets are expected in ascending
        /// m_expMin. Example: mins 0, 5, 10 with level 7 gives index 1; a level below the first
        /// minimum still gives 0.
        /// </summary>
        int GetWaveStartIndexBasedOnExperience()
        {
            int experienceLvl = EchoServiceLocator.singleton.StatsManager.GetIntItem("kExpLevel");

            int foundIndex = 0;
            for (int i = 0; i < m_waveSets.Count; ++i)
            {
                WaveSet waveSet = m_waveSets[i];
                if (experienceLvl >= waveSet.m_expMin) {
                    foundIndex = i;
                }
                else {
                    break;
                }
            }

            m_CurrentExpLevel = experienceLvl;
            return foundIndex;
        }

        /// <summary>
        /// Chooses a set by run time, starting from the experience index and adding each set's
        /// m_time until the running sum passes m_timeSinceStart. Example: starting at index 1 with
        /// times 60 and 90 and a run time of 100, the sum is 60 (no) then 150 (yes), so index 2 is
        /// used. A def is then drawn at random from that set.
        /// </summary>
        void CalculateWaveDefBasedOnRunTimeAndExperience(out WaveSet _waveSet, out WaveDef _waveDef)
        {
            int expIndex = GetWaveStartIndexBasedOnExperience();
            // If the run time is past the sum of every remaining set's time, no set matches and
            // selection stays at the last wave set in the list.
            int waveSetIndex = m_waveSets.Count - 1;
            float timeSum = 0f;
            for (int i = expIndex; i < m_waveSets.Count; i++) {
                WaveSet waveSet = m_waveSets[i];
                timeSum += waveSet.m_time;
                if (m_timeSinceStart < timeSum) {
                    waveSetIndex = i;                    
                    break;
                }
            }
            int maxWaveDef = m_waveSets[waveSetIndex].m_waveDefs.Count;

            // Upper bound is exclusive, so every def in the set can be drawn.
            int waveIndex = Random.Range(0, maxWaveDef);
            _waveSet = m_waveSets[waveSetIndex];

            // Rerolls while the draw repeats the previous wave's boss or copter type, so two
            // BossCream, BossGhost, BossJet or Copter waves never follow each other by this path;
            // other types may repeat.
            while (m_prevTypeSpawned == AiType.BossCream && _waveSet.m_waveDefs[waveIndex].m_type == AiType.BossCream ||
                   m_prevTypeSpawned == AiType.BossGhost && _waveSet.m_waveDefs[waveIndex].m_type == AiType.BossGhost ||
                   m_prevTypeSpawned == AiType.BossJet && _waveSet.m_waveDefs[waveIndex].m_type == AiType.BossJet ||
                   m_prevTypeSpawned == AiType.Copter && _waveSet.m_waveDefs[waveIndex].m_type == AiType.Copter)
            {
                waveIndex = Random.Range(0, maxWaveDef);
            }
            _waveDef = _waveSet.m_waveDefs[waveIndex];

            m_CurrentWaveRampIndex = waveSetIndex;
        }

        /// <summary>
        /// Redraws the current wave's def from the current set with the same no-repeat rule, and
        /// updates m_curWaveDef so the wave size later comes from the new def.
        /// </summary>
        AiType PickAnotherWaveOutOfCurrentSet()
        {
            
            int maxWaveDef = m_curWaveSet.m_waveDefs.Count;
            int waveIndex = Random.Range(0, maxWaveDef);
            
            while (m_prevTypeSpawned == AiType.BossCream && m_curWaveSet.m_waveDefs[waveIndex].m_type == AiType.BossCream ||
                   m_prevTypeSpawned == AiType.BossGhost && m_curWaveSet.m_waveDefs[waveIndex].m_type == AiType.BossGhost ||
                   m_prevTypeSpawned == AiType.BossJet && m_curWaveSet.m_waveDefs[waveIndex].m_type == AiType.BossJet  ||
                   m_prevTypeSpawned == AiType.Copter && m_curWaveSet.m_waveDefs[waveIndex].m_type == AiType.Copter)
            {
                waveIndex = Random.Range(0, m_curWaveSet.m_waveDefs.Count);
            }
        
            m_curWaveDef = m_curWaveSet.m_waveDefs[waveIndex];
            return m_curWaveDef.m_type;
        }

        /// <summary>
        /// Second guard after the road restriction loop: if the previous wave was a boss or copter,
        /// rerolls the type until it is none of those nor Behemoth. Only m_typeToSpawn changes;
        /// m_curWaveDef keeps the def drawn earlier, so the wave size still uses that def's range.
        /// </summary>
        void EnsureNoTwoBaddiesInARow()
        {
            if (m_prevTypeSpawned != AiType.BossCream && m_prevTypeSpawned != AiType.BossGhost && m_prevTypeSpawned != AiType.BossJet && m_prevTypeSpawned != AiType.Copter) {
                return;
            }
            while (m_typeToSpawn == AiType.BossCream || m_typeToSpawn == AiType.BossGhost || m_typeToSpawn == AiType.BossJet ||  m_typeToSpawn == AiType.Copter  || m_typeToSpawn == AiType.Behemoth) {
                int candidateIndex = Random.Range(0, m_curWaveSet.m_waveDefs.Count);
                m_typeToSpawn = m_curWaveSet.m_waveDefs[candidateIndex].m_type;
            }
        }


        /// <summary>
        /// Per frame, in this order: advance the wave delay, advance the run clock, start a new
        /// wave if requested, spawn at most one car of the current wave, then reorder the cars and
        /// update the player's target.
        /// </summary>
        void Update()
        {
            if (!m_inGame) {
                return;
            }
            if (!m_SpawnAi) {
                return;
            }

            m_CurrentRunTime = (int)m_timeSinceStart;

            // A delay set by SmartAiDied turns into a wave request on the frame it crosses zero.
            if (m_waveDelayTimer > 0.0f) {
                m_waveDelayTimer -= Time.deltaTime;
                if (m_waveDelayTimer <= 0.0f) {
                    m_spawnNextWave = true;
                }
            }

            m_timeSinceStart += Time.deltaTime;

            var playerPosition = playerCar.transform.position;
            float playerDistance = playerPosition.z;

            // The 3-second grace means a wave requested at the very start of a run waits until the
            // player has been driving for 3 seconds.
            if (m_spawnNextWave && (m_timeSinceStart > 3.0f))
            {
                // Promotion before recalculation is required: the just-computed next pair becomes
                // current, and the new next pair is drawn with the updated run time.
                m_curWaveSet = m_nextWaveSet;
                m_curWaveDef = m_nextWaveDef;
                CalculateWaveDefBasedOnRunTimeAndExperience(out m_nextWaveSet, out m_nextWaveDef);
                m_nextTypeToSpawn = m_nextWaveDef.m_type;
                m_typeToSpawn = m_curWaveDef.m_type;
                m_spawnNextWave = false;
                

                // The override replaces the types but not the wave defs, so the wave size still
                // comes from m_curWaveDef.
                if (m_SpawnOverride != AiType.MaxTypes) {
                    m_typeToSpawn = m_SpawnOverride;
                    m_nextTypeToSpawn = m_SpawnOverride;
                }

                // When the road ahead forbids the type, the next type is pinned to the original
                // current type and the current type is redrawn from the current set until it is
                // allowed.
                var spawnIsRestricted = IsSpawnTypeIsRestrictedByCurrentBuildOut();
                if (spawnIsRestricted) {
                    m_nextTypeToSpawn = m_typeToSpawn;
                    while (IsSpawnTypeIsRestrictedByCurrentBuildOut()) {
                        m_typeToSpawn = PickAnotherWaveOutOfCurrentSet();
                    } 
                }

                EnsureNoTwoBaddiesInARow();

                // Bosses and copters are single-car waves; every other type uses the def's range
                // with an exclusive upper bound.
                if (m_typeToSpawn == AiType.BossCream || m_typeToSpawn == AiType.BossGhost || m_typeToSpawn == AiType.BossJet ||  m_typeToSpawn == AiType.Copter) {
                    m_numSmartAiToSpawn = 1;
                }
                else {
                    m_numSmartAiToSpawn = Random.Range(m_curWaveDef.m_min, m_curWaveDef.m_max);
                }
                
                m_prevTypeSpawned = m_typeToSpawn;
                m_totalWavesSpawned = m_totalWavesSpawned + 1;
                m_numSmartAiSpawned = 0;
                // The first Behemoth swap happens once the fodder spawner has spawned 2 more cars
                // than it had at wave start.
                m_nextHotSwapAiSpawnIndex = m_fodderSpawner.NumFodderCarsSpawned + m_numCarsBetweenHotSwapAi;
            }

            // Each branch below spawns at most one car per frame, so a multi-car wave fills over
            // several frames.
            if ((m_inGame) && (m_numSmartAiSpawned < m_numSmartAiToSpawn)) {

                // Emitted on every frame this block runs while the boss wave is unfilled.
                if (m_typeToSpawn == AiType.BossCream || m_typeToSpawn == AiType.BossJet) {
                    EchoSignalManager.Instance.EmitSignal("kDisplayBossBeginTitle");
                }
                
                // BossCream is placed ahead of the player on the road centre, 500 feet converted
                // to metres, and counted here directly rather than through createSmartAi.
                if (m_typeToSpawn == AiType.BossCream) {
                    Vector3 tempPosition = EchoServiceLocator.singleton.PlayerCar.transform.position;
                    Vector3 spawnAt = new Vector3(0.0f, 0.0f, tempPosition.z + 500.0f * MathHelper.FeetToMeters);

                    GameObject bossCream = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("Bosses", "BossCream", spawnAt);
                    bossCream.GetComponent<BossCreamAiBrain>().IsWave = true;
                    m_aiCars.Add(bossCream);
                    m_numSmartAiSpawned = m_numSmartAiSpawned + 1;
                    m_numSmartAiAlive++;
                    EchoSignalManager.Instance.EmitSignal("kLowerHazards");
                }
                else if (m_typeToSpawn == AiType.Copter) {
                    var aiCopterGO = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Helicopters", default(Vector3));
                    SplineKitPro.SKSplineAnimator splineAnimator = aiCopterGO.GetComponent<SplineKitPro.SKSplineAnimator>();
                    GameObject randomSpline = EchoServiceLocator.singleton.PrefabFactory.GetRandom("Enemy Heli Splines", default(Vector3));
                    splineAnimator.SplineGameObject = randomSpline;
                    splineAnimator.Run = true;

                    m_aiCars.Add(aiCopterGO);
                    m_numSmartAiSpawned = m_numSmartAiSpawned + 1;
                    m_numSmartAiAlive++;
                    EchoSignalManager.Instance.EmitSignal("kLowerHazards");
                }
                else if (m_typeToSpawn == AiType.Behemoth) {
                    // Swaps only on the frame the fodder count equals the scheduled index;
                    // createSmartAi, called by the swap, increments the spawned and alive counts.
                    if (m_nextHotSwapAiSpawnIndex == m_fodderSpawner.NumFodderCarsSpawned) {
                        GameObject hotSwapAi = HotSwapLastFodderForAi();
                        m_nextHotSwapAiSpawnIndex += m_numCarsBetweenHotSwapAi;

                        AiChaseBehavior acb = hotSwapAi.GetComponent<AiChaseBehavior>();
                        acb.AiMode = AiChaseBehavior.SmartAiMode.saiSpawnedAndWaiting;
                        EchoSignalManager.Instance.EmitSignal("kLowerHazards");
                    }
                }
                else if (playerDistance - m_lastDistanceOfSpawnBehindAi > m_distanceBetweenSpawnBehindAi) {
                    // Spawns 10 feet behind the player and 20 feet off the centreline, both
                    // converted to metres, and only after the player has moved the spacing
                    // distance since the previous rear spawn.
                    Vector3 spawnPosition = new Vector3(-20.0f * MathHelper.FeetToMeters, 0.0f, playerDistance - 10.0f*MathHelper.FeetToMeters);

                    // Mirrors the x offset so the car appears on the opposite side of the
                    // centreline from the player: a player at x -3 gets a spawn at +20 feet.
                    if (playerCar.transform.position.x < 0.0f) {
                        spawnPosition.x = spawnPosition.x * -1.0f;
                    }

                    var smartAi = createSmartAi(spawnPosition, true);

                    CarScript smartAiCarScript = smartAi.GetComponent<CarScript>();
                    // Starts 25 percent faster than the player so the car catches up from behind.
                    smartAiCarScript.Speed = playerCar.Speed*1.25f;

                    AiChaseBehavior smartAiChaseBehavior = smartAi.GetComponent<AiChaseBehavior>();
                    // createSmartAi has already counted this car, so equality means it is the
                    // wave's last car; that car side-wipes on a roll above 50 (49 of 100 values)
                    // unless its type is excluded here, and every other car races ahead.
                    if (m_numSmartAiSpawned == m_numSmartAiToSpawn && Random.Range(0, 100) > 50 && 
                        m_typeToSpawn != AiType.Buzzer && m_typeToSpawn != AiType.Random && m_typeToSpawn != AiType.Random2 && 
                        m_typeToSpawn != AiType.BossGhost && m_typeToSpawn != AiType.BossJet) {
                        smartAiChaseBehavior.AiMode = AiChaseBehavior.SmartAiMode.saiSideWipe;
                    }
                    else {
                        smartAiChaseBehavior.AiMode = AiChaseBehavior.SmartAiMode.saiSpawnedAndRacingAhead;
                    }
                    m_lastDistanceOfSpawnBehindAi = playerDistance;
                }
            }

            // Range ordering runs first and may set the player's target to the front car;
            // UpdatePlayerTarget then runs last and can replace that choice.
            UpdateAiRangeBasedDistances();
            UpdatePlayerTarget(); 
        }

        /// <summary>
        /// Checks m_typeToSpawn against the road currently built ahead: bosses and copters are
        /// blocked by any tunnel or split block, and Behemoths are blocked by split blocks or by
        /// directly following a BossJet wave.
        /// </summary>
        bool IsSpawnTypeIsRestrictedByCurrentBuildOut()
        {
            bool ret = false;
            RoadBuilder lb = EchoServiceLocator.singleton.LaneBuilder;
       
            if (m_typeToSpawn == AiType.Copter || m_typeToSpawn == AiType.BossCream || m_typeToSpawn == AiType.BossGhost || m_typeToSpawn == AiType.BossJet) {
                if (lb.AnyTunnelBlocksInBuildOut() || lb.AnySplitBlocksInBuildOut()) {
                    ret = true;
                }
            }
            else if (m_typeToSpawn == AiType.Behemoth && m_prevTypeSpawned == AiType.BossJet) {
                ret = true;
            }
            else if (m_typeToSpawn == AiType.Behemoth && lb.AnySplitBlocksInBuildOut()) {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Instantiates a copy of the first formation group and spawns it; requires at least one
        /// entry in m_formationGroups.
        /// </summary>
        void SpawnCustomGroup()
        {
            AiFormationGroup customGroup = UnityEngine.Object.Instantiate<AiFormationGroup>(m_formationGroups[0]);
            customGroup.SpawnGroup();
        }

        /// <summary>
        /// Keeps the player's current target while it is in the targeting cone and not behind a
        /// tunnel divider; otherwise retargets to the nearest qualifying AI car.
        /// </summary>
        void UpdatePlayerTarget()
        {
            TargetCone playerCarTargetCone = EchoServiceLocator.singleton.PlayerCar.gameObject.GetComponent<TargetCone>();
            // Without a TargetCone on the player, targeting is left entirely to other code.
            if (playerCarTargetCone != null) {
                if (EchoServiceLocator.singleton.PlayerCar.Target != null) {
                    bool isTargetInCone = playerCarTargetCone.IsInCone(EchoServiceLocator.singleton.PlayerCar.Target.transform.position, -1.0f);
                    bool isTargetBlockedByDivider = TargetBlockedByTunnelDivider(EchoServiceLocator.singleton.PlayerCar.Target);
                    if (isTargetInCone && !isTargetBlockedByDivider) {
                        return;
                    }
                }

                // If no car is in the cone and unblocked, nearestAi stays null and SetTarget
                // receives null.
                float minDistanceToAi = float.MaxValue;
                GameObject nearestAi = null;
                for (int cc = 0; cc < m_aiCars.Count; ++cc) {
                    float distanceToAi = Vector3.Distance(m_aiCars[cc].transform.position, EchoServiceLocator.singleton.PlayerCar.transform.position);
                    bool blockedByDivider = TargetBlockedByTunnelDivider(m_aiCars[cc]);
                    if (playerCarTargetCone.IsInCone(m_aiCars[cc].transform.position, -1.0f) && distanceToAi < minDistanceToAi && !blockedByDivider) {
                        minDistanceToAi = distanceToAi;
                        nearestAi = m_aiCars[cc];
                    }
                }
                EchoServiceLocator.singleton.PlayerCar.SetTarget(nearestAi);
            }
        }

        /// <summary>
        /// Reports a target as blocked when either car is in a divided tunnel and they are on
        /// opposite sides of lane 2.
        /// </summary>
        bool TargetBlockedByTunnelDivider(GameObject _target)
        {
            bool ret = false;
            CarScript targetCarScript = _target.GetComponent<CarScript>();
            CarScript playerCarScript = EchoServiceLocator.singleton.PlayerCar.GetComponent<CarScript>();
            // Objects without a CarScript are never treated as blocked.
            if (!targetCarScript) {
                return ret;
            }

            bool playerInDivider = playerCarScript.InDividedTunnel;
            bool targetInDivider = targetCarScript.InDividedTunnel;
            if (playerInDivider || targetInDivider) {
                Vector3 playerPos = EchoServiceLocator.singleton.PlayerCar.transform.position;
                int playerLane = MathHelper.calculateLane(playerPos.x);
                int targetLane = MathHelper.calculateLane(_target.transform.position.x);
                // Lane 2 itself is on neither side, so a car in lane 2 is never blocked: target
                // lane 1 with player lane 3 is blocked, target lane 2 with player lane 4 is not.
                if (targetLane < 2 && playerLane > 2 || targetLane > 2 && playerLane < 2) {
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Reorders m_aiCars by each car's CurrentSeparationDistance, gives each car its list
        /// position as its AI index, and targets the car at index 0.
        /// </summary>
        void UpdateAiRangeBasedDistances()
        {            
            if (!m_inGame) {
                return;
            }

            // A single car without AiChaseBehavior, such as one spawned by the boss or copter
            // branches, makes the whole method return before any reordering, indexing or
            // targeting.
            for (int ccAi = 0; ccAi < m_aiCars.Count; ++ccAi) {
                if (m_aiCars[ccAi].GetComponent<AiChaseBehavior>() == null) {
                    return;
                }
            }

            // Repeated adjacent swaps move cars with smaller separation distances toward the
            // front; each outer pass restarts its inner scan at the outer index.
            for (int ccOuter = 0; ccOuter < m_aiCars.Count - 1; ++ccOuter) {
                for (int ccInner = ccOuter; ccInner < m_aiCars.Count - 1; ++ccInner) {
                    if (m_aiCars[ccInner+1].GetComponent<AiChaseBehavior>().CurrentSeparationDistance < m_aiCars[ccInner].GetComponent<AiChaseBehavior>().CurrentSeparationDistance) {
                        GameObject tempGo = m_aiCars[ccInner];
                        m_aiCars[ccInner] = m_aiCars[ccInner+1];
                        m_aiCars[ccInner + 1] = tempGo;
                    }
                }
            }

            // The index given here is what SmartAiDied compares to decide which survivors close
            // the gap.
            for (int ccAi = 0; ccAi < m_aiCars.Count; ++ccAi) {
                m_aiCars[ccAi].GetComponent<AiChaseBehavior>().SetAiIndex(ccAi);
            }

            if (m_aiCars.Count > 0) {
                playerCar.SetTarget(m_aiCars[0]);
            }            
        }

        /// <summary>
        /// Spawns a smart AI at the last fodder car's position and removes that fodder car; returns
        /// null when the fodder spawner has no last car.
        /// </summary>
        GameObject HotSwapLastFodderForAi()
        {
            GameObject goHotSwapAi = null;
        
            GameObject lastFodder = m_fodderSpawner.GetLastFodderCar();
            if (lastFodder) {
                Vector3 hotSwapPosition = lastFodder.transform.position;
                goHotSwapAi = createSmartAi(hotSwapPosition, false);
                // The fodder car is removed after the AI is created so its position is read first.
                VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(lastFodder, 0.0f);           
            }

            return goHotSwapAi;
        }

        /// <summary>
        /// Picks a prefab for m_typeToSpawn, sets up speed, targets, parenting and armour and
        /// weapon levels, counts the car as spawned and alive, and records it for the nav brain and
        /// hazard logic.
        /// </summary>
        GameObject createSmartAi(Vector3 _position, bool _spawnFromBehind)
        {
            GameObject newSmartAi = null;
            if (m_typeToSpawn == AiType.Chaser) {
                newSmartAi = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Chasers", _position, this.transform.rotation);
            }
            else if (m_typeToSpawn == AiType.Buzzer) {
                newSmartAi = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Buzzers", _position, this.transform.rotation);
            }
            else if (m_typeToSpawn == AiType.Dropper) {
                newSmartAi = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Droppers", _position, this.transform.rotation);
            }
            else if (m_typeToSpawn == AiType.Chaser2) {
                newSmartAi = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Chasers 2", _position, this.transform.rotation);
            }
            else if (m_typeToSpawn == AiType.Buzzer2) {
                newSmartAi = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Buzzers 2", _position, this.transform.rotation);
            }
            else if (m_typeToSpawn == AiType.Dropper2) {
                newSmartAi = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Droppers 2", _position, this.transform.rotation);
            }
            else if (m_typeToSpawn == AiType.Behemoth) {
                newSmartAi = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Behemoths", _position, this.transform.rotation);
            }
            else if (m_typeToSpawn == AiType.BossGhost) {
                newSmartAi = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("Bosses", "BossGhost", _position, this.transform.rotation);
            }
            else if (m_typeToSpawn == AiType.BossJet) {
                newSmartAi = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("Bosses", "BossJet", _position, this.transform.rotation);
            }
            else if (m_typeToSpawn == AiType.Random) {
                // Random waves resolve to a concrete type per car: rolls 0 to 2 give Chaser (3
                // percent), 3 to 5 Buzzer (3 percent), and 6 to 99 Dropper (94 percent), and
                // m_typeToSpawn is overwritten with that type.
                int randomInt = Random.Range(0, 100);
                if (randomInt < 3) {
                    m_typeToSpawn = AiType.Chaser;
                    newSmartAi = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Chasers", _position, this.transform.rotation);
                }
                else if (randomInt < 6) {
                    m_typeToSpawn = AiType.Buzzer;
                    newSmartAi = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Buzzers", _position, this.transform.rotation);
                }
                else {
                    m_typeToSpawn = AiType.Dropper;
                    newSmartAi = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Droppers", _position, this.transform.rotation);
                }
            }
            else if (m_typeToSpawn == AiType.Random2) {
                // Same split as Random but drawn from the "2" prefab groups, while m_typeToSpawn
                // is set to Chaser, Buzzer or Dropper.
                int randomInt = Random.Range(0, 100);
                if (randomInt < 3) {
                    m_typeToSpawn = AiType.Chaser;
                    newSmartAi = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Chasers 2", _position, this.transform.rotation);
                }
                else if (randomInt < 6) {
                    m_typeToSpawn = AiType.Buzzer;
                    newSmartAi = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Buzzers 2", _position, this.transform.rotation);
                }
                else {
                    m_typeToSpawn = AiType.Dropper;
                    newSmartAi = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Droppers 2", _position, this.transform.rotation);
                }
            }

            // The null check only logs in debug builds; the next line still uses the CarScript.
            CarScript carScript = newSmartAi.GetComponent<CarScript>();
            if (carScript == null && UnityEngine.Debug.isDebugBuild) {
                UnityEngine.Debug.Log( "null car script");
            }
            carScript.Speed = 35.0f;
            carScript.SetTarget(EchoServiceLocator.singleton.PlayerCar.gameObject);
            newSmartAi.transform.parent = this.transform;

            // Armour and all three weapon mounts scale with the number of waves started so far, so
            // later waves spawn tougher cars.
            carScript.SetArmorLevel(m_totalWavesSpawned);
            carScript.SetWeaponLevel(0, m_totalWavesSpawned); //0 Front, 1 Left, 2 Right
            carScript.SetWeaponLevel(1, m_totalWavesSpawned); //0 Front, 1 Left, 2 Right
            carScript.SetWeaponLevel(2, m_totalWavesSpawned); //0 Front, 1 Left, 2 Right

            m_numSmartAiSpawned = m_numSmartAiSpawned + 1;
            m_numSmartAiAlive++;
            m_aiCars.Add(newSmartAi);

            AiNavBrain aiNavBrain = newSmartAi.GetComponent<AiNavBrain>();
            aiNavBrain.AiCarType = m_typeToSpawn;
            // A BossJet stops fodder spawning and is kept in lane 2; any other type turns fodder
            // spawning back on.
            if (aiNavBrain.AiCarType == AiType.BossJet) {
                m_prevSpawnFodder = EchoServiceLocator.singleton.FodderSpawner.SpawnFodder;
                EchoServiceLocator.singleton.FodderSpawner.SpawnFodder = false;
                aiNavBrain.ForceToLane = 2;
            }
            else {
                EchoServiceLocator.singleton.FodderSpawner.SpawnFodder = true;
            }
            // The newest car becomes the global and player target, until
            // UpdateAiRangeBasedDistances or UpdatePlayerTarget change it later in the frame.
            EchoServiceLocator.singleton.Target = newSmartAi;
            EchoServiceLocator.singleton.PlayerCar.SetTarget(newSmartAi);
            
            // Hazards are lowered for heavy current types and also when the next wave is a
            // BossJet, BossGhost or BossCream, so the road is eased before that wave starts.
            if (m_typeToSpawn == AiType.Behemoth || 
                     m_typeToSpawn == AiType.BossCream || m_typeToSpawn == AiType.BossGhost || m_typeToSpawn == AiType.BossJet ||
                     m_nextTypeToSpawn == AiType.BossJet || m_nextTypeToSpawn == AiType.BossGhost ||
                     m_typeToSpawn == AiType.Copter || m_nextTypeToSpawn == AiType.BossCream) {
                EchoSignalManager.Instance.EmitSignal("kLowerHazards");
            }
        
            return newSmartAi;
        }

        /// <summary>
        /// Called when a car dies; updates counts and spacing, and triggers the next wave at once
        /// or after _nextWaveDelay seconds.
        /// </summary>
        public void SmartAiDied(GameObject _deadAi, float _nextWaveDelay=0.0f)
        {
            // A car this spawner does not hold, killed twice (once by the car and once by a weapon)
            // or spawned before a restart, would otherwise drive the alive count below zero.
            if (!m_aiCars.Contains(_deadAi)) {
                return; // guard against double kill (car + weapon)s
            }
            // Must happen before the removal below; the alive thresholds further down read this
            // value.
            m_numSmartAiAlive--;
            // Every surviving car whose AI index is greater than the dead car's slows down to
            // close the gap it left.
            for (int cc = 0; cc < m_aiCars.Count; ++cc) {
                if (m_aiCars[cc] != _deadAi) {
                    AiChaseBehavior otherAiInstance = m_aiCars[cc].GetComponent<AiChaseBehavior>();
                    AiChaseBehavior deadAiInstance = _deadAi.GetComponent<AiChaseBehavior>();
                    if (otherAiInstance != null && deadAiInstance != null) {
                        if (otherAiInstance.GetAiIndex() > _deadAi.GetComponent<AiChaseBehavior>().GetAiIndex()) {
                            otherAiInstance.SlowDownToCloseGap();
                        }
                    }
                }
            }

            m_aiCars.Remove(_deadAi);

            // Early respawn is suppressed when either the current or the next wave type is in this
            // list.
            bool respawn = true;
            if (m_typeToSpawn == AiType.Dropper || m_typeToSpawn == AiType.Behemoth || m_typeToSpawn == AiType.Copter || 
                     m_typeToSpawn == AiType.BossCream || m_typeToSpawn == AiType.BossGhost || m_typeToSpawn == AiType.BossJet ||  m_typeToSpawn == AiType.Random || m_typeToSpawn == AiType.Dropper2) {
                respawn = false;
            }
            if (m_nextTypeToSpawn == AiType.Dropper || m_nextTypeToSpawn == AiType.Behemoth || m_nextTypeToSpawn == AiType.Copter|| 
                     m_nextTypeToSpawn == AiType.BossCream || m_nextTypeToSpawn == AiType.BossGhost || m_nextTypeToSpawn == AiType.BossJet ||  m_nextTypeToSpawn == AiType.Random || m_nextTypeToSpawn == AiType.Dropper2) {
                respawn = false;
            }

            // With one car left and early respawn allowed, the next wave is requested while that
            // car is still alive, and the front remaining car speeds up to open space.
            if (m_numSmartAiAlive == 1 && respawn != false) {
                if (_nextWaveDelay > 0)
                    m_waveDelayTimer = _nextWaveDelay;
                else
                    m_spawnNextWave = true;
                // Lowers the spawned count to 1 for the wave in progress.
                m_numSmartAiSpawned = 1;
                if (m_aiCars.Count > 0) {
                    m_aiCars[0].GetComponent<AiChaseBehavior>().SpeedUpToCreateGap();
                }
            }
            else if (m_numSmartAiAlive == 0) {
                // With no cars left, the next wave is always requested, regardless of the respawn
                // check.
                if (_nextWaveDelay > 0)
                    m_waveDelayTimer = _nextWaveDelay;
                else
                    m_spawnNextWave = true;
                // Zeroing both counters stops the spawn block in Update until the next wave sets a
                // new target.
                m_numSmartAiSpawned = 0;
                m_numSmartAiToSpawn = 0;
            }
        }
#endregion Private functions
    }
}
