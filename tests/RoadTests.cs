using System.Collections.Generic;
using System.Linq;
using Echo;
using SplineKitPro;
using UnityEngine;
using Xunit;
using AiType = Echo.AiChaserSpawnerScript.AiType;

namespace Tests
{
    /// <summary>
    /// The road, traffic, AI and boss jobs on the start's level (CoreTest). Level() boots the hub and loads the level scene
    /// with the endless mode's prefab map (tiles 100 long, traffic, barricades, AI cars, the helicopter, bosses, the player
    /// car and the rear cleanup trigger). The first-play tutorial counts as seen.
    /// </summary>
    public class RoadTests : CoreTest
    {
        const float TileLength = 100f;
        static PrefabMap LevelMap { get { return BootScene.LevelMap; } }
        CarScript Player { get { return Hub.PlayerCar; } }
        RoadBuilder Road { get { return Hub.LaneBuilder; } }
        EndlessFodderSpawner Traffic { get { return Hub.FodderSpawner; } }
        AiChaserSpawnerScript Ai { get { return Hub.AiSpawner; } }

        /// <summary>Boots the hub, then loads the level scene, whose registrar starts the player, the road and the spawners;
        /// inGame emits "StartGame".</summary>
        void Level(bool inGame = true, int expLevel = 0)
        {
            BootScene.StartHub();
            Hub.StatsManager.SetIntItem("kExpLevel", expLevel);
            Set(Hub.FTUEManager, "hasSeenGameFTUE", true);
            Set(Hub.FTUEManager, "hasSeenSpecialFTUE", true);
            Traffic.SpawnFodder = true;
            Ai.m_SpawnAi = true;
            BootScene.LoadLevel();
            if (inGame)
                EchoSignalManager.Instance.EmitSignal("StartGame");
        }

        /// <summary>Runs frames while the player drives, stopping early once done() holds.</summary>
        void Drive(float seconds, System.Func<bool> done = null)
        {
            for (float t = 0f; t < seconds && (done == null || !done()); t += EngineHost.FrameTime)
                EngineHost.Frame();
        }

        List<string> Signals(string signal)
        {
            List<string> seen = new List<string>();
            EchoSignalManager.Instance.SubscribeToSignal<GameObject>(signal, go => seen.Add(go.name));
            return seen;
        }

        // ---- the level as its scene sets it up -------------------------------------------------------------------

        [Fact]
        public void LevelKeepsBuildingRoadAndSpawningTrafficAndAiAsThePlayerDrives()
        {
            List<string> cleaned = Signals("ObjectRearCleanedUp");
            Level();
            Assert.Equal(0f, Road.Blocks[0].transform.position.z);

            Drive(20f);

            float z = Player.transform.position.z;
            Assert.True(z > 1000f, "player z " + z);
            GameObject last = Road.Blocks[Road.Blocks.Count - 1];
            Assert.True(last.transform.position.z - z > 300f, "road ends at " + last.transform.position.z);
            Assert.All(Road.Blocks, b => Assert.True(b.transform.position.z > z - 150f - TileLength));
            Assert.Contains(cleaned, n => n.StartsWith("City"));
            Assert.Contains(cleaned, n => n.StartsWith("Sedan") || n.StartsWith("Ramp"));
            Assert.All(Traffic.FodderCars, c => Assert.True(c != null && c.transform.position.z > z - 160f));
            Assert.Contains(Traffic.FodderCars, c => c.transform.position.z > z + 250f);
            List<CarScript> painted = Traffic.FodderCars.FindAll(c => c.GetComponent<ColorizeFodder>() != null);
            Assert.All(painted, c => Assert.Equal(c.m_debrisCubeColor, c.GetComponent<Renderer>().material.color));
            Assert.Subset(new HashSet<Color> { Color.red, Color.blue, Color.yellow }, painted.Select(c => c.m_debrisCubeColor).ToHashSet());
            Assert.True(painted.Select(c => c.m_debrisCubeColor).Distinct().Count() > 1);
            Assert.True(Ai.NumAiWavesSpawned >= 1);
            Assert.Empty(EngineHost.Exceptions);
        }

