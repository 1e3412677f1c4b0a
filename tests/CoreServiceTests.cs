/*
 * Drives hub services after Boot and checks their effects from the outside: Android notification
 * calls recorded in AndroidJavaObject.Calls, the analytics log file in DataPath, engine and render
 * settings, the resource manager's asset map, the pooled sound sources and tutorial flags. Values
 * the services read while booting, such as the screen size or a clip's loop setting on the hub
 * prefab, are set before Boot.
 */
using System;
using System.IO;
using System.Linq;
using Echo;
using UnityEngine;
using VelvaLia;
using Xunit;

namespace Tests
{
    /// <summary>Notifications, analytics, performance, resources, sound and tutorial jobs.</summary>
    public class CoreServiceTests : CoreTest
    {
        [Fact]
        public void BackgroundingSchedulesTheRefuelAndGiftNotices()
        {
            Boot();
            // Five lives and a next life 100 seconds out are the inputs for the refuel notice.
            Info.SetLives(5);
            Info.SetInfoItem("NextEarnedLife", DateTime.UtcNow.AddSeconds(100).ToBinary().ToString());
            // The recorded calls are cleared so only the notices from this pause are counted.
            AndroidJavaObject.Calls.Clear();
            Hub.NotificationManager.SendMessage("OnApplicationPause", true);
            var notes = AndroidJavaObject.Calls.Where(c => c.Method == "SetNotification").ToList();
            Assert.Equal(2, notes.Count);
            // The second argument is the notice delay, expected between 699000 and 700000.
            Assert.InRange((long)notes[0].Args[1], 699000, 700000);
            Assert.Equal("Your tank is full. Back on the road!", notes[0].Args[3]);
            Assert.Equal("Your daily gift is ready.", notes[1].Args[3]);
            // On resume, both notices are expected to be cancelled by the ids passed when they
            // were scheduled (argument 0).
            Hub.NotificationManager.SendMessage("OnApplicationPause", false);
            Assert.Equal(new[] { notes[0].Args[0], notes[1].Args[0] }, AndroidJavaObject.Calls.Where(c => c.Method == "CancelNotification").Select(c => c.Args[0]));
            // AndroidJavaObject.Calls is static, so it is cleared again to keep these calls out of
            // later tests.
            AndroidJavaObject.Calls.Clear();
        }

        [Fact]
        public void AnalyticsLogsLaunchStartAndDeath()
        {
            Boot();
            Trigger("Play Game");
            Trigger("Player Dieing");
            // Quitting writes the log; DontRequireReceiver keeps SendMessage quiet if no component
            // handles it. Seven lines are expected, starting with launch, start and death in that
            // order.
            Hub.GetComponentInChildren<EchoAnalyticsManager>().SendMessage("OnApplicationQuit", SendMessageOptions.DontRequireReceiver);
            string[] lines = File.ReadAllLines(Path.Combine(DataPath, "EchoAnalyticsLog.txt"));
            Assert.Equal(7, lines.Length);
            Assert.Contains("app_launch", lines[0]);
            Assert.Contains("start_game", lines[1]);
            Assert.Contains("player_died", lines[2]);
        }

        [Fact]
        public void PerformanceSettingsAndLevelStartUp()
        {
            // The screen size is set before Boot so the performance manager starts from 1920x1080.
            Screen.width = 1920;
            Screen.height = 1080;
            Boot();
            Assert.Equal(0.1f, Time.maximumDeltaTime);
            Assert.Equal(60, Application.targetFrameRate);
            Assert.Equal(400f, RenderSettings.fogEndDistance);
            Assert.Equal(400f, Hub.CameraMgr.GetCurrentChaseCamera().GetComponent<Camera>().farClipPlane);
            // A divisor of 2 halves the width from 1920 to 960.
            Hub.PerformanceManager.ResolutionDivisor = 2;
            Assert.Equal(960, Screen.width);
        }

        [Fact]
        public void InvoiceLoadsTheListedAssets()
        {
            Boot();
            ResourceManager resources = Hub.ResourceManager;
            // This first ApplyInvoice runs with an empty invoice.
            resources.StartCoroutine(resources.ApplyInvoice());
            // The sound asset is registered under its bundle name so the invoice entry below can
            // resolve it.
            AssetBundles.AssetBundleManager.RegisterAsset("sound_sources", "SoundSource", Prefab("SoundSource"));
            resources.AddInvoiceEntry("InitCars_CML", "initial_cml", typeof(GameObject));
            resources.AddInvoiceEntry("SoundSource", "sound_sources", typeof(GameObject));
            resources.StartCoroutine(resources.ApplyInvoice());
            EngineHost.Frames(3);
            // The invoice is applied a second time; the map must still hold exactly the two
            // assets, in entry order, and no exception may occur.
            resources.StartCoroutine(resources.ApplyInvoice());
            EngineHost.Frames(3);
            Assert.Empty(EngineHost.Exceptions);
            Assert.Equal(new object[] { Prefab("InitCars_CML"), Prefab("SoundSource") }, Get<System.Collections.IDictionary>(resources, "m_assetMap").Values.Cast<object>());
        }

