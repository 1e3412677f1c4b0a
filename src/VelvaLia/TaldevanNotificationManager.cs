using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Usage notes:
// The settings for this component should be added after regular custom settings, as there are other notification managers out there that have the same settings, and will overwrite them

// How it works:
// Each application notification is given a random ID that is not already in use. Notifications that it has made are cancelled when the app regains focus or resumes.

namespace VelvaLia
{
/// <summary>
/// Tracks the IDs it schedules, so cancelling touches only its own notifications.
/// </summary>
public class TaldevanNotificationManager : MonoBehaviour
{
	protected string	m_soundName;

	// Local notification IDs we are responsible for.
	private List<int> m_notificationIds = new List<int>();

	/// <summary>
	/// Must name the Java class of the notification plugin included in the Android build.
	/// </summary>
	private static string fullClassName = "net.agasper.unitynotification.UnityNotificationManager";

	/// <summary>
	/// The activity opened when a notification is tapped.
	/// </summary>
	private static string mainActivityClassName = "com.unity3d.player.UnityPlayerNativeActivity";
	
	protected virtual IEnumerator Start()
	{
		this.Initialize();
		yield break;
	}
	
	// Generic initialization function (the SDK setup could be part of this).
	protected virtual void Initialize()
	{
		if (UnityEngine.Debug.isDebugBuild)
			UnityEngine.Debug.Log("TaldevanNotificationManager Initialize");
	}

	// Where Unity 4.x suspended the entire player process when paused, and Unity 5.x suspends GameObjects, but still runs co-routines, Android will kill the process when paused.

	// http://docs.unity3d.com/ScriptReference/MonoBehaviour.OnApplicationFocus.html
	// Cancel local notifications when focus is regained. Focus is lost alongside the pause that schedules them.
	private void OnApplicationFocus(bool isFocus)
	{
		if (UnityEngine.Debug.isDebugBuild)
			UnityEngine.Debug.Log("TaldevanNotificationManager OnApplicationFocus: isFocus = " + isFocus);
		if (isFocus)
			CancelLocalNotifications();
	}

	// http://docs.unity3d.com/ScriptReference/MonoBehaviour.OnApplicationPause.html
	// Schedule player-idle reminder notifications when shutting down.
	private void OnApplicationPause(bool isPause)
	{
		if (UnityEngine.Debug.isDebugBuild)
			UnityEngine.Debug.Log("TaldevanNotificationManager OnApplicationPause: isPause = " + isPause);
		// Pausing schedules reminders and resuming cancels them, so they only fire while the game
		// is away.
		if (isPause)
			ScheduleLocalNotifications();
		else
			CancelLocalNotifications();
	}
	
	// Schedule notifications to appear on Android when the game isn't being played.
	protected virtual void ScheduleLocalNotifications ()
	{
	}

	// --Character specified notification--. Schedule a local notification to appear after a specified time (seconds).
	// https://developer.android.com/reference/android/app/Notification.html
	// https://developer.android.com/reference/android/app/AlarmManager.html
	// https://msdn.microsoft.com/en-us/library/windows/apps/xaml/hh465410.aspx		UWP (Windows Store)	
	// https://msdn.microsoft.com/en-us/library/windows/apps/xaml/hh779727.aspx		UWP
	public void ScheduleLocalNotification(long secsDelay, string message)
	{
		UnityEngine.Debug.Log(string.Format("TaldevanNotificationManager ScheduleLocalNotification({0}, '{1}')", secsDelay, message));
		
		// Pick a random new ID that hasn't been used before.
		int id;
		do
		{
			// Range with ints excludes the maximum, so IDs run from 0 to int.MaxValue - 1. The
			// loop redraws on a collision.
			id = UnityEngine.Random.Range(0, int.MaxValue);
		} while (m_notificationIds.Contains(id));
		// Recorded before scheduling so CancelLocalNotifications can reach it.
		m_notificationIds.Add(id);
		
		// Schedule (multiple) local notification even if not using advertisements.
		ScheduleLocalNotification(id, secsDelay, Application.productName, message);
	}

	// https://forum.unity3d.com/threads/how-to-send-notifications-on-android-and-ios.130085/
	protected void ScheduleLocalNotification(int id, long secsDelay, string title, string message)
	{
		ScheduleLocalNotification(id, secsDelay, title, message, Color.white);
	}
		
	protected void ScheduleLocalNotification(int id, long secsDelay, string title, string message, Color32 bgColor, bool sound = false, bool vibrate = false, bool lights = true, string bigIcon = "", NotificationExecuteMode executeMode = NotificationExecuteMode.Inexact)
	{
		// The delay goes over in milliseconds, so 3600 seconds becomes 3600000. The colour is
		// packed as 0xRRGGBB, so white becomes 16777215.
		using AndroidJavaClass jc = new AndroidJavaClass( fullClassName );
		if (jc != null)
		{
			// SetNotification(int notifyId, long msec, string title, string subTitle, string message, int sound, int vibrate, int lights, string bigIcon, string smallIcon, int bgcolor, int executeMode, string notifyActivity)
			jc.CallStatic("SetNotification", id, /* milliseconds */ secsDelay * 1000, title, message, message,
				sound ? 1 : 0, vibrate ? 1 : 0, lights ? 1 : 0, bigIcon, "notify_icon_small", (bgColor.r * 65536) + (bgColor.g * 256) + bgColor.b,
				(int)executeMode,				//	if (Build.VERSION.SDK_INT >= android.os.Build.VERSION_CODES.KITKAT)
				mainActivityClassName);			//	class name of activity to be called
		}
	}

	// Cancel all local notifications made by this manager.
	public void CancelLocalNotifications()
	{
		if (UnityEngine.Debug.isDebugBuild)
			UnityEngine.Debug.Log("TaldevanNotificationManager CancelLocalNotifications");

		using AndroidJavaClass jc = new AndroidJavaClass(fullClassName);
		if (jc != null)
		{
			// Cancel all notifications we are aware of.
			// Don't just cancel all pending notifications because this module shares the mechanism with other modules.
			foreach (int id in m_notificationIds)
				jc.CallStatic("CancelNotification", id);
		}
		// Remove any scheduled notification IDs so they can be rescheduled.
		m_notificationIds.Clear();
	}
	
	/// <summary>
	/// Passed as int, so the numbers must match what the native SetNotification expects.
	/// </summary>
	protected enum NotificationExecuteMode
	{
		Inexact				= 0,	// API KITKAT or LOWER
		Exact				= 1,	// if(Build.VERSION.SDK_INT >= KITKAT)
		ExactAndAllowWhileIdle = 2	// if (Build.VERSION.SDK_INT >= Build.VERSION_CODES.M)
	}
}
} // VelvaLia namespace end
