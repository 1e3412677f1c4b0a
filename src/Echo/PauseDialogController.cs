/*
 * Pause dialog that lists the active missions with their progress and handles resume, quit and
 * restart. An empty mission slot shows a countdown to the next refresh, updated in real time, and
 * changes into the mission's label once a mission fills that slot. Each exit path sets
 * Time.timeScale back to 1.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using VelvaLia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Echo
{
	public class PauseDialogController : UIDialogBase
	{
		[SerializeField] private Text[] MissionsLabels = null;
		[SerializeField] private Text[] MissionsProgression = null;
		[SerializeField] private Color MissionIncompleteProgressColor;
		[SerializeField] private Color MissionCompleteProgressColor;

		public override void OnShow(object parameter)
		{
			base.OnShow (parameter);

			List<MissionManifest> activeMissions = EchoServiceLocator.singleton.MissionManager.GetActiveManifests();
			// Stops at the shorter of the mission list and the label array; MissionsProgression
			// must be at least as long as MissionsLabels.
			for(int i = 0; i < activeMissions.Count && i < MissionsLabels.Length; i++)
			{
				if (activeMissions[i] == null)
				{
					StartCoroutine(MissionRefreshTimerUpdate(MissionsLabels[i], i));
					MissionsProgression[i].text = string.Empty;
				}
				else
				{
					SetupMissionLabel(activeMissions[i], i);
				}
			}

			using AndroidJavaClass jc = new AndroidJavaClass ("com.zalnerio.pro.MainActivity");
			jc.CallStatic ("ShowMsg", "pause");
		}

		private void SetupMissionLabel(MissionManifest manifest, int index)
		{
			MissionsLabels[index].text = EchoServiceLocator.singleton.LocMgr.GetLocalizedString(manifest.MissionName);
			MissionsProgression[index].text = manifest.GetProgressString();
			// A completed mission gets the complete color; every other state gets the incomplete
			// one.
			if (manifest.CurrentState == MissionManifest.MissionState.Complete)
			{
				MissionsProgression[index].color = MissionCompleteProgressColor;
			}
			else
			{
				MissionsProgression[index].color = MissionIncompleteProgressColor;
			}
		}

		/// <summary>
		/// While a refresh time string exists, shows it and repeats every 0.1 s of real time, which
		/// keeps ticking whatever Time.timeScale is. Once the string is empty, fills the label from
		/// the slot's mission, or logs a warning in debug builds if the slot is still empty.
		/// </summary>
		IEnumerator MissionRefreshTimerUpdate(Text label, int missionIndex)
		{
			string timeString = EchoServiceLocator.singleton.MissionManager.GetRefreshTimeString(missionIndex);
			if (!string.IsNullOrEmpty(timeString))
			{
				label.text = EchoServiceLocator.singleton.LocMgr.GetLocalizedString("loc_NEW_MISSION_XX", timeString);
				yield return new WaitForSecondsRealtime(0.1f);
				StartCoroutine(MissionRefreshTimerUpdate(label, missionIndex));
			}
			else
			{
				// Try to setup the mission again
				List<MissionManifest> activeMissions = EchoServiceLocator.singleton.MissionManager.GetActiveManifests();
				if (activeMissions[missionIndex] != null)
				{
					SetupMissionLabel(activeMissions[missionIndex], missionIndex);
				} 
				else if (Debug.isDebugBuild)
				{
					Debug.LogWarning("Refreshing mission after filled, but didn't have mission.");
				}
			}
		}

		public void PauseMenuResumeButtonPressed()
		{
			// The resume trigger and the timeScale reset are inside the callback passed to
			// SwapDialogs, so they run only when that callback runs.
			System.Action func = ()=>
			{
				EchoSignalManager.Instance.EmitSignal("SetStateTrigger", "Resume");
				Time.timeScale = 1f;
			};

			UIManager.singleton.SwapDialogs ("ResumeCountdownDialog","PauseDialog", func); 
		}		


		public void PauseMenuQuitButtonPressed()
		{
			UIManager.singleton.CloseDialog("PauseDialog");
			EchoSignalManager.Instance.EmitSignal("SetStateTrigger", "Quit");
			Time.timeScale = 1f;
		}


		public void PauseMenuRestartButtonPressed()
		{
			// This game mode has no restart, so Restart behaves like Quit.
			if (EchoServiceLocator.singleton.GameInfo.GameMode == "BossBattle_BossCream")
			{
				PauseMenuQuitButtonPressed();
				return;
			}
			
			Time.timeScale = 1f;
			UIManager.singleton.CloseDialog("PauseDialog");
			UIManager.singleton.ShowDialog ("GameHud");
			// The restart signals are sent in this order, after the HUD is shown.
			EchoSignalManager.Instance.EmitSignal("SetStateTrigger", "Player Restart");
			EchoSignalManager.Instance.EmitSignal("PrepForGameRestart");
			EchoSignalManager.Instance.EmitSignal("StartGame");
		}
	}
}
