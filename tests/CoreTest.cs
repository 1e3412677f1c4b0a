using System;
using System.Collections.Generic;
using Echo;
using UnityEngine;
using VelvaLia;

namespace Tests
{
    /// <summary>
    /// Base of the core tests: the hub prefab with every manager the boot scene gives it (small data: cars
    /// Spectre/Roadster/Bolt in the "initial_cml" bundle, loot box Standard_LB paying 50 coins, weapons homingWeapon,
    /// lobWeapon and the special weapon "special", an experience table 100/150, missions added by the test), booted by Boot().
    /// </summary>
    public abstract class CoreTest : GameTest
    {
        protected readonly GameObject Holder;
        protected readonly EchoServiceLocator HubPrefab;
        protected readonly List<MissionManifest> Missions = new List<MissionManifest>();
        protected readonly List<string> Triggers = new List<string>();
        protected readonly List<CarManifest> Cars = new List<CarManifest>();
        protected readonly List<WeaponManifest> Weapons = new List<WeaponManifest>();
        protected readonly List<LootItem> Loot = new List<LootItem> { new LootItem { itemName = "COIN_50", lootPriority = 1 } };
        protected EchoServiceLocator Hub;

        protected CoreTest()
        {
            EchoStateMachine.s_currentState = string.Empty;
            Holder = PrefabHolder();
            UnityEngine.Object.DontDestroyOnLoad(Holder);
            HubPrefab = Add<EchoServiceLocator>("Hub");
            InventoryManifest init = ScriptableObject.CreateInstance<InventoryManifest>();
            Set(init, "m_items", new List<string> { "Bolt" });
            Field("m_gameInfoPrefab", Add<GameInfo>("GameInfo", g => g.m_initCarUnlocks = init));
            Field("m_echoLocalizationManagerPrefab", Add<EchoLocalizationManager>("Loc"));
            Field("m_inputManagerKeyboardPrefab", Add<InputManagerKeyboard>("Keyboard"));
            Field("m_inputManagerIPhonePrefab", Add<InputManagerIPhone>("Touch"));
            Set(HubPrefab, "m_PoolableManager", Add<VelvaLia.Util.Impl.TALDEVANPoolableManager>("Pool"));
            Field("m_debugMenuPrefab", Add<DebugMenu>("DebugMenu", d => d.gameObject.AddComponent<FPSDisplay>()));
            Field("m_adManagerPrefab", Add<AdManager>("Ads"));
            Field("m_statsManagerPrefab", Add<StatsManager>("Stats", s =>
            {
                ExperienceTable exp = ScriptableObject.CreateInstance<ExperienceTable>();
                Set(exp, "m_experienceTable", new List<ExperienceTable.ExperienceItem>
                {
                    new ExperienceTable.ExperienceItem { amount = 100, reward = "Standard_LB" },
                    new ExperienceTable.ExperienceItem { amount = 150, reward = "Standard_LB" },
                });
                CoinScoreTableManifest coins = ScriptableObject.CreateInstance<CoinScoreTableManifest>();
                Set(coins, "m_coinScoreTable", new List<CoinScoreTableManifest.CoinScoreItem>
                {
                    new CoinScoreTableManifest.CoinScoreItem { score = 100, coins = 5 },
                    new CoinScoreTableManifest.CoinScoreItem { score = 300, coins = 20 },
                });
                Set(s, "m_experienceTable", exp);
                Set(s, "m_coinScoreBonusTable", coins);
            }));
            Field("m_echoAnalyticsManagerPrefab", Add<EchoAnalyticsManager>("Analytics"));
            Field("m_echoCrashReportManagerPrefab", Add<EchoCrashReportManager>("Crash"));
            Weapons.Add(Weapon<WeaponManifest>("homingWeapon", 0, 100));
            Weapons.Add(Weapon<WeaponManifest>("lobWeapon", 0, 100, 200));
            SpecialWeaponManifest nuke = Weapon<SpecialWeaponManifest>("special", 0);
            Set(nuke, "m_unlockLevel", 3);
            Weapons.Add(nuke);
            Field("m_inventoryManagerPrefab", Add<InventoryManager>("Inventory", m =>
            {
                LootBoxManifest box = ScriptableObject.CreateInstance<LootBoxManifest>();
                Set(box, "m_lootBoxName", "Standard_LB");
                Set(box, "m_lootItems", Loot);
                Set(m, "m_lootBoxes", new List<LootBoxManifest> { box });
                Set(m, "m_weapons", Weapons);
            }));
            Set(HubPrefab, "m_soundManagerPrefab", Add<SoundManager>("Sound", s =>
            {
                s.m_clips = new[] { Clip("Successful IAP", 1f), Clip("Boom", 1f), Clip("Shoot", 1f) };
                s.m_clips[2].m_forceLoop = true;
                s.m_clips[2].m_forceLoopDuration = 2f;
                s.m_groupSettings = new SoundManager.MixerGroupSettings[0];
                s.m_soundSourcePrefab = Add<AudioSource>("Source");
            }));
            Field("m_authenticationManagerPrefab", Add<VelvaLia.Authentication.TaldevanAuthenticationManager>("Auth"));
            Set(HubPrefab, "m_socialManagerPrefab", Add<EchoSocialManager>("Social"));
            Field("m_performanceManagerPrefab", Add<EchoPerformanceManager>("Performance"));
            Field("m_assetBundleManagerPrefab", Add<AssetBundles.AssetBundleManager>("Bundles"));
            Field("m_resourceManagerPrefab", Add<ResourceManager>("Resources"));
            Set(HubPrefab, "m_economyManagerPrefab", Add<EchoEconomyManager>("Economy"));
            Set(HubPrefab, "m_notificationManagerPrefab", Add<EchoNotificationManager>("Notifications"));
            Set(HubPrefab, "m_missionManagerPrefab", Add<MissionManager>("Missions", m =>
            {
                Set(m, "Difficulties", new[] { new MissionDifficulty { XP = 50 }, new MissionDifficulty { XP = 100 } });
            }));
            Set(HubPrefab, "m_ftueManagerPrefab", Add<FTUEManager>("FTUE"));
            Field("m_aiSpawnerPrefab", Add<AiChaserSpawnerScript>("AiSpawner"));
            Field("m_fodderSpawnerPrefab", Add<EndlessFodderSpawner>("Fodder"));
            Field("m_laneBuilderPrefab", Add<RoadBuilder>("Road"));
            GameObject chase = Add<Camera>("ChaseCamera").gameObject;
            Field("m_cameraManagerPrefab", Add<CarCameraMgr>("Camera", c => Set(c, "m_chaseCameraPrefab", chase)));
            Field("m_globalPrefabMapPrefab", Add<PrefabMap>("GlobalMap", p => p.Categories = new List<Category>()));

            Cars.Add(Car("Bolt", 2));
            Cars.Add(Car("Spectre", 0));
            Cars.Add(Car("Roadster", 1));
        }

