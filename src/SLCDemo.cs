using UnityEngine;
using SimpleLogChannels;

/// <summary>
/// Demo logging messages to channels
/// </summary>
public class SLCDemo : MonoBehaviour {
	private float m_timer;
	[SerializeField] private float m_msgInterval = 5f;
	private string[] m_channelNames = new string[] { "Green Channel", "Sounds", "Physics", "Bob", "MyMessages" };

	// Use this for initialization
	void Start () {
		// You can set custom channel colors
		SLC.SetChannelColor(m_channelNames[0], Color.green);
		SLC.Log("First message. This is a multi\nline message...", m_channelNames[0], LogType.Log);
		// Normal unity log messages should also work
		Debug.Log("This is a Debug.Log call...");

		// Starting at the full interval means the first random message arrives after one interval,
		// not on the first frame.
		m_timer = m_msgInterval;
	}

	void Update () {
		m_timer -= Time.deltaTime;
		if(m_timer <= 0f) {
			// Log a random message to a random channel
			string channelName = m_channelNames[Random.Range(0, m_channelNames.Length)];
			// Random.Range with int arguments excludes the upper bound, so this yields 0 to 4,
			// covering all five LogType values with equal odds.
			LogType logType = (LogType)Random.Range(0,5);
			if(logType == LogType.Log) {
				SLC.Log("An informational message...", channelName, LogType.Log);
			}
			else if(logType == LogType.Warning) {
				SLC.Log("A warning message...", channelName, LogType.Warning);
			}
			else if(logType == LogType.Exception) {
				SLC.Log("A exception message!!!", channelName, LogType.Exception);
			}
			else if(logType == LogType.Assert) {
				SLC.Log("An Asset message!!!", channelName, LogType.Assert);
			}
			else {
				SLC.Log("An Error message!!!", channelName, LogType.Error);
			}
			// Reset rather than added to, so time left over past zero is dropped; an interval of
			// zero or less posts a message every frame.
			m_timer = m_msgInterval;
		}
	}


}
