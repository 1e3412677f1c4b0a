using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms;
using VelvaLia;
using VelvaLia.Analytics;
using VelvaLia.Authentication;
using VelvaLia.CrashReport;
using VelvaLia.Localization;
using Xunit;

namespace Tests
{
    public class FrameworkTestShop : TaldevanEconomyManager
    {
        [NonSerialized] public List<string> Seen = new List<string>();

        protected override void Initialize(ConfigurationBuilder builder)
        {
            builder.AddProduct("fw.coins", ProductType.Consumable);
            builder.AddProduct("fw.car", ProductType.NonConsumable);
            base.Initialize(builder);
        }

        protected override void ProcessPurchasedProduct(Product purchasedProduct, bool success) { Seen.Add(purchasedProduct.definition.id + " " + success); }
        protected override void ShowProcessingUI() { Seen.Add("busy"); }
        protected override void HideProcessingUI() { Seen.Add("done"); }
        protected override void ShowErrorUI(string error) { Seen.Add("error " + error); }
        public bool Buy(string id) { return PurchaseProduct(id); }
        public bool Owns(string id) { return IsProductOwned(id); }
        public bool Ready { get { return IsInitialized(); } }
    }

    public class FrameworkTestSocial : TaldevanSocialManager
    {
        public void Load(string board, int count) { LoadLeaderboard(board, count); }
    }

    /// <summary>The platform service bases: purchases, social, notifications, analytics, authentication, crash report, localization.</summary>
    public class FrameworkServicesTests : GameTest
    {
        class Capture : ILogHandler
        {
            public readonly List<string> Lines = new List<string>();
            public void LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args) { Lines.Add(string.Format(format, args)); }
            public void LogException(Exception exception, UnityEngine.Object context) { Lines.Add(exception.Message); }
        }

