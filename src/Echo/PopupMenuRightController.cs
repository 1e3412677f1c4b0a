/*
 * Right popup menu that shows notification badges for the garage, weapons and loot crate entries
 * and opens one of those three screens. Pressing an entry closes this menu and the other
 * title-area dialogs before it opens the chosen screen.
 */
using VelvaLia;
using UnityEngine;
using UnityEngine.UI;

namespace Echo
{
	public class PopupMenuRightController : UIDialogBase
	{
		[SerializeField] private Image[] NotificationBadges = null;
		[SerializeField] private Image MenuNotificationBadge = null;

		protected string[] dialogNames = new string[]{ "GarageUI", "WeaponsDialog", "LootCrateDialog"};

		private string[] dialogsToClose = new string[] {"MissionsDialog", "ProfileDialog", "LeaderboardDialog", "CreditsDialog", "SettingsDialog", "PopupMenuLeft",  "TitleUI"};

		public Button[] Buttons;

		public override void OnShow(object parameter)
		{
			base.OnShow(parameter);

			string retValue = string.Empty;
			bool hasNewCarNotification = EchoServiceLocator.singleton.GameInfo.GetInfoItem("HasNewCarNotification", out retValue);
			// The car badge needs the info item to exist and to hold bool.TrueString ("True").
			hasNewCarNotification &= retValue == bool.TrueString;

			bool hasWeaponUpgradeNotification = EchoServiceLocator.singleton.FTUEManager.GetWeaponsWithUpgradeFTUENotifications().Count > 0;

			bool hasNewLootBoxNotification = EchoServiceLocator.singleton.GameInfo.GetNumberOfLootBoxesInInventory() > 0;

			// Badge slots 0, 1 and 2 map to car, weapon upgrade and loot box; the menu badge shows
			// when any of the three is on.
			NotificationBadges[0].gameObject.SetActive(hasNewCarNotification);
			NotificationBadges[1].gameObject.SetActive(hasWeaponUpgradeNotification);
			NotificationBadges[2].gameObject.SetActive(hasNewLootBoxNotification);
			MenuNotificationBadge.gameObject.SetActive(hasNewCarNotification || hasWeaponUpgradeNotification || hasNewLootBoxNotification);
		}

		protected override void OnUIButtonPressed(string buttonType, object parameter)
		{
			base.OnUIButtonPressed(buttonType, parameter);
			switch (buttonType)
			{
				case "PopupMenuRight_GarageButton":
					PopupMenuButtonPressed((int)parameter);
					// The garage state trigger is sent after the garage screen is shown.
					EchoSignalManager.Instance.EmitSignal("SetStateTrigger", "Enter Garage");
				break;
				case "PopupMenuRight_WeaponsButton":
				case "PopupMenuRight_LootCreateButton":
					PopupMenuButtonPressed((int)parameter);
				break;
			}
		}

		private void PopupMenuButtonPressed(int index)
		{
			UIManager.singleton.CloseDialog("PopupMenuRight");

			// A negative index only closes this menu; 0, 1 and 2 open GarageUI, WeaponsDialog and
			// LootCrateDialog.
			if (index >= 0)
			{
				for (int i = 0; i < dialogsToClose.Length; i++)
				{
					UIManager.singleton.CloseDialog(dialogsToClose[i]);
				}

				UIManager.singleton.ShowDialog(dialogNames[index]);
			}
		}
	}
}
