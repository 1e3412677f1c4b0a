using UnityEngine;

using VelvaLia;

namespace Echo
{
	/// <summary>
	/// The title screen: the two menu buttons, and Play, which selects the level's game mode and
	/// starts a run with the in-game HUD. When shown it hands over to the daily gift when one is
	/// due (also when one becomes due while it shows), else to the weapon tutorials.
	/// </summary>
	public class TitleUI : UIDialogBase
	{
		[SerializeField] private string GameModeId = null;

		public override void OnShow(object parameter)
		{
			base.OnShow(parameter);

			EchoSignalManager.Instance.SubscribeToSignal("DailyGiftReady", OnDailyGiftReady);
			if (EchoServiceLocator.singleton.GameInfo.NeedToShowDailyGiftDialog)
			{
				EchoServiceLocator.singleton.GameInfo.ShowDailyGiftDialog();
			}
			else if (!EchoServiceLocator.singleton.FTUEManager.TryShowNewWeaponFTUE())
			{
				EchoServiceLocator.singleton.FTUEManager.TryShowForceWeaponUpgradeFTUE();
			}
		}

		public override void OnClose()
		{
			base.OnClose();

			EchoSignalManager.Instance.UnsubscribeToSignal("DailyGiftReady", OnDailyGiftReady);
		}

		private void OnDailyGiftReady()
		{
			EchoServiceLocator.singleton.GameInfo.ShowDailyGiftDialog();
		}

		/// <summary>
		/// The level is prepared again after the mode is set, so the road is rebuilt for that mode.
		/// </summary>
		public void PlayButtonPressed()
		{
			UIManager.singleton.CloseDialog("TitleUI");
			UIManager.singleton.CloseDialog("PopupMenuLeft");
			UIManager.singleton.CloseDialog("PopupMenuRight");
			EchoSignalManager.Instance.EmitSignal<string>("SetGameMode", GameModeId);
			EchoSignalManager.Instance.EmitSignal("PrepForGameRestart");
			UIManager.singleton.ShowDialog("GameHud");
			EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", "Play Game");
		}
	}
}
