using VelvaLia;

namespace Echo
{
	/// <summary>
	/// The store: a button for each product the economy manager sells (each coin pack, the coin
	/// doubler, loot boxes, an energy refill) and a back button to the screen it was opened from.
	/// </summary>
	public class CoinPurchaseDialog : UIDialogBase
	{
		private string returnDialogName;

		public override void OnShow(object parameter)
		{
			base.OnShow(parameter);

			// The screen that swapped itself out for the store.
			returnDialogName = UIManager.singleton.PrevDialog;
		}

		protected override void OnUIButtonPressed(string buttonType, object parameter)
		{
			base.OnUIButtonPressed(buttonType, parameter);

			EchoEconomyManager economyManager = EchoServiceLocator.singleton.EconomyManager;
			switch (buttonType)
			{
				case "CoinPurchase_CoinsButton":
					// The button's parameter indexes the coin packs on sale.
					economyManager.PurchaseCoins(economyManager.GetPurchasableCoinAmounts()[(int)parameter]);
					break;
				case "CoinPurchase_CoinDoublerButton":
					economyManager.PurchaseCoinDoubler();
					break;
				case "CoinPurchase_LootBoxButton":
					economyManager.PurchaseLootBox();
					break;
				case "CoinPurchase_EnergyRefillButton":
					economyManager.PurchaseEnergyRefill();
					break;
				case "CoinPurchase_BackButton":
					UIManager.singleton.SwapDialogs(returnDialogName, "CoinPurchaseDialog");
					break;
			}
		}
	}
}
