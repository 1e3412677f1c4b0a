using UnityEngine;
using UnityEngine.UI;
using VelvaLia;

namespace Echo
{
	/// <summary>
	/// The in-game HUD ("GameHud"). While shown it is the game's IHud: points scored for a destroyed
	/// object fly up from where it was, and its pause button pauses the game and swaps the HUD for
	/// the pause menu.
	/// </summary>
	public class InGameHudInputHandler : UIDialogBase, IHud
	{
		[SerializeField] private Button PauseButton = null;
		[SerializeField] private HudFlyUpText FlyUpTextPrefab = null;

		public override void OnShow(object parameter)
		{
			base.OnShow(parameter);
			EchoServiceLocator.singleton.InGameHud = this;
			EchoSignalManager.Instance.SubscribeToSignal<int, GameObject>("kDestructionScoreChanged", OnDestructionScoreChanged);
		}

		public override void OnClose()
		{
			base.OnClose();
			EchoSignalManager.Instance.UnsubscribeToSignal<int, GameObject>("kDestructionScoreChanged", OnDestructionScoreChanged);
		}

		public void EnablePauseButton(bool enable)
		{
			PauseButton.interactable = enable;
		}

		private void OnDestructionScoreChanged(int points, GameObject destroyedObj)
		{
			HudFlyUpText flyUpText = Instantiate(FlyUpTextPrefab);
			flyUpText.transform.SetParent(transform, false);
			flyUpText.transform.localPosition = UIManager.singleton.GetUIPosFromNormalizedPos(UIManager.GetObjectNormalizedPosition(destroyedObj.transform.position));
			flyUpText.FlyUpText(points);
		}

		protected override void OnUIButtonPressed(string buttonType, object parameter)
		{
			switch (buttonType)
			{
			case "GameHud_PauseButton":
				EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", "Pause Game");
				Time.timeScale = 0f;
				UIManager.singleton.SwapDialogs("PauseDialog", "GameHud");
				break;
			}
		}
	}
}
