using System;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using VelvaLia;

namespace Echo
{
	/// <summary>
	/// Shown by the pause menu's resume with the action that resumes the game: counts down on its
	/// label while time is stopped, then swaps back to the in-game HUD and runs that action.
	/// </summary>
	public class ResumeCountdownDialog : UIDialogBase
	{
		[SerializeField] private Text CountdownLabel = null;
		[SerializeField] private int CountdownSeconds = 3;

		public override void OnShow(object parameter)
		{
			base.OnShow(parameter);

			StartCoroutine(Countdown(parameter as Action));
		}

		/// <summary>
		/// Realtime waits, because the game is paused with timeScale 0 while it counts.
		/// </summary>
		IEnumerator Countdown(Action onCountdownComplete)
		{
			for (int seconds = CountdownSeconds; seconds > 0; seconds--)
			{
				CountdownLabel.text = seconds.ToString();
				yield return new WaitForSecondsRealtime(1f);
			}

			// The pause menu swapped the in-game HUD out; the run goes on with it.
			UIManager.singleton.SwapDialogs("GameHud", "ResumeCountdownDialog");
			if (onCountdownComplete != null)
			{
				onCountdownComplete();
			}
		}
	}
}
