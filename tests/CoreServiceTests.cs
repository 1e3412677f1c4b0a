using System;
using System.IO;
using System.Linq;
using Echo;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using VelvaLia;
using Xunit;

namespace Tests
{
    /// <summary>Localization, notifications, social, analytics, performance, resources, sound and tutorial jobs.</summary>
    public class CoreServiceTests : CoreTest
    {
        [Fact]
        public void BackgroundingSchedulesTheRefuelAndGiftNotices()
        {
            Boot();
            Info.SetLives(5);
            Info.SetInfoItem("NextEarnedLife", DateTime.UtcNow.AddSeconds(100).ToBinary().ToString());
            AndroidJavaObject.Calls.Clear();
            Hub.NotificationManager.SendMessage("OnApplicationPause", true);
            var notes = AndroidJavaObject.Calls.Where(c => c.Method == "SetNotification").ToList();
            Assert.Equal(2, notes.Count);
            Assert.InRange((long)notes[0].Args[1], 699000, 700000);
            Assert.Equal("Your tank is full. Back on the road!", notes[0].Args[3]);
            Assert.Equal("Your daily gift is ready.", notes[1].Args[3]);
            Hub.NotificationManager.SendMessage("OnApplicationPause", false);
            Assert.Equal(new[] { notes[0].Args[0], notes[1].Args[0] }, AndroidJavaObject.Calls.Where(c => c.Method == "CancelNotification").Select(c => c.Args[0]));
            AndroidJavaObject.Calls.Clear();
        }

        [Fact]
        public void EndOfRunReportsTieredAchievementsAndTheScore()
        {
            Boot();
            Hub.StatsManager.SetIntItem("TotalBossKills", 25);
            Hub.SocialManager.ReportEndOfTurnAchievementProgress();
            Hub.SocialManager.ReportMainLeaderboardScore(7777);
            EngineHost.RunFor(4f);
            IAchievement[] all = null;
            Social.LoadAchievements(a => all = a);
            Assert.Equal(100, all.First(a => a.id == "ACHIEVEMENT_BOSS_KILLS_2_ID").percentCompleted);
            Assert.True(all.First(a => a.id == "ACHIEVEMENT_BOSS_KILLS_3_ID").percentCompleted >= 25);
            ILeaderboard board = Hub.SocialManager.GetMainLeaderboard();
            board.LoadScores(ok => { });
            Assert.Contains(board.scores, s => s.value == 7777);
        }

        [Fact]
        public void AnalyticsLogsLaunchStartAndDeathPackets()
        {
            Boot();
            UI();
            EchoSignalManager.Instance.EmitSignal("StartGame");
            EchoSignalManager.Instance.EmitSignal<string>("PlayerDeath", "mine");
            Hub.GetComponentInChildren<EchoAnalyticsManager>().SendMessage("OnApplicationQuit", SendMessageOptions.DontRequireReceiver);
            string[] lines = File.ReadAllLines(Path.Combine(DataPath, "EchoAnalyticsLog.txt"));
            Assert.Equal(7, lines.Length);
            Assert.Contains("app_launch", lines[0]);
            Assert.Contains("start_game", lines[1]);
            Assert.All(lines.Skip(2), l => Assert.Contains("player_died", l));
        }

        [Fact]
        public void PerformanceSettingsAndLevelStartUp()
        {
            Screen.width = 1920;
            Screen.height = 1080;
            Boot();
            Assert.Equal(0.1f, Time.maximumDeltaTime);
            Assert.Equal(60, Application.targetFrameRate);
            Assert.Equal(400f, RenderSettings.fogEndDistance);
            Assert.Equal(400f, Hub.CameraMgr.GetCurrentChaseCamera().GetComponent<Camera>().farClipPlane);
            Hub.PerformanceManager.ResolutionDivisor = 2;
            Assert.Equal(960, Screen.width);
        }

        [Fact]
        public void InvoiceLoadsTheListedAssets()
        {
            Boot();
            Hub.ResourceManager.AddInvoiceEntry("InitCars_CML", "initial_cml", typeof(GameObject));
            Hub.ResourceManager.StartCoroutine(Hub.ResourceManager.ApplyInvoice());
            EngineHost.Frames(3);
            Assert.Single(Get<System.Collections.IDictionary>(Hub.ResourceManager, "m_assetMap"));
        }

