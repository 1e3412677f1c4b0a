namespace Echo
{
	using UnityEngine;
	using System.Collections.Generic;

	/// <summary>
	/// Asset pairing score thresholds with the bonus coins a run earns once its score reaches them.
	/// </summary>
	[CreateAssetMenu(fileName = "_CoinScoreTable", menuName = "Inventory/Coin Score Table", order = 2)]
	public class CoinScoreTableManifest : ScriptableObject
	{
		[System.Serializable]
		public struct CoinScoreItem
		{
			public int score;
			public int coins;
		}

		[SerializeField]
		private List<CoinScoreItem> m_coinScoreTable = new List<CoinScoreItem>();

		/// <summary>
		/// The coins of the highest threshold the score reaches, or 0 below every threshold.
		/// </summary>
		public int GetCoinBonusFromScore(int score)
		{
			int bestScore = int.MinValue;
			int coins = 0;
			foreach (CoinScoreItem item in m_coinScoreTable)
			{
				if (score >= item.score && item.score >= bestScore)
				{
					bestScore = item.score;
					coins = item.coins;
				}
			}
			return coins;
		}
	}
}
