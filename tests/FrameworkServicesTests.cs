using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using VelvaLia;
using VelvaLia.Analytics;
using VelvaLia.Authentication;
using VelvaLia.CrashReport;
using VelvaLia.Localization;
using Xunit;

namespace Tests
{
    /// <summary>The platform service bases: analytics, authentication, crash report, localization.</summary>
    public class FrameworkServicesTests : GameTest
    {
        class Capture : ILogHandler
        {
            public readonly List<string> Lines = new List<string>();
            public void LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args) { Lines.Add(string.Format(format, args)); }
            public void LogException(Exception exception, UnityEngine.Object context) { Lines.Add(exception.Message); }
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