        [Fact]
        public void PurchasesFailUnpaidAndUnlockWhenTheStoreIsPaid()
        {
            FrameworkTestShop shop = new GameObject("Shop").AddComponent<FrameworkTestShop>();
            Assert.False(shop.Buy("fw.coins"));
            Assert.Equal(new[] { "error IAP not ready." }, shop.Seen);
            EngineHost.Frames(3);
            Assert.True(shop.Ready);
            shop.Seen.Clear();

            Assert.True(shop.Buy("fw.coins"));
            EngineHost.Frame();
            Assert.Equal(new[] { "busy", "done", "error PaymentDeclined" }, shop.Seen);
            Assert.False(shop.Buy("fw.nothing"));
            Assert.False(shop.Owns("fw.car"));

            shop.Seen.Clear();
            StandInStore.PayNext = true;
            shop.Buy("fw.car");
            EngineHost.Frame();
            Assert.Equal(new[] { "busy", "done", "fw.car True" }, shop.Seen);
            Assert.True(shop.Owns("fw.car"));

            // restoring (Apple platforms only) delivers the owned product again
            RuntimePlatform platform = Application.platform;
            try
            {
                shop.Seen.Clear();
                Application.platform = RuntimePlatform.IPhonePlayer;
                shop.RestorePurchases();
                EngineHost.Frame();
                Assert.Equal(new[] { "done", "fw.car True" }, shop.Seen);
            }
            finally { Application.platform = platform; }
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void SocialSignsInReportsScoresAndAchievements()
        {
            int signedIn = 0;
            TaldevanSignalManager.Instance.SubscribeToSignal("SocialAuthenticated", () => signedIn++);
            FrameworkTestSocial social = new GameObject("Social").AddComponent<FrameworkTestSocial>();
            EngineHost.Frame();
            Assert.Equal(1, signedIn);

            social.ReportLeaderboardScore(500, "fw.board");
            social.Load("fw.board", 10);
            Assert.Empty(social.GetLeaderboard("fw.board").scores);
            social.ReportLeaderboardScore(500, "fw.board");
            social.Load("fw.board", 10);
            IScore top = social.GetLeaderboard("fw.board").scores[0];
            Assert.Equal(500, top.value);
            Assert.Equal(Social.localUser.userName, social.GetUserName(top.userID));
            Assert.Equal("", social.GetUserName("stranger"));

            social.ReportAchievementProgress("fw.half", 0.456);
            social.ReportAchievementProgress("fw.done", 1.0);
            social.ReportAchievementProgress("fw.none", 0.0);
            Dictionary<string, double> progress = new Dictionary<string, double>();
            Social.LoadAchievements(all => { foreach (IAchievement a in all) progress[a.id] = a.percentCompleted; });
            Assert.Equal(45.0, progress["fw.half"]);
            Assert.Equal(100.0, progress["fw.done"]);
            Assert.False(progress.ContainsKey("fw.none"));
        }

        [Fact]
        public void NotificationsAreScheduledAndCancelledNatively()
        {
            AndroidJavaObject.Calls.Clear();
            TaldevanNotificationManager notes = new GameObject("Notes").AddComponent<TaldevanNotificationManager>();
            notes.ScheduleLocalNotification(3600, "Come back");
            AndroidJavaCall set = AndroidJavaObject.Calls[0];
            Assert.Equal("net.agasper.unitynotification.UnityNotificationManager", set.ClassName);
            Assert.Equal("SetNotification", set.Method);
            Assert.Equal(new object[] { set.Args[0], 3600000L, Application.productName, "Come back", "Come back", 0, 0, 1, "",
                "notify_icon_small", 0xFFFFFF, 0, "com.unity3d.player.UnityPlayerNativeActivity" }, set.Args);

            notes.SendMessage("OnApplicationPause", false);
            notes.SendMessage("OnApplicationFocus", false);
            Assert.Equal(2, AndroidJavaObject.Calls.Count);
            Assert.Equal("CancelNotification", AndroidJavaObject.Calls[1].Method);
            Assert.Equal(set.Args[0], AndroidJavaObject.Calls[1].Args[0]);
        }

        [Fact]
        public void AnalyticsWritesPacketsAndTheOtherBasesReportTheDevice()
        {
            ILogHandler previous = Debug.logger.logHandler;
            Capture log = new Capture();
            SystemLanguage language = Application.systemLanguage;
            string device = SystemInfo.deviceName;
            try
            {
                Debug.logger.logHandler = log;
                Application.systemLanguage = SystemLanguage.French;
                SystemInfo.deviceName = "TestPhone";
                GameObject services = new GameObject("Services");
                TaldevanAnalyticsManager analytics = services.AddComponent<TaldevanAnalyticsManager>();
                services.AddComponent<TaldevanAuthenticationManager>();
                services.AddComponent<TaldevanCrashReportManager>();
                TaldevanLocalizationManager localization = services.AddComponent<TaldevanLocalizationManager>();
                EngineHost.Frame();

                analytics.EnableTaldevanAnalyticsLogFile();
                analytics.XmitCustomPacket("Flow", "StartTurn", "", "3");
                UnityEngine.Object.Destroy(services);
                EngineHost.Frame();
                string[] lines = File.ReadAllLines(Path.Combine(DataPath, "EchoAnalyticsLog.txt"));
                Assert.Single(lines);
                string[] fields = lines[0].Split(", ");
                Assert.Equal(8, fields.Length);
                Assert.Equal(new[] { "v0.00.01", SystemInfo.deviceUniqueIdentifier, "Flow", "StartTurn", "", "3" }, fields[1..7]);
                Assert.Contains(log.Lines, l => l.StartsWith("Analytics Xmit: ") && l.Contains("Flow StartTurn  3"));

                Assert.Equal("French", localization.CurrentLanguage);
                Assert.Contains(log.Lines, l => l.EndsWith("language is set to: French"));
                Assert.Contains(">>> Device:                  TestPhone", log.Lines);
                Assert.Contains("Taldevan crash report manager, base class START method", log.Lines);
            }
            finally
            {
                Debug.logger.logHandler = previous;
                Application.systemLanguage = language;
                SystemInfo.deviceName = device;
            }
        }
    }
}
