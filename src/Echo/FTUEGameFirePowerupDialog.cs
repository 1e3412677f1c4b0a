/*
 * Tutorial dialog that ends the game tutorial when its skip button is pressed or when the ammo
 * signal reports a negative amount. It listens for that signal only while shown.
 */
using Echo;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

using Random = UnityEngine.Random;

using VelvaLia;

namespace Echo
{
	public class FTUEGameFirePowerupDialog : UIDialogBase
	{
		public override void OnShow(object parameter)
		{
			base.OnShow(parameter);

			// Paired with the unsubscribe in OnClose, so ammo signals stop reaching the handler
			// once the dialog closes.
			EchoSignalManager.Instance.SubscribeToSignal<int>("kAddWeapAmmo", OnAddAmmo);
		}

		public override void OnClose()
		{
			base.OnClose();
			
			EchoSignalManager.Instance.UnsubscribeToSignal<int>("kAddWeapAmmo", OnAddAmmo);
		}

		protected override void OnUIButtonPressed(string buttonType, object parameter)
		{
			base.OnUIButtonPressed(buttonType, parameter);
			
			switch (buttonType)
			{
				case "FTUE_GameFirePowerup_SkipButton":
				OnClose();
				EchoServiceLocator.singleton.FTUEManager.CompleteGameFTUE();
				break;
			}
		}
		
		private void OnAddAmmo(int ammount)
		{
			if(ammount < 0)
			{
				OnClose();
				EchoServiceLocator.singleton.FTUEManager.CompleteGameFTUE();
			}
		}
	}
}
