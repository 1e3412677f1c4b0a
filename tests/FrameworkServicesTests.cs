using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Echo;
using UnityEngine;
using VelvaLia.Analytics;
using VelvaLia.Authentication;
using Xunit;

namespace Tests
{
    /// <summary>The platform service bases as the start's hub starts them: device dump, crash report, device language,
    /// reminders; and their Instance accessors.</summary>
    public class FrameworkServicesTests : StartTest
    {
        class Capture : ILogHandler
        {
            public readonly List<string> Lines = new List<string>();
            public void LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args) { Lines.Add(string.Format(format, args)); }
            public void LogException(Exception exception, UnityEngine.Object context) { Lines.Add(exception.Message); }
        }

        [Fact]
        public void BootLogsTheDeviceAndFallsBackFromAnUnsupportedLanguage()
        {
            ILogHandler previous = Debug.logger.logHandler;
            Capture log = new Capture();
            try
            {
                Debug.logger.logHandler = log;
                Application.systemLanguage = SystemLanguage.French;
                Boot();
                Assert.Contains(">>> UniqueIdentifier:        " + SystemInfo.deviceUniqueIdentifier, log.Lines);
                Assert.Contains("Taldevan crash report manager, base class START method", log.Lines);
                Assert.Contains("French is not supported, defaulting to : English", log.Lines);
            }
            finally
            {
                Debug.logger.logHandler = previous;
                Application.systemLanguage = SystemLanguage.English;
            }
        }

        [Fact]
        public void RemindersScheduledWhenTheGameIsSentAwayStayUntilItComesBack()
        {
            EchoNotificationManager notes = Boot().NotificationManager;
            int from = AndroidJavaObject.Calls.Count;
            notes.SendMessage("OnApplicationPause", true);
            notes.SendMessage("OnApplicationFocus", false);
            List<AndroidJavaCall> away = AndroidJavaObject.Calls.Skip(from).ToList();
            Assert.Contains(away, c => c.Method == "SetNotification");
            Assert.DoesNotContain(away, c => c.Method == "CancelNotification");

            notes.SendMessage("OnApplicationPause", false);
            notes.SendMessage("OnApplicationFocus", true);
            List<AndroidJavaCall> back = AndroidJavaObject.Calls.Skip(from + away.Count).ToList();
            Assert.Equal(away.Select(c => c.Args[0]), back.Where(c => c.Method == "CancelNotification").Select(c => c.Args[0]));
        }

        [Fact]
        public void InstanceIsOneLiveManagerThatKeepsWhatIsSetOnIt()
        {
            TaldevanAuthenticationManager auth = TaldevanAuthenticationManager.Instance;
            Assert.True(auth != null);
            Assert.Same(auth, TaldevanAuthenticationManager.Instance);

            TaldevanAnalyticsManager.Instance.EnableTaldevanAnalyticsLogFile();
            TaldevanAnalyticsManager.Instance.XmitCustomPacket("flow", "test", "instance", "1");
            Assert.Contains(", flow, test, instance, 1, ", File.ReadAllText(Path.Combine(DataPath, "EchoAnalyticsLog.txt")));
        }
    }
}
