////////////////////////////////////////////////////////////////////////
// SimpleLogChannels using ILogHandler
////////////////////////////////////////////////////////////////////////
using System;
using System.IO;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;
using LogType = UnityEngine.LogType;
using ILogHandler = UnityEngine.ILogHandler;

namespace SimpleLogChannels {

	/// <summary>
	/// Custom log Handler. clean and simple overriding demo
	/// </summary>
	public class SLCLogHandler : ILogHandler {
		private bool m_fileLogEnabled = false;
		private FileStream m_fileStream;
		private StreamWriter m_streamWriter;
		/// <summary>
		/// Unity's previous handler is captured here, before the constructor replaces it, so the
		/// forwarding below reaches the original console rather than calling back into this
		/// handler.
		/// </summary>
		private ILogHandler m_defaultLogHandler = Debug.logger.logHandler;

		// Constructor oviverrides Unity logger settings
		public SLCLogHandler() {
			// overide the default logger
			Debug.logger.logHandler = this;
		}

		// Enable output file logging
		public void EnableFileLog(string logName) {
			CloseFileLog();

			// Open the file to write
			string path = UnityEngine.Application.persistentDataPath + "/SLCLog.txt";
			// FileMode.Create truncates any existing log file, so each enable starts a fresh file.
			m_fileStream = new FileStream(path, FileMode.Create, FileAccess.Write);
			m_streamWriter = new StreamWriter(m_fileStream);
			m_fileLogEnabled = true;
		}

		// Disable output file logging
		public void DisableFileLog() {
			// Only stops writing; the stream stays open until CloseFileLog.
			m_fileLogEnabled = false;
		}

		// Close File log
		public void CloseFileLog() {
			if(m_fileStream != null) {
				m_fileStream.Close();
			}
			m_fileLogEnabled = false;
		}

		public void LogFormat(LogType logType, Object context, string format, params object[] args) {
			string message = string.Format(format, args);
			if (m_fileLogEnabled) {
				m_streamWriter.WriteLine(message);
				m_streamWriter.Flush();
			}
			// The copy goes to the UnityConsole channel, which SLCData.Log keeps without printing,
			// so the console still shows the message only once.
			SLC.Log(message, SLCData.kUnityConsoleChannelName, logType);
			m_defaultLogHandler.LogFormat(logType, context, format, args);
		}

		public void LogException(Exception exception, Object context) {
			if (m_fileLogEnabled) {
				m_streamWriter.WriteLine(exception.ToString());
				m_streamWriter.Flush();
			}
			SLC.Log(exception.ToString(), SLCData.kUnityConsoleChannelName, LogType.Exception);
			m_defaultLogHandler.LogException(exception, context);
		}

		public void LogToConsole(string msg, LogType logType) {
			// "{0}" keeps braces inside msg from being read as format items. Calling the default
			// handler directly keeps already-channelled messages from being captured again into
			// UnityConsole.
			m_defaultLogHandler.LogFormat(logType, null, "{0}", msg);
		}
	
	} // class SLCLogHandler

} // namespace SimpleLogChannels
