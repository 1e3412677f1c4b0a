using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace SimpleLogChannels {
	// A very simple class that stores the Log Message info
	[System.Serializable]
	public class SLCMessage {
		public long m_timeStamp;
		public string m_channelName;
		public string m_text;
		public LogType m_logType;
		public StackTrace m_stackTrace;
	}

	[System.Serializable]
	public class SLChannel {
		public string m_name; // channel name
		public Color m_color; // channel color
		public List<SLCMessage> m_logMessages = new List<SLCMessage>(); // all overridden debug.log message
	}

	[System.Serializable]
	public class SLCData : ScriptableObject {
		public static Color kGold = new Color(1.0f, 0.4f, 0.0f);
		public static Color kOrange = new Color(1.0f, 0.647f, 0.0f);
		public static Color kLimeGreen = new Color(0.196f, 0.804f, 0.196f);
		public static Color kPink = new Color(1.0f, 0.75f, 0.8f);
		public static Color kHotPink = new Color(1.0f, 0.41f, 0.71f);
		public static Color kDeepPink = new Color(1.0f, 0.08f, 0.71f);

		// assigned colors to each channel created
		public static Color[] m_logColors = {
			kLimeGreen, Color.cyan, Color.magenta, kPink, Color.green,
			kHotPink, Color.yellow, kGold, kOrange, kDeepPink
		};

		public const string kDefaultChannelName = "ALL";
		public const string kUnityConsoleChannelName = "UnityConsole";

		public List<SLChannel> m_channels = new List<SLChannel>(); // all log messages organized by channel
		public bool m_showTrace = false; // show each log's stack trace
		public int m_lastColor = 0; // static assigned for next color

		public bool m_clearOnPlay = true;
		public bool m_showInfo = true;
		public bool m_showWarn = true;
		public bool m_showErr = true;
		public bool m_autoScroll = true;

		public SLCData() {
			GetChannel(kDefaultChannelName);
		}

		public void Reset() {
			m_lastColor = 0;
			m_channels.Clear();
			GetChannel(kDefaultChannelName);
		}

		public void Clear() {
			// Clear all channels that are not the ALL channel
			for (int i = 1; i < m_channels.Count; ++i) {
				this.Clear(i);
			}
		}

		// Clear all the Log Messages based on the channel index
		public void Clear(int channelIndex) {
			// Check for within range first
			if(channelIndex >= 0 && channelIndex < m_channels.Count) {
				this.Clear(m_channels[channelIndex].m_name);
			}
		}


		// Clear all the Log Messages based on the channel name
		public void Clear(string channelName) {
			// Get log based on channel name
			// Check we found the channel!
			SLChannel channel = m_channels.Find((SLChannel p) => {
				return p.m_name == channelName;
			});
			if(channel != null) {
				if(channel.m_name != kDefaultChannelName) {
					// Clear the messages
					channel.m_logMessages.Clear();

					// Cache the All Channel which has a list of all messages across all channels
					SLChannel allChannel = GetChannel(kDefaultChannelName);
					for(int i = allChannel.m_logMessages.Count-1; i >= 0; i--) {
						if(allChannel.m_logMessages[i].m_channelName == channelName) {
							allChannel.m_logMessages.RemoveAt(i);
						}
					}
				}
				else {
					this.Clear();
				}
			}
		}

		// Returns an array of all the channel names
		public string[] GetChannelNames() {
			// check for valid count
			if(m_channels.Count == 0) {
				// At least send back a default channel
				return new string[] { string.Empty };
			}

			// Create an array to copy all the names to.
			string[] names = new string[m_channels.Count];
			for(int i = 0; i < m_channels.Count; ++i) {
				names[i] = m_channels[i].m_name;
			}

			return names;
		}

		// Returns the specified channel based on its name
		public SLChannel GetChannel(string channelName) {
			// Find the channel based on its name
			SLChannel channel = m_channels.Find((SLChannel p) => {
				return p.m_name == channelName;
			});

			// Didn't find the channel? Create it!
			if(channel == null) {
				channel = new SLChannel();
				channel.m_name = channelName;

				// Channel Log colors are generated in order (using a repeating loop)
				if(channelName == kDefaultChannelName || channelName == kUnityConsoleChannelName) {
					channel.m_color = Color.white;
				}
				else {
					channel.m_color = m_logColors[m_lastColor++];
					if(m_lastColor == m_logColors.Length) {
						m_lastColor = 0;
					}
				}
				m_channels.Add(channel);
			}
			return channel;
		}

		// Returns the specified channel based on its name and assigns a color
		public SLChannel GetChannel(string channelName, Color color) {
			SLChannel channel = GetChannel(channelName);
			channel.m_color = color;
			return channel;
		}

		// Returns the specified channel based on its index position
		public SLChannel GetChannel(int channelIndex) {
			SLChannel channel = null;
			// Check for a valid index before trying to cache
			if(channelIndex >= 0 && channelIndex < m_channels.Count) {
				channel = GetChannel(m_channels[channelIndex].m_name);
			}
			return channel;
		}

		// Returns the specified channel based on its index position and assigns a color
		public SLChannel GetChannel(int channelIndex, Color color) {
			SLChannel channel = null;
			// Check for a valid index before trying to cache
			if (channelIndex >= 0 && channelIndex < m_channels.Count) {
				channel = GetChannel(m_channels[channelIndex].m_name);
				channel.m_color = color;
			}
			return channel;
		}

		// Gets all the Log Messages based on the channel name
		public string GetChannelLog(string channelName) {
			// Create a Collection of Channel Messages string from the channel name
			StringBuilder messages = new StringBuilder();

			// Get log based on channel name
			// Check we found the channel!
			SLChannel channel = m_channels.Find((SLChannel p) => {
				return p.m_name == channelName;
			});
			if(channel != null) {
				// Create a Collection of Channel Messages string from the channel name
				for (int i = 0; i < channel.m_logMessages.Count; ++i) {
					SLCMessage message = channel.m_logMessages[i];
					messages.Append("[" + message.m_logType + "]: " + message.m_text + "\n");
				}
			}
            return messages.ToString();
        }

		// Gets all the Log Messages based on the channel index
		public string GetChannelLog(int channelIndex) {
			// Check for within range first
			if(channelIndex >= 0 && channelIndex < m_channels.Count) {
				return this.GetChannelLog(m_channels[channelIndex].m_name);
			}
			return string.Empty;
		}

		/// Cache the channel color so we can have 
		/// color coding for our custom channels
		public Color GetChannelColor(string channelName) {
			Color color = Color.white;
			// Get the specified channel
			// Check we found the channel!
			SLChannel channel = m_channels.Find((SLChannel p) => {
				return p.m_name == channelName;
			});
			if (channel != null) {
				color = channel.m_color;
			}
			return color;
		}

        // Gets the Channel's Color based on channel index
        public Color GetChannelColor(int channelIndex) {
			// Check for within range first
			if(channelIndex >= 0 && channelIndex < m_channels.Count) {
				return this.GetChannelColor(m_channels[channelIndex].m_name);
			}
			return Color.white;
		}

		// Set the channel color based on channel name
		public void SetChannelColor(string channelName, Color color) {
			GetChannel(channelName, color);
		}

		/// <summary>
		/// Adds the log to channel.
		/// </summary>
		/// <param name="msg">The message to see in the console.</param>
		/// <param name="channelName">The channel name to store the log message under</param>
		/// <param name="logType">Log type: Error, Warning, Assert, Log, etc</param>
		public void Log(string msg, string channelName = kDefaultChannelName, LogType logType = LogType.Log) {
			// Log the message to the console
			SLChannel channel = GetChannel(channelName);

			// Send the message to the proper log with a stack trace
			SLCMessage message = new SLCMessage();
			message.m_timeStamp = System.DateTime.Now.ToBinary();
			message.m_channelName = channelName;
			message.m_text = msg;
			message.m_logType = logType;
			message.m_stackTrace = new StackTrace(true);
			channel.m_logMessages.Add(message);

			// Send the message to the Unity log
			if (channelName != kUnityConsoleChannelName) {
				// If we found the channel, cache its color to use for the log message
				byte r = (byte)(Mathf.Clamp01(channel.m_color.r) * 255f);
				byte g = (byte)(Mathf.Clamp01(channel.m_color.g) * 255f);
				byte b = (byte)(Mathf.Clamp01(channel.m_color.b) * 255f);;
				string hexColor = string.Format("#{0:X2}{1:X2}{2:X2}", r, g, b);
				string prepend = "<color=" + hexColor + ">[" + message.m_channelName + "]</color> ";
				DateTime dateStamp = System.DateTime.FromBinary(message.m_timeStamp);
				string log = "[" + dateStamp + "] ";
				string tag;
				if (message.m_logType == LogType.Log) {
					tag = "<color=white>[INFO]</color> ";
				}
				else if (message.m_logType == LogType.Warning) {
					tag = "<color=yellow>[WARN]</color> ";
				}
				else if (message.m_logType == LogType.Assert) {
					tag = "<color=red>[ASSERT]</color> ";
				}
				else if(message.m_logType == LogType.Exception) {
					tag = "<color=red>[EXCEPTION]</color> ";
				}
				else {
					tag = "<color=red>[ERROR]</color> ";
				}

				SLC.LogToConsole(tag + prepend + log + message.m_text, message.m_logType);
			}

			// Push message to the default messages
			if (channelName != kDefaultChannelName) {
				channel = GetChannel(kDefaultChannelName);
				channel.m_logMessages.Add(message);
			}
		}
	} // class SLCData


	/// <summary>
	/// Simple log channels (SLC) Main Interface.
	/// </summary>
	public static class SLC {
		private static SLCData s_data;
		private static SLCLogHandler s_logHandler;
		private static Action s_listeners;

		static SLC() {
			LoadData();
			s_logHandler = new SLCLogHandler();
		}

		public static void EnableFileLog(string logName) {
			s_logHandler.EnableFileLog(logName);
		}

		public static void DisableFileLog(string logName) {
			s_logHandler.DisableFileLog();
		}

		public static void CloseFileLog() {
			s_logHandler.CloseFileLog();
		}

		public static void LoadData() {
			if (s_data == null) {
				s_data = ScriptableObject.CreateInstance<SLCData>();
			}
		}

		// The channels live in memory only; there is nothing to write back outside the editor.
		public static void SaveData() {
		}

		public static void AddListener(Action callback) {
			s_listeners += callback;
		}

		public static void RemoveListener(Action callback) {
			s_listeners -= callback;
		}

		public static void SetChannelColor(string channelName, Color color) {
			s_data.SetChannelColor(channelName, color);
		}

		public static void Log(string msg, string channelName = SLCData.kDefaultChannelName, LogType logType = LogType.Log) {
			s_data.Log(msg, channelName, logType);
			if (s_listeners != null) {
				s_listeners();
			}
		}

		public static void LogToConsole(string msg, LogType logType) {
			s_logHandler.LogToConsole(msg, logType);
		}
	} // class SLC

} // namespace SimpleLogChannels
