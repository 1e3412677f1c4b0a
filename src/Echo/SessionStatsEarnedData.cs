/*
 * Holds one session's experience, coin, distance and score figures as plain public fields, with no
 * logic of its own.
 */
using UnityEngine;

namespace Echo
{
	public class SessionStatsEarnedData {
		public int baseExpLevel;
		public	int baseExpPtsLevel;
		public int expPtsFromDestructionEarned;
		public int expPtsFromMissionsEarned;
		public int baseCoins;
		public int coinsEarned;
		public int expPtsNeededForThis;
		public int expPtsNeededForNext;
		public int distanceTraveled;
		public int destructionScore;
		public int bonusScore;
		public int prevHighScore;
	}
}