        static readonly Dictionary<string, string[]> s_next = new Dictionary<string, string[]>
        {
            { "City", new[] { "City", "DividedStart", "BridgeStart", "TunnelStart", "TunnelStartBlocked" } },
            { "DividedEnd", new[] { "City", "DividedStart", "BridgeStart", "TunnelStart", "TunnelStartBlocked" } },
            { "DividedStart", new[] { "DividedMid", "DividedEnd" } },
            { "DividedMid", new[] { "DividedMid", "DividedEnd" } },
            { "BridgeStart", new[] { "BridgeMid" } },
            { "BridgeMid", new[] { "BridgeEnd" } },
            { "BridgeEnd", new[] { "City" } },
            { "TunnelStart", new[] { "TunnelMid" } },
            { "TunnelStartBlocked", new[] { "TunnelMidBlocked" } },
            { "TunnelMid", new[] { "TunnelMid", "HillsStart", "ForestStart", "TunnelEnd" } },
            { "TunnelMidBlocked", new[] { "TunnelMidBlocked", "TunnelEnd" } },
            { "TunnelEnd", new[] { "City" } },
            { "HillsStart", new[] { "HillsMid" } },
            { "HillsMid", new[] { "HillsMid", "HillsToForest", "HillsEnd" } },
            { "ForestToHills", new[] { "HillsMid", "HillsToForest", "HillsEnd" } },
            { "HillsEnd", new[] { "TunnelMid" } },
            { "ForestStart", new[] { "ForestMid" } },
            { "ForestMid", new[] { "ForestMid", "ForestToHills", "ForestEnd" } },
            { "HillsToForest", new[] { "ForestMid", "ForestToHills", "ForestEnd" } },
            { "ForestEnd", new[] { "TunnelMid" } },
        };

        [Fact]
        public void RoadFollowsTheTileGrammarAndAnswersLookAheadQueries()
        {
            Level(true, 25);
            Hub.IsDayLevel = true;
            Traffic.SpawnFodder = false;
            Ai.m_SpawnAi = false;
            List<GameObject> built = new List<GameObject>();
            List<string> names = new List<string>();
            for (int i = 0; i < 400; i++)
            {
                Player.transform.position += new Vector3(0f, 0f, TileLength);
                EngineHost.Frame();
                // tile n starts at n * 100, where the one before ends
                foreach (GameObject b in Road.Blocks.Where(b => !built.Contains(b)))
                {
                    Assert.Equal(new Vector3(0f, 0f, built.Count * TileLength), b.transform.position);
                    built.Add(b);
                    names.Add(b.name.Replace("(Clone)", ""));
                }

                float z = Player.transform.position.z;
                Assert.Equal(Road.Blocks.Where(b => b.name.StartsWith("Tunnel")), Road.TunnelBlocks);
                Assert.Equal(Road.TunnelBlocks.Any(b => b.name.Contains("Blocked")), Road.AnySplitTunnelBlocksInBuildOut());
                // the first tunnel and split tiles answer until the player passes them
                int tunnel = names.FindIndex(n => n.StartsWith("Tunnel")), split = names.FindIndex(n => n == "DividedStart" || n.EndsWith("Blocked"));
                if (tunnel < 0 || tunnel * TileLength > z)
                {
                    Assert.Equal(tunnel < 0 ? float.MaxValue : tunnel * TileLength - z, Road.getDistanceToTunnel());
                    Assert.Equal(tunnel >= 0, Road.AnyTunnelBlocksInBuildOut());
                }
                if (split < 0 || split * TileLength > z)
                    Assert.Equal(split >= 0, Road.AnySplitBlocksInBuildOut());
            }

            for (int i = 6; i < names.Count; i++)
                Assert.Contains(names[i], s_next[names[i - 1]]);
            // every forest run, not only the first, lasts at least six tiles: the run counter starts again each time
            int runs = 0, shortRuns = 0;
            for (int i = 0; i < names.Count; i++)
            {
                if (names[i] != "ForestStart" && names[i] != "HillsToForest") continue;
                int length = 0;
                while (i + length < names.Count && (names[i + length].StartsWith("Forest") && names[i + length] != "ForestToHills" || names[i + length] == "HillsToForest"))
                    length++;
                runs++;
                if (length < 6 && i + length < names.Count) shortRuns++;
            }
            Assert.True(runs >= 2, "forest runs " + runs);
            Assert.Equal(0, shortRuns);
            Assert.Contains("DividedMid", names);
            Assert.Contains("BridgeMid", names);
            Assert.Empty(EngineHost.Exceptions);
        }

        // ---- traffic and barricades; the rear trigger ------------------------------------------------------------

