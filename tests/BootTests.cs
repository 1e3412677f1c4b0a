/*
 * Runs the hub through boot, restart, state triggers, screen orientation, scene loading, keyboard
 * and touch input, prefab maps, the chase camera and the level's player car, then checks the
 * state, signals and objects left after the engine host's frames. Cases start from Boot or from
 * Level and read results back through Hub, Info, the two signal managers and
 * EchoStateMachine.s_currentState. Record and m_flow log emitted signals and state entries in
 * arrival order, so a flow case can compare the whole sequence at once. Level must write its
 * prefab changes and saved data before the level scene loads, because the car's skin and colour
 * come from them. StartBootTests covers the other boot path, from the title to the garage.
 */
using System.Collections.Generic;
using Echo;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The hub's boot and restart, the state machine, signals, input, prefab maps and the level registrars.</summary>
    public class BootTests : CoreTest
    {
        /// <summary>
        /// xUnit builds a new instance for each case, so this list starts empty in every case that
        /// uses Record.
        /// </summary>
        readonly List<string> m_flow = new List<string>();

        /// <summary>
        /// Subscribing the same name twice would log it twice. EnterState entries get an "Enter "
        /// prefix so they can be told apart from plain signals in the one list.
        /// </summary>
        void Record(params string[] signals)
        {
            // Each lambda captures its own foreach variable, so each entry carries the name it was
            // subscribed under.
            foreach (string s in signals)
                EchoSignalManager.Instance.SubscribeToSignal(s, () => m_flow.Add(s));
            EchoSignalManager.Instance.SubscribeToSignal<string>("EnterState", state => m_flow.Add("Enter " + state));
        }

        [Fact]
        public void BootStartsEveryManagerAndEntersTheTitleState()
        {
            Boot();
            Assert.NotNull(Hub);
            // Pins the number of child objects that boot creates under the hub.
            Assert.Equal(25, Hub.transform.childCount);
            Assert.IsType<InputManagerKeyboard>(Hub.InputManager);
            Assert.NotNull(Hub.AdManager);
            Assert.NotNull(Hub.GlobalPrefabFactory);
            // Boot fires just this one trigger, and the state machine stands in TitleState
            // afterwards.
            Assert.Equal(new[] { "Initialization Complete" }, Triggers);
            Assert.Equal("TitleState", EchoStateMachine.s_currentState);
            Assert.Empty(EngineHost.Exceptions);

            // The second hub copy is gone by the next frame and the singleton still points at the
            // first hub. The == null check relies on Unity's overload for destroyed objects.
            GameObject second = Object.Instantiate(HubPrefab.gameObject);
            EngineHost.Frame();
            Assert.True(second == null);
            Assert.Same(Hub, EchoServiceLocator.singleton);
        }

        [Fact]
        public void RestartAndStopRebuildTheLevelServices()
        {
            Boot();
            AiChaserSpawnerScript ai = Hub.AiSpawner;
            CarCameraMgr camera = Hub.CameraMgr;
            // The AI spawner is replaced at once, since NotSame holds before any frame. The old
            // spawner and camera manager only compare equal to null after a frame has run.
            EchoSignalManager.Instance.EmitSignal("PrepForGameRestart");
            Assert.NotSame(ai, Hub.AiSpawner);
            EngineHost.Frame();
            Assert.True(ai == null);
            Assert.True(camera == null);
            RoadBuilder road = Hub.LaneBuilder;
            // StopGame replaces the lane builder the same way, with no frame in between.
            EchoSignalManager.Instance.EmitSignal("StopGame");
            Assert.NotSame(road, Hub.LaneBuilder);
        }

        [Fact]
        public void TriggersEnterStatesAndEmitTheFlowSignals()
        {
            Boot();
            // Subscribed before the first trigger, so every entry from "Play Game" on is captured.
            Record("StartGame", "PrepForGameRestart", "StopGame", "kPlayerDeathStart");
            Trigger("Play Game");
            Trigger("Pause Game");
            Assert.Equal("PauseState", EchoStateMachine.s_currentState);
            Trigger("Resume");
            Trigger("Player Dieing");
            Trigger("Player Restart");
            Trigger("Quit");
            // An unknown trigger adds nothing to the flow and leaves the state unchanged, as the
            // expected list shows.
            Trigger("No Such Trigger");
            Trigger("Enter Garage");
            // Reading the list against the triggers: Play Game enters InGameState then emits
            // StartGame; Resume re-enters InGameState without StartGame; Player Dieing enters
            // PlayerDeathState then emits kPlayerDeathStart; Player Restart enters InGameState
            // with no PrepForGameRestart; Quit enters TitleState then emits StopGame.
            Assert.Equal(new[]
            {
                "Enter InGameState", "StartGame", "Enter PauseState", "Enter InGameState", "Enter PlayerDeathState", "kPlayerDeathStart",
                "Enter InGameState", "Enter TitleState", "StopGame", "Enter GarageState",
            }, m_flow);
            Assert.Equal("GarageState", EchoStateMachine.s_currentState);
        }

        [Fact]
        public void OrientationChangesSignalOnce()
        {
            // 800 by 600 is wider than tall, so the hub boots in landscape and only the later swap
            // counts as a change.
            Screen.width = 800;
            Screen.height = 600;
            Boot();
            List<EchoServiceLocator.OrientationEnum> seen = new List<EchoServiceLocator.OrientationEnum>();
            EchoSignalManager.Instance.SubscribeToSignal<EchoServiceLocator.OrientationEnum>("OrientationChanged", seen.Add);
            EngineHost.Frame();
            Screen.width = 600;
            Screen.height = 800;
            // Two frames after the swap yield a single kPortrait, so the signal fires on the
            // change and not on every frame that reads portrait.
            EngineHost.Frames(2);
            Assert.Equal(new[] { EchoServiceLocator.OrientationEnum.kPortrait }, seen);
        }

        [Fact]
        public void LoadLevelSignalLoadsTheScene()
        {
            Boot();
            // The scene switches on the next frame. Assert.True(Hub) uses Unity's bool conversion
            // to show the hub was not destroyed by the load.
            EchoSignalManager.Instance.EmitSignal<string>("LoadLevel", "Garage");
            EngineHost.Frame();
            Assert.Equal("Garage", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.True(Hub);
        }

        [Fact]
        public void OneShotPrefabsSpawnActive()
        {
            Boot();
            GameObject prefab = Prefab("Zap");
            // The prefab is inactive, yet the instance comes out active, parented to the given
            // transform, with the vector as its local position.
            prefab.SetActive(false);
            GameObject fx = Hub.InstantiateOneShotPrefab(prefab, Hub.transform, new Vector3(1, 2, 3));
            Assert.True(fx.activeSelf);
            Assert.Same(Hub.transform, fx.transform.parent);
            Assert.Equal(new Vector3(1, 2, 3), fx.transform.localPosition);
        }

        [Fact]
        public void KeysBecomeMoveShootAndInputSignals()
        {
            Boot();
            List<string> seen = new List<string>();
            foreach (string s in new[] { "MoveLeft", "MoveRight", "MoveUp", "MoveDown" })
                EchoInputSignalManager.Instance.SubscribeToSignal<float>(s, v => seen.Add(s + " " + v));
            EchoInputSignalManager.Instance.SubscribeToSignal<int>("InputBegan", i => seen.Add("InputBegan " + i));
            EchoInputSignalManager.Instance.SubscribeToSignal<int>("InputEnded", i => seen.Add("InputEnded " + i));
            EchoInputSignalManager.Instance.SubscribeToSignal("kShootSwipeUp", () => seen.Add("kShootSwipeUp"));
            // Each press holds the key for one frame and releases it on the next, so the key reads
            // as down in one update and up in the following one.
            void Press(KeyCode key)
            {
                Input.SetKey(key, true);
                EngineHost.Frame();
                Input.SetKey(key, false);
                EngineHost.Frame();
            }

            // Boot leaves the state at TitleState, and there the arrows give ±0.075 per press.
            // Space gives InputBegan 0, then kShootSwipeUp, then InputEnded 0.
            Press(KeyCode.LeftArrow);
            Press(KeyCode.UpArrow);
            Press(KeyCode.Space);
            // With PauseState set directly, RightArrow produces nothing, which is why the expected
            // list has no MoveRight entry.
            EchoStateMachine.s_currentState = "PauseState";
            Press(KeyCode.RightArrow);
            Assert.Equal(new[] { "MoveLeft -0.075", "MoveUp 0.075", "InputBegan 0", "kShootSwipeUp", "InputEnded 0" }, seen);
        }

        [Fact]
        public void TouchSwipeUpShootsOnPhones()
        {
            // The platform is switched only around Boot so the hub picks the touch input manager.
            // The finally block restores the desktop platform for later cases even if Boot throws.
            Application.platform = RuntimePlatform.Android;
            try
            {
                Boot();
            }
            finally
            {
                Application.platform = RuntimePlatform.LinuxPlayer;
            }
            Assert.IsType<InputManagerIPhone>(Hub.InputManager);
            List<string> seen = new List<string>();
            EchoInputSignalManager.Instance.SubscribeToSignal("kShootSwipeUp", () => seen.Add("kShootSwipeUp"));
            EchoInputSignalManager.Instance.SubscribeToSignal("ShootTap", () => seen.Add("ShootTap"));
            EchoInputSignalManager.Instance.SubscribeToSignal<int>("InputEnded", i => seen.Add("InputEnded " + i));
            EchoStateMachine.s_currentState = "InGameState";
            // The dpi is set before the touches. At this density a 70 pixel upward move counts as
            // a swipe, so kShootSwipeUp fires and ShootTap does not.
            Screen.dpi = 326;
            Input.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(100, 100) });
            EngineHost.Frame();
            Input.SetTouches(new Touch { phase = TouchPhase.Ended, position = new Vector2(100, 170) });
            EngineHost.Frame();
            // Clearing the touches keeps them from reaching later frames.
            Input.SetTouches();
            Assert.Equal(new[] { "kShootSwipeUp", "InputEnded 0" }, seen);
        }

        [Fact]
        public void GarageRegistersItsPrefabMapWithANewFactory()
        {
            Boot();
            object level = Hub.PrefabFactory;
            // The registrar goes on the map before the copy so the copy carries it. Instantiating
            // the copy makes it the hub's map and replaces the prefab factory.
            BootScene.LevelMap.gameObject.AddComponent<GaragePrefabMapRegistrar>();
            PrefabMap garage = Object.Instantiate(BootScene.LevelMap);
            Assert.Same(garage, Hub.PrefabMap);
            Assert.NotSame(level, Hub.PrefabFactory);
        }

        [Fact]
        public void CameraShakesThroughTheSignalAndFollowsItsTarget()
        {
            Boot();
            GameObject target = new GameObject("Target");
            target.transform.position = new Vector3(3, 0, 100);
            Hub.CameraMgr.SetTarget(target);
            EngineHost.Frame();
            // The chase camera sits 12 units behind the target on z (100 down to 88) and stays at
            // x 0 rather than taking the target's x of 3.
            Assert.Equal(88f, Hub.CameraMgr.GetCurrentChaseCamera().transform.position.z);
            Assert.Equal(0f, Hub.CameraMgr.GetCurrentChaseCamera().transform.position.x);
            string shake = null;
            EchoSignalManager.Instance.SubscribeToSignal<string>("kShakeCamera", s => shake = s);
            // Only the first three arguments appear in the signal text, joined by commas; the
            // fourth does not.
            Hub.CameraMgr.StartShake(0.35f, 0.5f, 0.025f, 0f);
            Assert.Equal("0.35,0.5,0.025", shake);
        }

        /// <summary>The start's level scene, its player car given a "Red" skin with a saved colour before it loads.</summary>
        LevelSpecificPrefabMapRegistrar Level()
        {
            // Skin and renderer are set by reflection on the car prefab itself before StartHub, so
            // any car the level builds from it carries the "Red" skin and one renderer.
            SkinManifest red = ScriptableObject.CreateInstance<SkinManifest>();
            Set(red, "m_codeName", "Red");
            Set(red, "m_garageSkin", new Material(Shader.Find("Standard")));
            GameObject car = BootScene.LevelMap.GetPrefab("Player Cars", "Spectre");
            Set(car.GetComponent<PlayerSkinController>(), "m_skins", new List<SkinManifest> { red });
            Set(car.GetComponent<PlayerSkinController>(), "m_renderers", new Renderer[] { car.AddComponent<MeshRenderer>() });
            BootScene.StartHub();
            // Saved data is written between StartHub and LoadLevel: PlayerCar picks Spectre,
            // LastCarSkins selects Red, and CarColors stores 0.5 under Spectre_skm_RedR.
            Info.SetInfoItem("PlayerCar", "Spectre");
            Info.AddInventoryItemToCategory("LastCarSkins", "Spectre_lastskin", "Red");
            Info.AddInventoryItemToCategory("CarColors", "Spectre_skm_RedR", "0.5");
            BootScene.LoadLevel();
            return Object.FindObjectOfType<LevelSpecificPrefabMapRegistrar>();
        }

        [Fact]
        public void LevelCreatesTheSkinnedPlayerUnderAiControl()
        {
            Level();
            CarScript car = Hub.PlayerCar;
            Assert.NotNull(car);
            // Speed 75, PlayerDyn off and a non-kinematic rigidbody are how the level's player car
            // starts before play.
            Assert.Equal(75f, car.Speed);
            Assert.False(car.GetComponent<PlayerDyn>().enabled);
            Assert.False(car.GetComponent<Rigidbody>().isKinematic);
            Material paint = car.GetComponent<MeshRenderer>().material;
            // The saved 0.5 replaces the red channel, while green stays at 1.
            Assert.Equal(0.5f, paint.color.r);
            Assert.Equal(1f, paint.color.g);
            Assert.NotNull(Hub.CameraMgr.GetCurrentChaseCamera());
        }

        [Fact]
        public void LevelCreatesASavedCarThatHasNoSkinController()
        {
            // DestroyImmediate strips the controller from the prefab before Boot. The saved
            // PlayerCar reads Roadster, so the level has to build a car that has no skin
            // controller.
            Object.DestroyImmediate(BootScene.LevelMap.GetPrefab("Player Cars", "Roadster").GetComponent<PlayerSkinController>());
            Boot();
            Assert.Equal("Roadster", Info.ConcatRequiredInfoItem("PlayerCar", ""));
            Assert.Empty(EngineHost.Exceptions);
            Assert.Equal(75f, Hub.PlayerCar.Speed);
        }

        [Fact]
        public void GameModeSwitchRebuildsThePlayer()
        {
            LevelSpecificPrefabMapRegistrar level = Level();
            // The second mode is created from the runtime type of the first entry, because only an
            // IList view of the list is available here. Its id and root are set by reflection, and
            // the root is a copy of the level map placed under the level.
            System.Collections.IList modes = Get<System.Collections.IList>(level, "m_gameModes");
            object boss = System.Activator.CreateInstance(modes[0].GetType());
            Set(boss, "m_id", "BossBattle_BossCream");
            Set(boss, "m_root", Object.Instantiate(BootScene.LevelMap.gameObject, level.transform));
            modes.Add(boss);
            CarScript first = Hub.PlayerCar;
            string changed = null;
            EchoSignalManager.Instance.SubscribeToSignal<string>("GameModeChanged", m => changed = m);
            // SetGameMode emits GameModeChanged with the id, stores the id in Info.GameMode,
            // builds a new player car and switches off the Endless child.
            EchoSignalManager.Instance.EmitSignal<string>("SetGameMode", "BossBattle_BossCream");
            Assert.Equal("BossBattle_BossCream", changed);
            Assert.Equal("BossBattle_BossCream", Info.GameMode);
            Assert.NotSame(first, Hub.PlayerCar);
            Assert.False(level.transform.Find("Endless").gameObject.activeSelf);
        }

        [Fact]
        public void StartGameGivesTheStartingWeapon()
        {
            Boot();
            string ammo = null;
            // StartGame hands out the homing weapon with 30 rounds, reported as weapon, ammo type
            // and count.
            EchoSignalManager.Instance.SubscribeToSignal<string, string, int>("kChangeWeapAmmoType", (a, b, n) => ammo = $"{a},{b},{n}");
            EchoSignalManager.Instance.EmitSignal("StartGame");
            Assert.Equal("homingWeapon,homingWeapon,30", ammo);
        }

        [Fact]
        public void ReviveRestoresThePlayerAtItsRoadPosition()
        {
            Level();
            GameObject car = Hub.PlayerCar.gameObject;
            // The car is left at 70 health and switched off. Revive switches it back on, restores
            // 100 health and places it at (0, 0, PlayerZ).
            car.GetComponent<HealthComp>().Health = 70f;
            car.SetActive(false);
            Info.PlayerZ = 42;
            EchoSignalManager.Instance.EmitSignal("Revive");
            Assert.True(car.activeSelf);
            Assert.Equal(100f, car.GetComponent<HealthComp>().Health);
            Assert.Equal(new Vector3(0, 0, 42f), car.transform.position);
        }
    }
}

namespace Tests
{
    /// <summary>The program's boot as the start joins it: the hub, then the level scene under the title.</summary>
    public class StartBootTests : StartTest
    {
        [Fact]
        public void TheLevelLoadsAtBootSoTheGarageOpensFromTheTitle()
        {
            // This boot loads the level scene under the title, so the prefab map and player car
            // exist before any game starts.
            EchoServiceLocator hub = Boot();
            Assert.Equal("TitleState", EchoStateMachine.s_currentState);
            Assert.NotNull(hub.PrefabMap);
            Assert.NotNull(hub.PlayerCar);
            VelvaLia.UIDialogBase menu = VelvaLia.UIManager.singleton.ShowDialog("PopupMenuRight");
            // Two frames let the menu build its buttons before the click. Thirty frames give the
            // garage dialog time to show and the state time to change.
            EngineHost.Frames(2);
            menu.transform.Find("GarageButton").GetComponent<VelvaLia.SignalButton>().SendClickSignal();
            EngineHost.Frames(30);
            Assert.Empty(EngineHost.Exceptions);
            Assert.True(VelvaLia.UIManager.singleton.IsDialogShowing("GarageUI"));
            Assert.Equal("GarageState", EchoStateMachine.s_currentState);
        }
    }
}
