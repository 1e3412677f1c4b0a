using UnityEngine;
using UnityEngine.UI;

using VelvaLia;

namespace Echo
{
	/// <summary>
	/// Shows the daily gift's coins; claiming adds them to the player's coins and returns to the
	/// title.
	/// </summary>
	public class DailyGiftDialog : UIDialogBase
	{
		[SerializeField] private Text AmountLabel = null;

		public override void OnShow(object parameter)
		{
			base.OnShow(parameter);

			AmountLabel.text = EchoServiceLocator.singleton.GameInfo.GetDailyGiftAmount().ToString();
		}

		public void DailyGiftClaimButtonPressed()
		{
			GameInfo gameInfo = EchoServiceLocator.singleton.GameInfo;
			int totalCoins = gameInfo.GetRequiredInfoItemInt(GameInfo.kTotalCoins) + gameInfo.GetDailyGiftAmount();
			gameInfo.SetInfoItem(GameInfo.kTotalCoins, totalCoins.ToString());
			UIManager.singleton.SwapDialogs("TitleUI", "DailyGiftDialog");
		}
	}
}