        [Fact]
        public void TrafficFillsTheRoadAheadInLanesAndKeepsUpOneSpawnAFrame()
        {
            Level(false);
            float[] lanes = { -6.096f, -3.048f, 0f, 3.048f, 6.096f };
            List<CarScript> cars = Traffic.FodderCars;
            Assert.Equal(15, cars.Count);
            Assert.InRange(cars[0].transform.position.z, 40f, 43f);
            for (int i = 0; i < cars.Count; i++)
            {
                Assert.Contains(lanes, x => Mathf.Abs(x - cars[i].transform.position.x) < 0.001f);
                Assert.Equal(cars[0].transform.position.z + 20f * i, cars[i].transform.position.z, 0.6f);
                Assert.Equal(35f, cars[i].Speed);
                Assert.Same(Player.gameObject, cars[i].Target);
                if (i > 0)
                    Assert.NotEqual(cars[i - 1].transform.position.x, cars[i].transform.position.x);
            }

            Player.transform.position += new Vector3(0f, 0f, 100f);
            int before = Traffic.NumFodderCarsSpawned;
            EngineHost.Frame();
            Assert.Equal(before + 1, Traffic.NumFodderCarsSpawned);
            Drive(0.5f);
            float lastZ = Traffic.GetLastFodderCar().transform.position.z;
            Assert.True(lastZ - Player.transform.position.z >= 300f, "last car at " + lastZ);

            // spawning off while the player passes the last car, then on again: the road goes on from a range ahead
            Traffic.SpawnFodder = false;
            Player.transform.position += new Vector3(0f, 0f, 400f);
            EngineHost.Frame();
            List<CarScript> old = Traffic.FodderCars.ToList();
            Traffic.SpawnFodder = true;
            Player.transform.position += new Vector3(0f, 0f, 20f);
            Drive(0.2f);
            List<CarScript> fresh = Traffic.FodderCars.Except(old).ToList();
            Assert.NotEmpty(fresh);
            Assert.All(fresh, c => Assert.True(c.transform.position.z > Player.transform.position.z + 250f, "new car at " + c.transform.position.z));
        }

        [Fact]
        public void BarricadesGoUpInTheIdlestLaneAfterTwoWavesAndLowerOnSignal()
        {
            Level(true, 3);
            Ai.m_SpawnAi = false;
            Set(Ai, "m_totalWavesSpawned", 10);
            Drive(15f, () => Traffic.StaticHazards.Count > 0);
            GameObject hazard = Assert.Single(Traffic.StaticHazards);
            Assert.True(hazard.GetComponent<Animator>().GetBool("BaracadeUp"));
            Assert.Equal(0.25f, hazard.transform.position.y);
            Assert.False(hazard.GetComponent<Animator>().GetBool("BaracadeDown"));

            EchoSignalManager.Instance.EmitSignal("kLowerHazards");
            Assert.True(hazard.GetComponent<Animator>().GetBool("BaracadeDown"));

            // no barricade while the centre is walled off, nor at a lower level
            Set(Traffic, "m_centerBlocked", true);
            Drive(5f);
            Assert.Single(Traffic.StaticHazards);
        }

        [Fact]
        public void RearTriggerHandsOnWhatThePlayerPassed()
        {
            List<string> cleaned = Signals("ObjectRearCleanedUp");
            Level(false);
            GameObject hazard = Object.Instantiate(LevelMap.GetPrefab("Static Hazards", "Barricade"), new Vector3(0f, 0.25f, 60f), Quaternion.identity);
            Traffic.StaticHazards.Add(hazard);
            GameObject pickup = Object.Instantiate(LevelMap.GetPrefab("Weapon Pickups", "HealthPickup"), new Vector3(3f, 1.25f, 70f), Quaternion.identity);
            GameObject stray = Object.Instantiate(LevelMap.GetPrefab("AI Chasers", "Chaser"), new Vector3(-3f, 0f, 80f), Quaternion.identity);
            stray.GetComponent<AiNavBrain>().enabled = false;
            Traffic.SpawnFodder = false;

            Drive(6f);
            Assert.False(hazard);
            Assert.False(pickup);
            Assert.True(stray);
            Assert.Empty(Traffic.StaticHazards);
            Assert.DoesNotContain(Traffic.FodderCars, c => c.transform.position.z < Player.transform.position.z - 150f);
            Assert.True(Traffic.FodderCars.Count < 14);
            Assert.Contains("Barricade(Clone)", cleaned);
            Assert.Contains("HealthPickup(Clone)", cleaned);
            Assert.Contains("City(Clone)", cleaned);
            Assert.True(Road.Blocks[0].transform.position.z > 0f);
        }

        // ---- AI cars ---------------------------------------------------------------------------------------------

