using UnityEngine;
using UnityEngine.UI;

using VelvaLia;

namespace Echo
{
	/// <summary>
	/// Opens one loot box the player holds and shows what came out of it; with no box held it
	/// shows the empty result. Its button goes back to the title, ending the results first when it
	/// was opened from them.
	/// </summary>
	public class LootCrateDialog : UIDialogBase
	{
		[SerializeField] private Text RewardLabel = null;
		[SerializeField] private Text CoinsLabel = null;
		[SerializeField] private GameObject DuplicateBadge = null;

		public override void OnShow(object parameter)
		{
			base.OnShow(parameter);

			LootBoxOpenResult result = EchoServiceLocator.singleton.GameInfo.OpenLootBox();
			RewardLabel.text = result.reward;
			CoinsLabel.text = result.coinDelta.ToString();
			DuplicateBadge.SetActive(result.isDupe);
		}

		public void LootCrateDoneButtonPressed()
		{
			UIManager.singleton.CloseDialog("LootCrateDialog");
			if (EchoStateMachine.s_currentState == "ResultsState")
			{
				EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", "End Game Complete"); // return to main menu
				Time.timeScale = 1.0f;
			}
			else
			{
				UIManager.singleton.ShowDialog("PopupMenuLeft");
				UIManager.singleton.ShowDialog("PopupMenuRight");
				UIManager.singleton.ShowDialog("TitleUI");
			}
		}
	}
}
