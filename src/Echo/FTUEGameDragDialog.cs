using UnityEngine;

using VelvaLia;

namespace Echo
{
	/// <summary>
	/// First tutorial step of the first run: waits for the player to steer, then hands on to the
	/// fire-powerup step; a skip button ends the game tutorial early.
	/// </summary>
	public class FTUEGameDragDialog : UIDialogBase
	{
		public override void OnShow(object parameter)
		{
			base.OnShow(parameter);

			EchoInputSignalManager.Instance.SubscribeToSignal<float>("MoveLeft", OnMove);
			EchoInputSignalManager.Instance.SubscribeToSignal<float>("MoveRight", OnMove);
		}

		public override void OnClose()
		{
			base.OnClose();

			EchoInputSignalManager.Instance.UnsubscribeToSignal<float>("MoveLeft", OnMove);
			EchoInputSignalManager.Instance.UnsubscribeToSignal<float>("MoveRight", OnMove);
		}

		protected override void OnUIButtonPressed(string buttonType, object parameter)
		{
			base.OnUIButtonPressed(buttonType, parameter);

			switch (buttonType)
			{
				case "FTUE_GameDrag_SkipButton":
				OnClose();
				EchoServiceLocator.singleton.FTUEManager.CompleteGameFTUE();
				break;
			}
		}

		private void OnMove(float amount)
		{
			OnClose();
			UIManager.singleton.ShowDialog("FTUEGameFirePowerupDialog");
		}
	}
}