        [Fact]
        public void AiWavesSpawnFromBehindAndTheNextComesWhenTheyDie()
        {
            Level();
            Drive(8f, () => Ai.NumAiWavesSpawned == 1 && Get<int>(Ai, "m_numSmartAiSpawned") == Get<int>(Ai, "m_numSmartAiToSpawn"));
            Assert.Equal(1, Ai.NumAiWavesSpawned);
            Assert.InRange(Ai.AiCars.Count, 2, 3);
            Assert.All(Ai.AiCars, car =>
            {
                Assert.Equal(Ai.CurrentSpawnType, car.GetComponent<AiNavBrain>().AiCarType);
                Assert.Same(Ai.transform, car.transform.parent);
                Assert.Same(Player.gameObject, car.GetComponent<CarScript>().Target);
            });

            foreach (GameObject car in Ai.AiCars.ToList())
                Object.Destroy(car);
            EngineHost.Frame();
            Assert.Empty(Ai.AiCars);
            Drive(3f, () => Ai.NumAiWavesSpawned == 2);
            Assert.Equal(2, Ai.NumAiWavesSpawned);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void AiCarReportedDeadTwiceCountsOnceAndALongRunKeepsTheLastWaveSet()
        {
            Level();
            Drive(8f, () => Ai.NumAiWavesSpawned == 1 && Get<int>(Ai, "m_numSmartAiSpawned") == Get<int>(Ai, "m_numSmartAiToSpawn"));
            Assert.True(Ai.AiCars.Count >= 2);
            GameObject first = Ai.AiCars[0];
            Object.Destroy(first);
            EngineHost.Frame();
            // the weapon's report of the same death, after the collision's
            Ai.SmartAiDied(first);
            Assert.Equal(Ai.AiCars.Count, Get<int>(Ai, "m_numSmartAiAlive"));

            // past the three sets' summed times, the next wave is drawn from the last set
            int waves = Ai.NumAiWavesSpawned;
            Set(Ai, "m_timeSinceStart", 300f);
            foreach (GameObject car in Ai.AiCars.ToList())
                Object.Destroy(car);
            Drive(1f, () => Ai.NumAiWavesSpawned > waves);
            Assert.Equal(waves + 1, Ai.NumAiWavesSpawned);
            Assert.Same(Ai.m_waveSets.Last(), Get<AiChaserSpawnerScript.WaveSet>(Ai, "m_nextWaveSet"));
        }

        [Fact]
        public void PlayerTargetsTheNearestAiCarInItsCone()
        {
            Level();
            Drive(8f, () => Ai.AiCars.Count == 2);
            GameObject near = Ai.AiCars[0], far = Ai.AiCars[1];
            foreach (GameObject car in Ai.AiCars)
                car.GetComponent<CarScript>().Speed = Player.Speed;
            float z = Player.transform.position.z;
            near.transform.position = new Vector3(near.transform.position.x, 0f, z + 30f);
            far.transform.position = new Vector3(far.transform.position.x, 0f, z + 60f);
            EngineHost.Frame();
            Assert.Same(near, Player.Target);

            near.transform.position = new Vector3(near.transform.position.x, 0f, Player.transform.position.z - 20f);
            EngineHost.Frame();
            Assert.Same(far, Player.Target);

            far.transform.position = new Vector3(far.transform.position.x, 0f, Player.transform.position.z - 30f);
            EngineHost.Frame();
            Assert.Null(Player.Target);
        }

        GameObject SpawnAi(int lane, float aheadOfPlayer)
        {
            Vector3 at = new Vector3(MathHelper.calcuateXFromLane(lane), 0f, Player.transform.position.z + aheadOfPlayer);
            return Object.Instantiate(LevelMap.GetPrefab("AI Chasers", "Chaser"), at, Quaternion.identity);
        }

        [Fact]
        public void ChaseCarWakesUpNearThePlayerAndSideWipersMatchItsSpeed()
        {
            Level(false);
            GameObject waiting = SpawnAi(1, 20f);
            waiting.GetComponent<CarScript>().Speed = 30f;
            waiting.GetComponent<AiChaseBehavior>().AiMode = AiChaseBehavior.SmartAiMode.saiSpawnedAndWaiting;
            GameObject wiper = SpawnAi(3, -5f);
            wiper.GetComponent<AiChaseBehavior>().AiMode = AiChaseBehavior.SmartAiMode.saiSideWipe;
            EngineHost.Frame();
            Assert.InRange(waiting.GetComponent<CarScript>().Speed, 71f, 73f);
            Assert.True(waiting.GetComponent<BurstFireManager>().enabled);
            Assert.False(wiper.GetComponent<BurstFireManager>().enabled);

            wiper.transform.position += new Vector3(0f, 0f, 10f);
            EngineHost.Frame();
            Assert.Equal(75.75f, wiper.GetComponent<CarScript>().Speed, 3);
        }

        [Fact]
        public void AiCarSteersAroundTrafficInItsLane()
        {
            Level(false);
            Assert.True(Player.GetComponent<AiNavBrain>().enabled);
            Traffic.SpawnFodder = false;
            foreach (CarScript car in Traffic.FodderCars)
                Object.Destroy(car.gameObject);
            Traffic.FodderCars.Clear();
            Player.Speed = 0f;
            Player.transform.position = new Vector3(6.096f, 0f, 0f);
            GameObject ai = SpawnAi(1, 10f);
            GameObject blocker = Object.Instantiate(LevelMap.GetPrefab("Fodder Cars", "Sedan"), ai.transform.position + new Vector3(0f, 0f, 20f), Quaternion.identity);
            Traffic.FodderCars.Add(blocker.GetComponent<CarScript>());
            // a car just passed, 5 m behind in the same lane, is no obstacle ahead
            GameObject passed = Object.Instantiate(LevelMap.GetPrefab("Fodder Cars", "Sedan"), ai.transform.position + new Vector3(0f, 0f, -5f), Quaternion.identity);
            Traffic.FodderCars.Add(passed.GetComponent<CarScript>());
            Drive(1.5f);
            AiNavBrain nav = ai.GetComponent<AiNavBrain>();
            Assert.NotEqual(1, nav.TargetLane);
            Assert.NotEqual(1, nav.CurrentLane);
            Assert.Equal(MathHelper.calcuateXFromLane(nav.TargetLane), ai.transform.position.x, 2);

            // kept to the centre three lanes and sent to lane 1, the car plans no left path through lane 0
            GameObject centre = SpawnAi(2, 40f);
            AiNavBrain centreNav = centre.GetComponent<AiNavBrain>();
            Set(centreNav, "m_center3LanesOnly", true);
            EngineHost.Frame();
            centreNav.ForceToLane = 1;
            EngineHost.Frame();
            Assert.Equal(1, centreNav.TargetLane);
            Assert.Equal(2, centreNav.CurrentLane);
            Assert.Null(Get<AiNavGrid>(centreNav, "m_navGridLeft").getStartNode());
        }

        [Fact]
        public void LightningStunsAnAiCarThenGivesItsGunsBackOrBlowsItUp()
        {
            Level(false);
            GameObject zap = Prefab("Zap");
            GameObject car = SpawnAi(1, 40f);
            Object.Destroy(car.GetComponent<AiChaseBehavior>());
            EngineHost.Frame();
            BurstFireManager gun = car.GetComponent<BurstFireManager>();
            AiNavBrain nav = car.GetComponent<AiNavBrain>();
            nav.HitByLightning(zap, zap, 1f, false);
            Assert.False(gun.enabled);
            Assert.Equal(2, car.GetComponentsInChildren<Transform>().Count(t => t.name == "Zap(Clone)"));
            nav.LightningDone();
            Drive(1.1f);
            Assert.True(gun.enabled);
            Assert.True(car);
            Assert.DoesNotContain(car.GetComponentsInChildren<Transform>(), t => t.name == "Zap(Clone)");

            nav.HitByLightning(null, null, 0.5f, true);
            Drive(0.6f);
            Assert.False(car);
            Assert.NotNull(Object.FindObjectOfType<Shockwave>());
        }

        [Fact]
        public void FormationCarsTakeOverFromTheNavBrainAndTheGroupEndsWithThem()
        {
            Level(false);
            Traffic.SpawnFodder = false;
            AiFormationGroup prefab = Add<AiFormationGroup>("Squad");
            prefab.m_introTime = 0.5f;
            prefab.m_carFormations.Add(new AiFormationGroup.FormationCarDesc { m_carPrefab = LevelMap.GetPrefab("AI Chasers", "Chaser"),
                m_info = { new AiFormationGroup.FormationBlock { lane = 1, sepDistance = 20f, time = 3f } } });
            AiFormationGroup group = Object.Instantiate(prefab);
            group.SpawnGroup();
            GameObject car = group.transform.GetChild(0).gameObject;
            Assert.Equal(-6.096f, car.transform.position.x, 3);
            Assert.Equal(Player.transform.position.z - 6.096f, car.transform.position.z, 3);
            // in the intro the nav brain keeps the car in its lane
            Drive(0.3f);
            Assert.True(car.GetComponent<AiNavBrain>().enabled);
            Assert.Equal(car.GetComponent<AiNavBrain>().SteeringCurrent, car.transform.position.x, 1);
            Assert.True(car.transform.position.x < -4f, "x " + car.transform.position.x);
            Drive(1.7f);
            Assert.False(car.GetComponent<AiNavBrain>().enabled);
            Assert.False(car.GetComponent<AiChaseBehavior>().enabled);
            Assert.Equal(-3.048f, car.transform.position.x, 2);

            Object.Destroy(car);
            EngineHost.Frames(2);
            Assert.False(group);
        }

        [Fact]
        public void FormationCarsWakeInTurnWhenAWokenOneDiesEarly()
        {
            Level(false);
            Traffic.SpawnFodder = false;
            Player.Speed = 40f;
            AiFormationGroup prefab = Add<AiFormationGroup>("Squad");
            prefab.m_introTime = 10f;
            for (int i = 0; i < 3; i++)
                prefab.m_carFormations.Add(new AiFormationGroup.FormationCarDesc { m_carPrefab = LevelMap.GetPrefab("AI Chasers", "Chaser"),
                    m_info = { new AiFormationGroup.FormationBlock { lane = 1, sepDistance = 20f, time = 3f } } });
            AiFormationGroup group = Object.Instantiate(prefab);
            group.SpawnGroup();
            CarScript[] cars = group.GetComponentsInChildren<CarScript>();
            EngineHost.Frame();
            Assert.Equal(50f, cars[0].Speed, 1);
            Assert.Equal(40f, cars[1].Speed, 1);

            Object.Destroy(cars[0].gameObject);
            Drive(1.1f);
            Assert.Equal(50f, cars[1].Speed, 1);
            Assert.Equal(40f, cars[2].Speed, 1);
            Drive(1f);
            Assert.Equal(50f, cars[2].Speed, 1);
            Assert.Empty(EngineHost.Exceptions);
        }

        // ---- bosses and the helicopter ---------------------------------------------------------------------------

        Dictionary<string, int> Emits(params string[] signals)
        {
            Dictionary<string, int> counts = signals.ToDictionary(n => n, n => 0);
            foreach (string name in signals)
                EchoSignalManager.Instance.SubscribeToSignal(name, () => counts[name]++);
            return counts;
        }

        /// <summary>The start's cream boss, given a second damage state from half health on; cones drop every 0.5 s.</summary>
        static GameObject CreamPrefab()
        {
            GameObject boss = LevelMap.GetPrefab("Bosses", "BossCream");
            System.Collections.IList states = Get<System.Collections.IList>(boss.GetComponent<BossCreamAiBrain>(), "m_damageStateCfg");
            Set(states[0], "m_endsAt", 0.5f);
            object last = System.Activator.CreateInstance(states[0].GetType());
            Set(last, "m_coneLocRoot", Get<GameObject>(states[0], "m_coneLocRoot"));
            states.Add(last);
            foreach (object state in states)
                Set(state, "m_dropConeInterval", new Vector2(0.5f, 0.5f));
            return boss;
        }

        [Fact]
        public void CreamBossRunsItsPhasesDropsConesAndDies()
        {
            Level(false);
            Dictionary<string, int> seen = Emits("kLowerHazards", "kDisplayBossDefeatedTitle", "kScreenWipe");
            List<bool> healthBar = new List<bool>();
            EchoSignalManager.Instance.SubscribeToSignal<bool>("kEnableBossHealthBar", healthBar.Add);
            GameObject boss = Object.Instantiate(CreamPrefab(), new Vector3(0f, 0f, Player.transform.position.z + 40f), Quaternion.identity);
            BossCreamAiBrain brain = boss.GetComponent<BossCreamAiBrain>();
            Animator anim = boss.GetComponent<Animator>();
            BurstFireManager left = Get<BurstFireManager>(brain, "m_leftFireManager");
            EngineHost.Frame();
            Assert.False(left.AutoFire);
            Assert.Same(boss, Player.Target);
            Assert.Equal(new List<bool> { true }, healthBar);
            Assert.Equal(1, seen["kLowerHazards"]);
            Assert.False(Get<GameObject>(brain, "m_shield").activeSelf);

            brain.IsWave = true;
            // the landing clip's events start the fight; the spin clip faces the body backward: side guns on, shield off
            Drive(2f, () => Object.FindObjectsOfType<Shockwave>().Length > 0);
            Assert.NotEmpty(Object.FindObjectsOfType<Shockwave>());
            Drive(6f, () => left.AutoFire);
            Assert.True(left.AutoFire);
            Assert.False(boss.GetComponent<HealthComp>().GodMode);

            // face forward again: shield up, then the rear doors' clip drops the cones from the centre lane
            Set(brain, "m_holdTurnTimer", 0.01f);
            Drive(3f, () => boss.GetComponent<HealthComp>().GodMode);
            Assert.True(boss.GetComponent<Propulsion>().Speed > Player.Speed);
            Assert.True(Get<GameObject>(brain, "m_shield").activeSelf);
            Drive(5f, () => Object.FindObjectsOfType<StaticProjectile>().Length > 0);
            Assert.Equal(3, Object.FindObjectsOfType<StaticProjectile>().Length);
            Assert.Equal(2, boss.GetComponent<BossCreamAiNavBrain>().CurrentLane);
            Drive(3f, () => anim.GetBool("BackDoorClose"));
            Assert.True(anim.GetBool("BackDoorClose"));
            Assert.False(boss.GetComponent<BossCreamAiNavBrain>().ForceToCenter);

            EchoSignalManager.Instance.EmitSignal<float>("BossHealthChange", 0.4f);
            Assert.True(anim.GetBool("RumbleHeavy"));
            boss.GetComponent<HealthComp>().GodMode = false;
            // dying over 2.5 s after the spin has turned more than once: the turret comes round to face forward and stops
            Set(boss.GetComponent<HealthComp>(), "m_deathDelay", 2.5f);
            Assert.True(anim.GetCurrentAnimatorStateInfo(anim.GetLayerIndex("TopSpin")).normalizedTime > 1f);
            boss.GetComponent<HealthComp>().AddDelta(-1000f, Vector3.zero, Player.gameObject, "x");
            Assert.Equal(1, seen["kDisplayBossDefeatedTitle"]);
            Drive(2.2f);
            Assert.True(boss);
            Assert.Equal(0f, anim.GetFloat("TopSpinSpeed"));
            Assert.Equal(0.5f, anim.GetCurrentAnimatorStateInfo(anim.GetLayerIndex("TopSpin")).normalizedTime, 2);
            Drive(0.4f);
            Assert.False(boss);
            Assert.Equal(1, seen["kScreenWipe"]);
            Assert.False(healthBar.Last());
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void IntroCarFiresOnCommandAndBlowsUpOnceOnTheBoss()
        {
            Level(false);
            GameObject car = BootScene.Body("IntroCar", "AiCar", 10f, typeof(BossCreamIntroAiCarBrain));
            Set(car.GetComponent<BossCreamIntroAiCarBrain>(), "m_leftFireManager", BootScene.Gun(car, "Left"));
            car = Object.Instantiate(car, new Vector3(0f, 0f, Player.transform.position.z + 50f), Quaternion.identity);
            EngineHost.Frame();
            car.SendMessage("ShootLeft", new SKCmd());
            Assert.Equal(3, Get<System.Collections.IList>(car.GetComponentInChildren<BurstFireManager>(), "m_pendingShots").Count);

            int kills = 0;
            EchoSignalManager.Instance.SubscribeToSignal<GameObject, int, bool, string>("PlayerDestroyedObj", (go, score, ram, type) => kills++);
            car.SendMessage("OnTriggerEnter", Player.GetComponent<Collider>());
            Assert.Equal(0f, car.GetComponent<HealthComp>().Health);
            Assert.Equal(1, kills);
            car.SendMessage("OnTriggerEnter", Player.GetComponent<Collider>());
            Assert.Equal(1, kills);
        }

        [Fact]
        public void GhostBossSwingsOntoItsSplineAndBackFacingBackward()
        {
            Level(false);
            GameObject prefab = LevelMap.GetPrefab("Bosses", "BossGhost");
            prefab.GetComponent<SKSplineAnimator>().Velocity = 50f;
            BossGhostBrain brain = prefab.GetComponent<BossGhostBrain>();
            Set(brain, "m_turnInInterval", 0.1f);
            Set(brain, "m_turnOutInterval", 0.5f);
            Set(brain, "m_splineTargetLane", 3);
            GameObject boss = Object.Instantiate(prefab, new Vector3(MathHelper.calcuateXFromLane(3), 0f, Player.transform.position.z + 50f), Quaternion.identity);
            AiNavBrain nav = boss.GetComponent<AiNavBrain>();
            FireManager turret = Get<FireManager>(boss.GetComponent<BossGhostBrain>(), "m_turretFireManager");
            nav.AiCarType = AiType.BossGhost;
            Drive(0.2f);
            Assert.Equal(3, nav.ForceToLane);
            Drive(0.6f);
            Assert.True(boss.GetComponent<SKSplineAnimator>().enabled);
            Assert.True(boss.GetComponent<SKDemoCarController>().enabled);
            Assert.False(nav.enabled);
            Assert.False(boss.GetComponent<CarScript>().enabled);

            // the spline's last command hands back to lane driving, facing backward with the turret firing
            Drive(2f, () => nav.enabled);
            Assert.Equal(2, nav.ForceToLane);
            Assert.True(boss.GetComponent<Animator>().GetBool("StartTurretFire"));
            Assert.True(turret.enabled);
            Assert.False(boss.GetComponent<SKSplineAnimator>().enabled);

            // after the turn-out interval it swings out on the other spline and drives forward again
            Drive(0.6f, () => !nav.enabled);
            Assert.False(nav.enabled);
            Assert.False(turret.enabled);
            Drive(2f, () => nav.enabled);
            Assert.Equal(-1, nav.ForceToLane);
            Assert.Equal(Player.Speed + 15f, boss.GetComponent<CarScript>().Speed, 1);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void JetBossFiresPlasmaAtTheCentreLaneAndStaggeredMissileVolleys()
        {
            Level(false);
            Player.Speed = 0f;
            Player.GetComponent<AiNavBrain>().enabled = false;
            Player.transform.position = Vector3.zero;
            GameObject prefab = LevelMap.GetPrefab("Bosses", "BossJet");
            foreach (BurstFireManager gun in prefab.GetComponentsInChildren<BurstFireManager>(true))
                gun.m_managedShots[0].m_delay = 1000f;
            BossJetBrain brain = Object.Instantiate(prefab).GetComponent<BossJetBrain>();
            BurstFireManager[] guns = new[] { Get<BurstFireManager>(brain, "m_plasmaManager") }.Concat(Get<BurstFireManager[]>(brain, "m_missileManagers")).ToArray();
            int Pending(BurstFireManager gun) => Get<System.Collections.IList>(gun, "m_pendingShots").Count;
            Drive(10.1f, () => guns.Skip(1).Any(g => Pending(g) > 0));
            Assert.True(Time.time >= 10f);
            Assert.Equal(3, guns.Skip(1).Count(g => Pending(g) > 0));
            Assert.Equal(0, Pending(guns[0]));
            float volley = Time.time;
            Drive(2.1f, () => guns.Skip(1).Count(g => Pending(g) > 0) == 4);
            Assert.Equal(volley + 2f, Time.time, 0.05f);
            Assert.InRange(Pending(guns[0]), 3, 6);
        }

        [Fact]
        public void BossSpawnerKeepsOneBossOnTheRoadAhead()
        {
            Level(false);
            BossSpawner prefab = Add<BossSpawner>("BossRush");
            Set(prefab, "m_bossName", "BossCream");
            BossSpawner spawner = Object.Instantiate(prefab);
            Drive(1.9f);
            Assert.Equal(0, spawner.transform.childCount);
            Drive(0.2f, () => spawner.transform.childCount == 1);
            GameObject first = spawner.transform.GetChild(0).gameObject;
            Assert.Contains(new[] { 0, 1, 2, 3 }, lane => Mathf.Abs(MathHelper.calcuateXFromLane(lane) - first.transform.position.x) < 0.001f);
            Assert.Equal(Player.transform.position.z + 35f, first.transform.position.z, 1.5f);
            Assert.Equal(50f, first.GetComponent<CarScript>().Speed);
            Assert.Same(first, Hub.Target);
            Assert.Same(first, Player.Target);

            Object.Destroy(first);
            EngineHost.Frame();
            Assert.Null(Hub.Target);
            Drive(2.1f);
            Assert.Equal(1, spawner.transform.childCount);
            Assert.Same(spawner.transform.GetChild(0).gameObject, Hub.Target);
        }

        [Fact]
        public void HelicopterShootsByLaneAndAtTrafficThenLeavesTheWave()
        {
            Level();
            Ai.m_SpawnOverride = AiType.Copter;
            Dictionary<string, int> seen = Emits("kLowerHazards");
            Drive(4f, () => Ai.AiCars.Count == 1);
            GameObject heli = Assert.Single(Ai.AiCars);
            EngineHost.Frame();
            Assert.Equal(2, seen["kLowerHazards"]);
            BurstFireManager[] guns = heli.GetComponentsInChildren<BurstFireManager>();
            System.Func<BurstFireManager, int> pending = g => Get<System.Collections.IList>(g, "m_pendingShots").Count;

            Player.transform.position = new Vector3(0f, 0f, Player.transform.position.z);
            heli.transform.position = new Vector3(0f, 8f, heli.transform.position.z);
            heli.transform.rotation = Quaternion.identity;
            int[] before = guns.Select(pending).ToArray();
            heli.SendMessage("Shoot", new SKCmd());
            Assert.Equal(new[] { 0, 3, 0, 0, 0 }, guns.Select((g, i) => pending(g) - before[i]));

            GameObject traffic = Traffic.FodderCars.Where(c => c.transform.position.z > heli.transform.position.z && c.transform.position.x < heli.transform.position.x)
                .OrderBy(c => Vector3.Distance(c.transform.position, heli.transform.position)).First().gameObject;
            heli.SendMessage("ShootFodderLeft", new SKCmd());
            Assert.Equal(before[3] + 3, pending(guns[3]));
            Assert.Same(traffic, Get<GameObject>(guns[3], "m_target"));
            Set(heli.GetComponent<EnemyHeliBrain>(), "m_leftFireManager", null);
            heli.SendMessage("ShootFodderLeft", new SKCmd());
            Assert.Equal(before[3] + 6, pending(guns[3]));

            heli.GetComponent<HealthComp>().AddDelta(-60f, Vector3.zero, Player.gameObject, "x");
            Drive(0.1f);
            Assert.False(heli);
            Assert.Equal(2, Ai.NumAiWavesSpawned);
            Assert.NotEqual(AiType.Copter, Ai.CurrentSpawnType);
        }

        [Fact]
        public void RoadStripesSwapOnlyOnTheNightFreewayMaterial()
        {
            Material freeway = new Material(Shader.Find("Standard")) { name = "NightFreeway" };
            Material kerb = new Material(Shader.Find("Standard")) { name = "Kerb" };
            Texture stripes = new Texture(), plain = new Texture();
            GameObject road = new GameObject("Road", typeof(MeshRenderer));
            road.GetComponent<MeshRenderer>().materials = new[] { freeway, kerb };
            RoadTextureSwaperScript swapper = road.AddComponent<RoadTextureSwaperScript>();
            swapper.m_defaultTexture = stripes;
            swapper.m_noStripeTexture = plain;

            road.SendMessage("TurnOffStripeTexture");
            Material[] now = road.GetComponent<MeshRenderer>().materials;
            Assert.Same(plain, now[0].GetTexture("_MainTex"));
            Assert.Null(now[1].GetTexture("_MainTex"));
            road.SendMessage("TurnOnStripeTexture");
            Assert.Same(stripes, road.GetComponent<MeshRenderer>().materials[0].GetTexture("_MainTex"));
        }
    }
}
