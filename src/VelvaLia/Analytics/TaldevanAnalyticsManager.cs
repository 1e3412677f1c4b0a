/*
 * Records analytics events as a singleton component that is created lazily. XmitCustomPacket wraps
 * the caller's four fields with the app name, version, device identifier and a UTC timestamp, and
 * always logs them as a Unity warning. Once EnableTaldevanAnalyticsLogFile has opened the log file
 * under the persistent data path, it also appends them there as one comma-separated line. The
 * enabled flag, set by that method or by Start, decides whether packets are written to the file
 * and whether OnDestroy closes the file stream.
 */
using UnityEngine;
using System;
using System.IO;

namespace VelvaLia.Analytics
{
    public class TaldevanAnalyticsManager : MonoBehaviour
    {
        private bool m_analyticsLogFileEnabled;
        private FileStream m_fileStream;
        private StreamWriter m_streamWriter;

        protected static TaldevanAnalyticsManager s_instance;

        /// <summary>
        /// Creates the singleton on first access, and again if the earlier one was destroyed,
        /// because a destroyed component also compares equal to null.
        /// </summary>
        public static TaldevanAnalyticsManager Instance
        {
            get
            {
                if (s_instance == null)
                {
                    // A component exists only on a game object; one made with new compares equal to null.
                    s_instance = new GameObject("TaldevanAnalyticsManager").AddComponent<TaldevanAnalyticsManager>();
                }

                return s_instance;
            }
        }

        protected virtual void Start()
        {
            // A file log enabled before Start has run stays on.
            m_analyticsLogFileEnabled = m_streamWriter != null;
        }

        public void EnableTaldevanAnalyticsLogFile()
        {
            var logFileName = Application.persistentDataPath + "/EchoAnalyticsLog.txt";

            //Log file should exist from engine, but if it doesnt create it here.
            if (File.Exists(logFileName))
            {
                // Append keeps earlier entries and places new lines after them.
                m_fileStream = new FileStream(logFileName, FileMode.Append, FileAccess.Write);
            }
            else
            {
                // OpenOrCreate creates the missing file, so writing starts at its beginning.
                m_fileStream = new FileStream(logFileName, FileMode.OpenOrCreate, FileAccess.Write);
            }

            m_streamWriter = new StreamWriter(m_fileStream);
            m_analyticsLogFileEnabled = true;
        }

        void Update()
        {
        }

        // *******************************************************************
        public void XmitCustomPacket(string taldevanCategory, string taldevanType, string taldevanSubtype, string taldevanValue)
        {
            string appName;
            string appVersion;
            string utcDateTime;
            string uid;
            string displayString;
            string analyticsString;

            appName = GetAppName();
            appVersion = GetAppVersion();
            utcDateTime = GetUtcTimeString();
            uid = SystemInfo.deviceUniqueIdentifier;

            displayString = "Analytics Xmit: " + appName + " " + appVersion + " " + uid + " " + taldevanCategory + " "
                + taldevanType + " " + taldevanSubtype + " " + taldevanValue + " " + utcDateTime;
            Debug.LogWarning(displayString);

            // Without an enabled log file, the packet reaches only the Unity console.
            if (m_analyticsLogFileEnabled)
            {
                analyticsString = appName + ", " + appVersion + ", " + uid + ", " + taldevanCategory + ", "
                    + taldevanType + ", " + taldevanSubtype + ", " + taldevanValue + ", " + utcDateTime;
                m_streamWriter.WriteLine(analyticsString);
                // Flushing each line puts it in the file at once instead of leaving it in the
                // writer's buffer.
                m_streamWriter.Flush();
            }
        }
        // *******************************************************************
        void CloseAnalyticsLogFile()
        {
            if (m_fileStream != null)
            {
                m_fileStream.Close();
            }
        }
        // *******************************************************************
        void AppBackgroundedPacket()
        {
        }

        // *******************************************************************
        void AppForegroundedPacket()
        {
        }

        // *******************************************************************
        private string GetAppName()
        {
            return "CarsVsBosses";
        }

        // *******************************************************************
        private string GetAppVersion()
        {
            return "v0.00.01";
        }

        // *******************************************************************
        private string GetUtcTimeString()
        {
            System.DateTime myTime = System.DateTime.UtcNow;

            // Gives the date as yyyy-MM-dd followed by the TimeSpan time of day, such as
            // 13:05:09.1234567; the fractional part is dropped when it is zero.
            return myTime.ToString("yyyy-MM-dd") + " " + System.DateTime.UtcNow.TimeOfDay;
        }

        void OnDestroy()
        {
            // Closing depends on the flag, so the stream is closed only when file logging was
            // enabled.
            if (m_analyticsLogFileEnabled)
            {
                CloseAnalyticsLogFile();
            }
        }
    }
}
