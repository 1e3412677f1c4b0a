using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The platform service bases as the start's hub starts them: device dump, crash report, device language.</summary>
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
    }
}