        /// <summary>Registers the car list, instantiates the hub and runs its start; the state triggers are recorded.</summary>
        protected EchoServiceLocator Boot(int frames = 3)
        {
            CarManifestList list = Add<CarManifestList>("InitCars_CML");
            Set(list, "m_carManifests", Cars);
            AssetBundles.AssetBundleManager.RegisterAsset("initial_cml", "InitCars_CML", list.gameObject);
            Set(Get<MissionManager>(HubPrefab, "m_missionManagerPrefab"), "Manifests", Missions.ToArray());
            EchoSignalManager.Instance.SubscribeToSignal<string>("SetStateTrigger", Triggers.Add);
            UnityEngine.Object.Instantiate(HubPrefab.gameObject);
            EngineHost.Frames(frames);
            Hub = EchoServiceLocator.singleton;
            return Hub;
        }

        protected GameInfo Info { get { return Hub.GameInfo; } }

        /// <summary>The UIManager with the purchase spinner ("LoadingDialog") and a blank dialog per other name.</summary>
        protected UIManager UI(params string[] dialogs)
        {
            List<UIDialogBase> prefabs = new List<UIDialogBase> { Dialog<LoadingUISpinner>("LoadingDialog") };
            foreach (string name in dialogs)
                prefabs.Add(Dialog<LoadingUISpinner>(name));
            GameObject ui = new GameObject("UI", typeof(RectTransform), typeof(Canvas));
            ui.SetActive(false);
            Set(ui.AddComponent<UIManager>(), "UIPrefabs", prefabs);
            Set(ui.GetComponent<UIManager>(), "InputBlocker", new GameObject("Blocker"));
            ui.SetActive(true);
            return ui.GetComponent<UIManager>();
        }