        [Fact]
        public void ClipsPlayFromThePoolAndLoopsStopOnDeath()
        {
            Get<SoundManager>(HubPrefab, "m_soundManagerPrefab").m_clips[2].m_forceLoopDuration = 2f;
            Boot();
            AudioSource boom = Hub.SoundManager.PlayClip("New Mission Slide");
            Assert.Equal("Audio: New Mission Slide", boom.name);
            Assert.InRange(boom.pitch, 0.96f, 1.04f);
            AudioSource shoot = Hub.SoundManager.PlayClip("Shoot");
            Assert.True(shoot.loop);
            Assert.Null(Hub.SoundManager.PlayClip("Shoot"));
            EngineHost.RunFor(1.1f);
            Assert.NotSame(Hub.SoundManager.transform, boom.transform.parent);
            Assert.Same(Hub.SoundManager.transform, shoot.transform.parent);
            EchoSignalManager.Instance.EmitSignal("kPlayerDeathStart");
            EngineHost.Frames(2);
            Assert.NotSame(Hub.SoundManager.transform, shoot.transform.parent);

            TaldevanSignalManager.Instance.EmitSignal<string>("PlayAudioClip", "Pickup");
            Assert.Contains(Hub.SoundManager.GetComponentsInChildren<AudioSource>(), s => s.name == "Audio: Pickup");
        }

        [Fact]
        public void MusicVolumeSettingIsStoredAndApplied()
        {
            Boot();
            Hub.SoundManager.m_clips[1].m_clips = new[] { AudioClip.Create("Theme", 441000, 1, 44100, false) };
            Hub.SoundManager.StartBackgroundMusic("New Mission Slide");
            EchoSignalManager.Instance.EmitSignal<float>("MusicSettingChange", 0.3f);
            Assert.Equal(0.3f, PlayerPrefs.GetFloat("PLAYERPREFS_MUSICLEVEL", 1f));
            Assert.Equal(0.3f, Hub.SoundManager.GetComponentsInChildren<AudioSource>().Single(s => s.CompareTag("Music")).volume);
        }

        [Fact]
        public void FirstRunTutorialHoldsBackSpawnsUntilCompleted()
        {
            Boot();
            UIManager ui = UI("FTUEGameDragDialog");
            Assert.False(Hub.FodderSpawner.SpawnFodder);
            Assert.False(Hub.StatsManager.RecordStats);
            EchoSignalManager.Instance.EmitSignal("StartGame");
            Assert.True(ui.IsDialogShowing("FTUEGameDragDialog"));

            InGameHudInputHandler hud = Add<InGameHudInputHandler>("Hud");
            Set(hud, "PauseButton", Add<UnityEngine.UI.Button>("Pause"));
            Hub.InGameHud = hud;
            Hub.FTUEManager.CompleteGameFTUE();
            Assert.Equal("True", Info.GetInventoryValueForKey("FTUECategory", "HasSeenGameFTUE"));
            Assert.True(Hub.FodderSpawner.SpawnFodder);
            Assert.True(Hub.StatsManager.RecordStats);
        }

        [Fact]
        public void NewWeaponAndUpgradeNoticesShowOnce()
        {
            BootScene.LevelMap.GetComponentInChildren<WeaponPickupSpawner>(true).DropRateItems[1].DropPercentPerLevel = new AnimationCurve(new Keyframe(0, 0), new Keyframe(2.5f, 0), new Keyframe(3, 1));
            Boot();
            UIManager ui = UI();
            Hub.StatsManager.SetIntItem("kExpLevel", 3);
            Assert.True(Hub.FTUEManager.TryShowNewWeaponFTUE());
            Assert.True(ui.IsDialogShowing("FTUENewWeaponDialog"));
            Assert.False(Hub.FTUEManager.TryShowNewWeaponFTUE());

            Info.SetInfoItem("TotalCoins", "200");
            Assert.Equal(new[] { 0, 2, 3 }, Hub.FTUEManager.GetWeaponsWithUpgradeFTUENotifications());
            Hub.FTUEManager.SetHasSeenWeaponUpgradeFTUENotification(3);
            Assert.Equal("True", Info.GetInventoryValueForKey("FTUECategory", "HasSeenWeaponUpgradeFTUE_lightningWeapon_0"));
            Assert.Equal(new[] { 0, 2, 3 }, Hub.FTUEManager.GetWeaponsWithUpgradeFTUENotifications());
            Hub.FTUEManager.SetHasSeenWeaponUpgradeFTUENotification(3);
            Assert.Equal(new[] { 0, 2 }, Hub.FTUEManager.GetWeaponsWithUpgradeFTUENotifications());
        }
    }
}