        [Fact]
        public void ClipsPlayFromThePoolAndLoopsStopOnDeath()
        {
            // A forced loop duration of 2 seconds is set on the third clip entry of the hub
            // prefab's sound manager before Boot.
            Get<SoundManager>(HubPrefab, "m_soundManagerPrefab").m_clips[2].m_forceLoopDuration = 2f;
            Boot();
            AudioSource boom = Hub.SoundManager.PlayClip("New Mission Slide");
            Assert.Equal("Audio: New Mission Slide", boom.name);
            // One-shot clips get a pitch within 4 percent of 1.
            Assert.InRange(boom.pitch, 0.96f, 1.04f);
            AudioSource shoot = Hub.SoundManager.PlayClip("Shoot");
            Assert.True(shoot.loop);
            // While Shoot is looping, a second request for it returns null.
            Assert.Null(Hub.SoundManager.PlayClip("Shoot"));
            // After 1.1 seconds the finished one-shot has left the manager's transform, while the
            // looping Shoot is still parented there.
            EngineHost.RunFor(1.1f);
            Assert.NotSame(Hub.SoundManager.transform, boom.transform.parent);
            Assert.Same(Hub.SoundManager.transform, shoot.transform.parent);
            // The death signal stops looping clips within two frames.
            EchoSignalManager.Instance.EmitSignal("kPlayerDeathStart");
            EngineHost.Frames(2);
            Assert.NotSame(Hub.SoundManager.transform, shoot.transform.parent);

            // A clip can also be requested through TaldevanSignalManager's PlayAudioClip signal.
            TaldevanSignalManager.Instance.EmitSignal<string>("PlayAudioClip", "Pickup");
            Assert.Contains(Hub.SoundManager.GetComponentsInChildren<AudioSource>(), s => s.name == "Audio: Pickup");

            // Stopping Shoot lets it be played again after a frame, and the slide played with
            // looping on is still under the manager after 2.5 seconds.
            Hub.SoundManager.PlayClip("Shoot");
            Hub.SoundManager.StopClip("Shoot");
            AudioSource slide = Hub.SoundManager.PlayClip("New Mission Slide", 128, 1f, true);
            EngineHost.Frame();
            Assert.NotNull(Hub.SoundManager.PlayClip("Shoot"));
            EngineHost.RunFor(2.5f);
            Assert.Same(Hub.SoundManager.transform, slide.transform.parent);
        }

        [Fact]
        public void BackgroundMusicReplacesTheTrackAtPlainPitch()
        {
            Boot();
            var free = Hub.PoolableManager.ObjectPool[Hub.SoundManager.m_soundSourcePrefab.gameObject];
            // Every free pooled source is used up; each one plays with a random pitch other than
            // 1.
            while (free.Count > 0)
                Assert.NotEqual(1f, Hub.SoundManager.PlayClip("New Mission Slide").pitch);
            // After 0.6 seconds those one-shots are no longer under the manager, so the only
            // remaining source is the music.
            EngineHost.RunFor(0.6f);
            Hub.SoundManager.StartBackgroundMusic("UI Music");
            // Starting a second track replaces the first rather than adding a source, and music
            // plays at pitch 1.
            Hub.SoundManager.StartBackgroundMusic("Looping Coin");
            AudioSource music = Assert.Single(Hub.SoundManager.GetComponentsInChildren<AudioSource>());
            Assert.Equal("Audio: Looping Coin", music.name);
            Assert.True(music.isPlaying);
            Assert.Equal(1f, music.pitch);
        }

        [Fact]
        public void FirstRunTutorialHoldsBackSpawnsUntilCompleted()
        {
            Boot();
            // Before the first-run tutorial is seen, fodder spawning and stats recording are both
            // off.
            Assert.False(Hub.FodderSpawner.SpawnFodder);
            Assert.False(Hub.StatsManager.RecordStats);
            UIManager.singleton.ShowDialog("GameHud");
            // Completing the tutorial with GameHud shown sets HasSeenGameFTUE and turns both on.
            Hub.FTUEManager.CompleteGameFTUE();
            Assert.Equal("True", Info.GetInventoryValueForKey("FTUECategory", "HasSeenGameFTUE"));
            Assert.True(Hub.FodderSpawner.SpawnFodder);
            Assert.True(Hub.StatsManager.RecordStats);
        }

        [Fact]
        public void UpgradeNoticesShowOnceEach()
        {
            Boot();
            // Level 3 and 200 coins make weapons 0, 2 and 3 eligible for upgrade notices.
            Hub.StatsManager.SetIntItem("kExpLevel", 3);
            Info.SetInfoItem("TotalCoins", "200");
            Assert.Equal(new[] { 0, 2, 3 }, Hub.FTUEManager.GetWeaponsWithUpgradeFTUENotifications());
            // The first call writes the _0 key for lightningWeapon, but weapon 3 is still listed;
            // only after a second call is it dropped.
            Hub.FTUEManager.SetHasSeenWeaponUpgradeFTUENotification(3);
            Assert.Equal("True", Info.GetInventoryValueForKey("FTUECategory", "HasSeenWeaponUpgradeFTUE_lightningWeapon_0"));
            Assert.Equal(new[] { 0, 2, 3 }, Hub.FTUEManager.GetWeaponsWithUpgradeFTUENotifications());
            Hub.FTUEManager.SetHasSeenWeaponUpgradeFTUENotification(3);
            Assert.Equal(new[] { 0, 2 }, Hub.FTUEManager.GetWeaponsWithUpgradeFTUENotifications());
        }
    }
}
