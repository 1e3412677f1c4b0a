/*
 * Profile dialog that fills its labels with the player's level, longest distance, high score and
 * user name from the stats and social services, then hides one button.
 */
using VelvaLia;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Echo
{
	public class ProfileDialogController : UIDialogBase
	{
		[SerializeField] private Text AliasLabel = null;
		[SerializeField] private Text LevelLabel = null;
		[SerializeField] private Text LongestDistanceLabel = null;
		[SerializeField] private Text HighScoreLabel = null;

		
		public override void OnShow(object parameter)
		{
			base.OnShow(parameter);
			StatsManager statsManager = EchoServiceLocator.singleton.StatsManager;
			this.LevelLabel.text = statsManager.GetIntItem("kExpLevel").ToString();
			// N2 shows two decimals and N0 shows none, both with group separators.
			this.LongestDistanceLabel.text = statsManager.GetFloatItem("kHighDist").ToString("N2");
			this.HighScoreLabel.text = statsManager.GetIntItem("kHighScore").ToString("N0");
			this.AliasLabel.text = EchoServiceLocator.singleton.SocialManager.GetLocalUserName();

			//Remove credits
			Button[] bts = this.GetComponentsInChildren<Button> ();

			if(bts.Length != 0)
			{
				foreach(Button bt in bts)
				{
					// Only the first button named exactly "Button" is hidden; the return ends
					// OnShow there.
					if(bt.name.Equals("Button"))
					{
						bt.gameObject.SetActive (false);
						return;
					}
				}
			}
		}

		public void OnCreditsButtonPressed()
		{
		}
	}
}