        T Dialog<T>(string name) where T : UIDialogBase
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(Holder.transform);
            return go.AddComponent<T>();
        }

        /// <summary>Keeps the road builder from building (no road data here) once a player car is set.</summary>
        protected void NoRoadAhead()
        {
            Set(Get<GameObject>(HubPrefab, "m_laneBuilderPrefab").GetComponent<RoadBuilder>(), "m_BuildOutDistance", -1f);
        }

        /// <summary>A level map in the scene, set on the hub, with a weapon pickup spawner whose lobWeapon drops from level 3.</summary>
        protected PrefabMap LevelMap()
        {
            PrefabMap map = new GameObject("LevelMap").AddComponent<PrefabMap>();
            map.Categories = new List<Category>();
            AmmoPickupComp pickup = Add<AmmoPickupComp>("LobPickup");
            Set(pickup, "m_category", "lobWeapon");
            WeaponPickupSpawner spawner = new GameObject("Spawner").AddComponent<WeaponPickupSpawner>();
            spawner.transform.SetParent(map.transform);
            Set(spawner, "DropRateItems", new[] { new WeaponPickupSpawner.DropRateInfo { PickupPrefab = pickup.gameObject, DropPercentPerLevel = new AnimationCurve(new Keyframe(0, 0), new Keyframe(2.5f, 0), new Keyframe(3, 1)) } });
            Hub.PrefabMap = map;
            return map;
        }

        protected T Add<T>(string name, Action<T> init = null) where T : Component
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(Holder.transform);
            T c = go.AddComponent<T>();
            init?.Invoke(c);
            return c;
        }

        void Field(string field, Component prefab) { Set(HubPrefab, field, prefab.gameObject); }

        static readonly UnityEngine.Audio.AudioMixerGroup s_group = new UnityEngine.Audio.AudioMixerGroup();

        protected static SoundManager.NamedClip Clip(string name, float seconds)
        {
            return new SoundManager.NamedClip { m_name = name, m_mixerGroup = s_group, m_clips = new[] { AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false) } };
        }

        protected static CarManifest Car(string code, float garageIndex)
        {
            CarManifest car = ScriptableObject.CreateInstance<CarManifest>();
            car.m_codeName = code;
            car.m_garageIndex = garageIndex;
            car.m_minCoinAward = 10;
            car.m_maxCoinAward = 11;
            car.m_dupeCoinValue = 100;
            return car;
        }

        protected static T Weapon<T>(string id, params int[] costs) where T : WeaponManifest
        {
            T weapon = ScriptableObject.CreateInstance<T>();
            Set(weapon, "m_id", id);
            List<WeaponUpgradeLevel> levels = new List<WeaponUpgradeLevel>();
            for (int i = 0; i < costs.Length; i++)
                levels.Add(new WeaponUpgradeLevel { DamageModifier = 1f + i, ConsecutiveHitModifiers = new[] { 1f, 1.5f, 2f }, UpgradeCost = costs[i] });
            Set(weapon, "m_upgradeLevels", levels);
            return weapon;
        }

        /// <summary>A mission prefab with one complete condition of type T.</summary>
        protected T Mission<T>(string id, int stars = 1) where T : MissionCompleteConditionBase
        {
            MissionManifest mission = Add<MissionManifest>(id);
            Set(mission, "m_missionId", id);
            Set(mission, "m_starCount", stars);
            Missions.Add(mission);
            return mission.gameObject.AddComponent<T>();
        }

        /// <summary>Counts the emits of a signal without payload on the game hub.</summary>
        protected Func<int> Count(string signal)
        {
            int n = 0;
            EchoSignalManager.Instance.SubscribeToSignal(signal, () => n++);
            return () => n;
        }
    }
}
