using UnityEngine;
using UnityEngine.UI;
using VelvaLia;

namespace Echo
{
	/// <summary>
	/// The in-game HUD ("GameHud"). While shown it is the game's IHud; its pause button pauses the
	/// game and swaps the HUD for the pause menu.
	/// </summary>
	public class InGameHudInputHandler : UIDialogBase, IHud
	{
		[SerializeField] private Button PauseButton = null;

		public override void OnShow(object parameter)
		{
			base.OnShow(parameter);
			EchoServiceLocator.singleton.InGameHud = this;
		}

		public void EnablePauseButton(bool enable)
		{
			PauseButton.interactable = enable;
		}

		protected override void OnUIButtonPressed(string buttonType, object parameter)
		{
			switch (buttonType)
			{
			case "GameHud_PauseButton":
				Time.timeScale = 0f;
				UIManager.singleton.SwapDialogs("PauseDialog", "GameHud");
				break;
			}
		}
	}
}
