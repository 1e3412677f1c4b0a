// Stand-in for UnityEngine.Debug and its logger (Unity is not available here): logs go to the console through a
// replaceable ILogHandler; the build counts as a debug build.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }

    public class Logger
    {
        public ILogHandler logHandler { get; set; }
        public bool logEnabled { get; set; } = true;
        public Logger(ILogHandler handler) { logHandler = handler; }
    }

    public static class Debug
    {
        class ConsoleLogHandler : ILogHandler
        {
            public void LogFormat(LogType logType, Object context, string format, params object[] args)
            {
                string text = args == null || args.Length == 0 ? format : string.Format(format, args);
                Console.WriteLine(logType == LogType.Log ? text : logType + ": " + text);
            }
            public void LogException(Exception exception, Object context) { Console.WriteLine("Exception: " + exception); }
        }

        public static Logger logger { get; } = new Logger(new ConsoleLogHandler());
        /// <summary>
        /// Always true here; in Unity it is true only in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        static void Write(LogType type, object message, Object context)
        {
            if (logger.logEnabled) logger.logHandler.LogFormat(type, context, "{0}", message == null ? "Null" : message.ToString());
        }
        public static void Log(object message) { Write(LogType.Log, message, null); }
        public static void Log(object message, Object context) { Write(LogType.Log, message, context); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, context); }
        public static void LogError(object message) { Write(LogType.Error, message, null); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message, context); }
        /// <summary>
        /// LogFormat and LogException skip the logEnabled check that Write makes, whereas Unity's
        /// logger drops these too when logging is disabled.
        /// </summary>
        public static void LogFormat(string format, params object[] args) { logger.logHandler.LogFormat(LogType.Log, null, format, args); }
        public static void LogException(Exception exception) { logger.logHandler.LogException(exception, null); }
    }
}
