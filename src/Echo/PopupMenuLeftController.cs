/*
 * Left popup menu that toggles one of four dialogs by button index. activeButton holds the open
 * index, or -1 when none is open. Pressing the same index again closes that dialog and brings back
 * the title screen. While a dialog is open, the other buttons fade to InactiveMenuButtonAlpha.
 */
using System.Collections.Generic;
using VelvaLia;
using UnityEngine;
using UnityEngine.UI;

namespace Echo
{
	public class PopupMenuLeftController : UIDialogBase
	{
		[SerializeField]
		private Image AchievementIcon = null;

		[SerializeField]
		private Image AchievementIosIcon = null;

		[SerializeField]
		private List<CanvasGroup> MenuButtons = new List<CanvasGroup>();
		[SerializeField]
		private float InactiveMenuButtonAlpha = 0.5f;


		protected string[] dialogNames = new string[]{ "ProfileDialog", "LeaderboardDialog", "AchievementDialog", "SettingsDialog"};
		protected int activeButton = -1;

		public override void OnShow(object parameter = null)
		{
			base.OnShow(parameter);

			AchievementIcon.gameObject.SetActive(true);
			AchievementIosIcon.gameObject.SetActive(false);

			// Hides the achievement and leaderboard buttons by object name and raises the settings
			// button; subtracting (0,-1450,0) adds 1450 to its local y.
			Button[] bts = this.GetComponentsInChildren<Button> ();

			if(bts.Length != 0)
			{
				foreach(Button bt in bts)
				{
					if(bt.name.Equals("AchievementButton"))
					{
						bt.gameObject.SetActive (false);
					}

					if(bt.name.Equals("LeaderboardButton"))
					{
						bt.gameObject.SetActive(false);
					}

					if(bt.name.Equals("SettingsButton"))
					{
						bt.transform.localPosition = bt.transform.localPosition - new Vector3 (0,-1450,0);
					}
				}
			}

		}

		protected override void OnUIButtonPressed(string buttonType, object parameter)
		{
			base.OnUIButtonPressed(buttonType, parameter);
			switch (buttonType)
			{
				case "Title_LeftMenuButton":
					PopupMenuButtonPressed((int)parameter);
					UIManager.singleton.CloseDialog("MissionsDialog");
				break;

				case "PopupMenuLeft_ProfileButton":
					PopupMenuButtonPressed((int)parameter);
					UIManager.singleton.CloseDialog("MissionsDialog");
				break;

				case "PopupMenuLeft_SettingsButton":
					PopupMenuButtonPressed((int)parameter);
					UIManager.singleton.CloseDialog("MissionsDialog");
					break;

				case "PopupMenuLeft_ItemBackingClose":
					// Passing the open index toggles it off. With nothing open, -1 stays -1 and
					// the call only shows the title screen.
					PopupMenuButtonPressed(activeButton);
					break;
			}
		}

		/// <summary>
		/// Toggles activeButton. Starting from -1, pressing 0 sets it to 0: TitleUI closes, dialogs
		/// 1 to 3 close, button 0 keeps alpha 1 while the rest drop to InactiveMenuButtonAlpha, and
		/// ProfileDialog opens. Pressing 0 again sets -1, reopens TitleUI and sets every alpha back
		/// to 1.
		/// </summary>
		public void PopupMenuButtonPressed(int index)
		{
			activeButton = (activeButton != index) ? index : -1;

			if (UIManager.singleton.CurrDialog == "CreditsDialog")
			{
				UIManager.singleton.CloseDialog("CreditsDialog");
			}

			if (activeButton < 0 || index < 0)
			{
				UIManager.singleton.ShowDialog("TitleUI");
			}
			else
			{
				UIManager.singleton.CloseDialog("TitleUI");
			}

            for (int i = 0; i < dialogNames.Length; i++)
            {
				// Close the dialogs we didn't pick.
				if (i != activeButton)
				{
					UIManager.singleton.CloseDialog(dialogNames[i]);
				}
				
				// Fade in if a button was pressed.
				if (index != -1)
				{
					if (activeButton < 0 || i == activeButton)
					{
						MenuButtons[i].alpha = 1f;
					}
					else
					{
						MenuButtons[i].alpha = InactiveMenuButtonAlpha;
					}
				}
			}

			// Open the selected dialog.
			if (activeButton >= 0 && activeButton < dialogNames.Length)
			{
				UIManager.singleton.ShowDialog(dialogNames[activeButton]);
			}
		}
	}
}
