/*
 * Tutorial dialog for the special attack. On show it fills the player's special meter, listens for
 * swipe-up and swipe-down shoot input, and freezes game time after a short delay. A swipe or the
 * skip button completes the special tutorial, restores normal time and closes the dialog. Closing
 * also re-enables the HUD pause button.
 */
using System.Collections;
using System.Collections.Generic;
using Echo;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

using Random = UnityEngine.Random;

using VelvaLia;

namespace Echo
{
	public class FTUEGameFireSpecialDialog : UIDialogBase
	{
		[SerializeField] private float PauseDelay = 1.2f;

		public override void OnShow(object parameter)
		{
			base.OnShow(parameter);

            EchoServiceLocator.singleton.PlayerCar.GetComponent<PlayerWeaponManager>().CompletelyFillSpecial();
			EchoInputSignalManager.Instance.SubscribeToSignal("kShootSwipeUp", OnSpecialFire);
			EchoInputSignalManager.Instance.SubscribeToSignal("kShootSwipeDown", OnSpecialFire);

			StartCoroutine(OnShowCoroutine());
		}

		private IEnumerator OnShowCoroutine()
		{
			// Gameplay keeps running for PauseDelay seconds (1.2 by default) before time stops.
			yield return new WaitForSeconds(PauseDelay);
			Time.timeScale =0;
		}

		public override void OnClose()
		{
			base.OnClose();
			EchoInputSignalManager.Instance.UnsubscribeToSignal("kShootSwipeUp", OnSpecialFire);
			EchoInputSignalManager.Instance.UnsubscribeToSignal("kShootSwipeDown", OnSpecialFire);
			((InGameHudInputHandler)EchoServiceLocator.singleton.InGameHud).EnablePauseButton(true);
		}

		protected override void OnUIButtonPressed(string buttonType, object parameter)
		{
			base.OnUIButtonPressed(buttonType, parameter);
			
			switch (buttonType)
			{
				case "FTUE_GameFireSpecial_SkipButton":
				OnSpecialFire(); 
				break;
			}
		}
		
		private void OnSpecialFire()
		{
			EchoServiceLocator.singleton.FTUEManager.CompleteSpecialFTUE();
            // Time is restored here because the coroutine left timeScale at 0.
            Time.timeScale = 1.0f;
			OnClose();
		}
	}
}
