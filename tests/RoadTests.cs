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
    /// The road, traffic, AI and boss jobs. Level() boots the hub (CoreTest) with the road builder and spawners given
    /// their data as the start gives them, and sets up the level as its scene would: the registrar with the endless
    /// mode's prefab map (tiles 100 long, traffic, barricades, AI cars, the helicopter, bosses, the player car and the
    /// rear cleanup trigger). The first-play tutorial counts as seen.
    /// </summary>
    public class RoadTests : CoreTest
    {
        protected const float TileLength = 100f;
        protected PrefabMap LevelMap;
        protected readonly List<AiChaserSpawnerScript.WaveSet> WaveSets = new List<AiChaserSpawnerScript.WaveSet>
        {
            new AiChaserSpawnerScript.WaveSet { m_time = 60f, m_waveDefs = new List<AiChaserSpawnerScript.WaveDef> { new AiChaserSpawnerScript.WaveDef { m_type = AiType.Chaser, m_min = 2, m_max = 4 } } },
        };
        protected CarScript Player { get { return Hub.PlayerCar; } }
        protected RoadBuilder Road { get { return Hub.LaneBuilder; } }
        protected EndlessFodderSpawner Traffic { get { return Hub.FodderSpawner; } }
        protected AiChaserSpawnerScript Ai { get { return Hub.AiSpawner; } }

        public RoadTests()
        {
            Set(Get<GameObject>(HubPrefab, "m_laneBuilderPrefab").GetComponent<RoadBuilder>(), "m_BuildOutDistance", 300f);
            EndlessFodderSpawner fodder = Get<GameObject>(HubPrefab, "m_fodderSpawnerPrefab").GetComponent<EndlessFodderSpawner>();
            fodder.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            GameObject trigger = Child(fodder.gameObject, "SpawnPointTrigger");
            trigger.AddComponent<BoxCollider>().isTrigger = true;
            Set(fodder, "m_SpawnPointTrigger", trigger);
            Get<GameObject>(HubPrefab, "m_aiSpawnerPrefab").GetComponent<AiChaserSpawnerScript>().m_waveSets = WaveSets;

            LevelMap = Add<PrefabMap>("EndlessMode");
            LevelMap.Categories = new List<Category>();
            Map("RoadTiles", "City", Tile("City", RoadTileScript.TileType.City));
            Map("Signs", "Meter", Sign());
            Map("Fodder Cars", "Sedan", Body("Sedan", "Fodder", 20f, typeof(CarScript)));
            Map("Static Hazards", "Barricade", Body("Barricade", "StaticHazard", 40f, typeof(Animator)));
            Map("Special Fodder", "Ramp", Body("Ramp", "FodderRamp", 0f, typeof(CarScript)));
            Map("Pickups", "Coin", Add<SphereCollider>("Coin").gameObject);
            Map("AI Chasers", "Chaser", AiCar("Chaser"));
            GameObject player = Body("Spectre", "Player", 100f, typeof(CarScript));
            player.tag = "Player";
            player.AddComponent<PlayerDyn>();
            player.AddComponent<AiNavBrain>().enabled = false;
            player.AddComponent<TargetCone>();
            Map("Player Cars", "Spectre", player);
            GameObject rear = Body("Player Rear Cleanup Trigger", "Default", 0f, typeof(PlayerRearCleanupTrigger));
            rear.tag = "PlayerRearCleanupTrigger";
            rear.GetComponent<BoxCollider>().isTrigger = true;
            rear.GetComponent<BoxCollider>().size = new Vector3(30f, 10f, 1f);
            Map("Startup", "Player Rear Cleanup Trigger", rear);
        }

        // ---- level -----------------------------------------------------------------------------------------------

        /// <summary>Boots the hub, then the level scene: the registrar with the endless mode's map starts the player,
        /// the road and the spawners; inGame emits "StartGame".</summary>
        protected void Level(bool inGame = true, int expLevel = 0)
        {
            Boot();
            Hub.StatsManager.SetIntItem("kExpLevel", expLevel);
            Set(Hub.FTUEManager, "hasSeenGameFTUE", true);
            Set(Hub.FTUEManager, "hasSeenSpecialFTUE", true);
            Traffic.SpawnFodder = true;
            Ai.m_SpawnAi = true;

            GameObject scene = new GameObject("Level");
            scene.SetActive(false);
            LevelSpecificPrefabMapRegistrar registrar = scene.AddComponent<LevelSpecificPrefabMapRegistrar>();
            object mode = System.Activator.CreateInstance(typeof(LevelSpecificPrefabMapRegistrar).GetNestedType("GameMode", System.Reflection.BindingFlags.NonPublic));
            Set(mode, "m_id", "Endless");
            Set(mode, "m_root", LevelMap.gameObject);
            System.Collections.IList modes = (System.Collections.IList)System.Activator.CreateInstance(typeof(List<>).MakeGenericType(mode.GetType()));
            modes.Add(mode);
            Set(registrar, "m_gameModes", modes);
            scene.SetActive(true);
            EngineHost.Frame();
            if (inGame)
                EchoSignalManager.Instance.EmitSignal("StartGame");
        }

        // ---- prefabs ---------------------------------------------------------------------------------------------

        protected void Map(string category, string name, GameObject prefab)
        {
            Category cat = LevelMap.Categories.Find(c => c.name == category);
            if (cat == null)
                LevelMap.Categories.Add(cat = new Category(category));
            cat.list.Add(new WeightedPrefab { name = name, prefab = prefab });
        }

        protected static GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            return child;
        }

        /// <summary>A tile 100 long: its kind, the end marker and the "RoadExtents" trigger over its length.</summary>
        protected GameObject Tile(string name, RoadTileScript.TileType type, RoadTileScript.TileStage stage = RoadTileScript.TileStage.Open,
            RoadTileScript.LaneRestriction lanes = RoadTileScript.LaneRestriction.None)
        {
            RoadTileScript tile = Add<RoadTileScript>(name);
            Set(tile, "m_tileType", type);
            Set(tile, "m_tileStage", stage);
            Set(tile, "m_laneRestriction", lanes);
            Child(tile.gameObject, "End").AddComponent<TileEndLocScript>().transform.localPosition = new Vector3(0f, 0f, TileLength);
            GameObject extents = Child(tile.gameObject, "Extents");
            extents.tag = "RoadExtents";
            BoxCollider box = extents.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.center = new Vector3(0f, 1f, TileLength / 2f);
            box.size = new Vector3(16f, 2f, TileLength);
            return tile.gameObject;
        }

        GameObject Sign()
        {
            MeterMarker sign = Add<MeterMarker>("MeterSign");
            sign.m_textMesh = Child(sign.gameObject, "Text").AddComponent<TextMesh>();
            return sign.gameObject;
        }

        /// <summary>A car-sized body on a layer (tagged too for Fodder and AiCar), with health and the given component.</summary>
        protected GameObject Body(string name, string layer, float health, System.Type component)
        {
            GameObject go = Add<Rigidbody>(name).gameObject;
            if (layer == "Fodder" || layer == "AiCar")
                go.tag = layer;
            go.layer = LayerMask.NameToLayer(layer);
            go.GetComponent<Rigidbody>().isKinematic = layer != "AiCar" && layer != "Player";
            go.GetComponent<Rigidbody>().useGravity = false;
            go.AddComponent<BoxCollider>().size = new Vector3(2f, 1.5f, 4.5f);
            if (health > 0f)
                Set(go.AddComponent<HealthComp>(), "m_health", health);
            go.AddComponent(component);
            return go;
        }

        /// <summary>A gun on the object: a BurstFireManager with one shot from a launcher child.</summary>
        protected static BurstFireManager Gun(GameObject owner)
        {
            WeaponLauncher launcher = Child(owner, "Mount").AddComponent<WeaponLauncher>();
            Set(launcher, "m_fireLoc", launcher.transform);
            BurstFireManager gun = owner.AddComponent<BurstFireManager>();
            gun.m_managedShots.Add(new ManagedShot { m_launcher = launcher, m_projectileType = "bullet01" });
            return gun;
        }

        protected GameObject AiCar(string name)
        {
            GameObject car = Body(name, "AiCar", 50f, typeof(CarScript));
            car.AddComponent<AiNavBrain>();
            car.AddComponent<AiChaseBehavior>();
            Gun(car);
            return car;
        }

        /// <summary>Runs frames while the player drives, stopping early once done() holds.</summary>
        protected void Drive(float seconds, System.Func<bool> done = null)
        {
            for (float t = 0f; t < seconds && (done == null || !done()); t += EngineHost.FrameTime)
                EngineHost.Frame();
        }

        protected List<string> Signals(string signal)
        {
            List<string> seen = new List<string>();
            EchoSignalManager.Instance.SubscribeToSignal<GameObject>(signal, go => seen.Add(go.name));
            return seen;
        }

        // ---- J1-J6: the level as its scene sets it up --------------------------------------------------------------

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
            Assert.True(Ai.NumAiWavesSpawned >= 1);
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>Every tile kind RoadBuilder asks for, by its category and name.</summary>
        void AllTiles()
        {
            var city = RoadTileScript.TileType.City;
            var tunnel = RoadTileScript.TileType.Tunnel;
            var hills = RoadTileScript.TileType.Hills;
            var forest = RoadTileScript.TileType.Forest;
            var start = RoadTileScript.TileStage.Start;
            var mid = RoadTileScript.TileStage.Mid;
            var end = RoadTileScript.TileStage.End;
            var blocked = RoadTileScript.LaneRestriction.CenterBlocked;
            Map("TunnelTiles", "TunnelStart", Tile("TunnelStart", tunnel, start));
            Map("TunnelTiles", "TunnelMid", Tile("TunnelMid", tunnel, mid));
            Map("TunnelTiles", "TunnelEnd", Tile("TunnelEnd", tunnel, end));
            Map("TunnelMidBlocked", "TunnelStart", Tile("TunnelStartBlocked", tunnel, start, blocked));
            Map("TunnelMidBlocked", "TunnelMid", Tile("TunnelMidBlocked", tunnel, mid, blocked));
            Map("DividedRoad", "Start", Tile("DividedStart", city, start, blocked));
            Map("DividedRoad", "Mid", Tile("DividedMid", city, mid, blocked));
            Map("DividedRoad", "End", Tile("DividedEnd", city, end));
            foreach (var stage in new[] { start, mid, end })
            {
                Map("BridgeTiles", "Bridge" + stage, Tile("Bridge" + stage, RoadTileScript.TileType.Bridge, stage));
                Map("HillTiles", stage.ToString(), Tile("Hills" + stage, hills, stage));
                Map("ForestTiles", stage.ToString(), Tile("Forest" + stage, forest, stage));
            }
            Map("HillTiles", "ToForest", Tile("HillsToForest", forest, mid));
            Map("ForestTiles", "ToHills", Tile("ForestToHills", hills, mid));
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
            AllTiles();
            Level(true, 25);
            Hub.IsDayLevel = true;
            Traffic.SpawnFodder = false;
            Ai.m_SpawnAi = false;
            List<GameObject> built = new List<GameObject>();
            List<string> names = new List<string>();
            List<Vector3[]> ends = new List<Vector3[]>();
            for (int i = 0; i < 400; i++)
            {
                Player.transform.position += new Vector3(0f, 0f, TileLength);
                EngineHost.Frame();
                foreach (GameObject b in Road.Blocks.Where(b => !built.Contains(b)).ToList())
                {
                    built.Add(b);
                    names.Add(b.name.Replace("(Clone)", ""));
                    ends.Add(new[] { b.transform.position, b.GetComponentInChildren<TileEndLocScript>().transform.position });
                }

                float z = Player.transform.position.z;
                List<GameObject> tunnels = Road.Blocks.Where(b => b.name.StartsWith("Tunnel")).ToList();
                Assert.Equal(tunnels, Road.TunnelBlocks);
                List<float> ahead = tunnels.Select(b => b.transform.position.z - z).Where(d => d > 0f).ToList();
                Assert.Equal(ahead.Count > 0 ? ahead.Min() : float.MaxValue, Road.getDistanceToTunnel());
                Assert.Equal(tunnels.Count > 0, Road.AnyTunnelBlocksInBuildOut());
                Assert.Equal(tunnels.Any(b => b.name.Contains("Blocked")), Road.AnySplitTunnelBlocksInBuildOut());
                Assert.Equal(Road.Blocks.Any(b => b.GetComponent<RoadTileScript>().MyLaneRestriction != RoadTileScript.LaneRestriction.None), Road.AnySplitBlocksInBuildOut());
            }

            for (int i = 1; i < built.Count; i++)
            {
                Assert.Equal(ends[i - 1][1], ends[i][0]);
                if (i > 5)
                    Assert.Contains(names[i], s_next[names[i - 1]]);
            }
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

        // ---- J4, J5: traffic and barricades; the rear trigger ------------------------------------------------------

        [Fact]
        public void TrafficFillsTheRoadAheadInLanesAndKeepsUpOneSpawnAFrame()
        {
            Level(false);
            float[] lanes = { -6.096f, -3.048f, 0f, 3.048f, 6.096f };
            List<CarScript> cars = Traffic.FodderCars;
            Assert.Equal(14, cars.Count);
            for (int i = 0; i < cars.Count; i++)
            {
                Assert.Contains(lanes, x => Mathf.Abs(x - cars[i].transform.position.x) < 0.001f);
                Assert.Equal(40f + 20f * i, cars[i].transform.position.z, 0.6f);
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
            GameObject pickup = Add<HealthPickupComp>("HealthPickup").gameObject;
            pickup.AddComponent<SphereCollider>().isTrigger = true;
            pickup = Object.Instantiate(pickup, new Vector3(3f, 1.25f, 70f), Quaternion.identity);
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
    }
}
