namespace Echo
{
	/// <summary>
	/// The experience a mission pays, one entry per star count (index StarCount - 1).
	/// </summary>
	[System.Serializable]
	public class MissionDifficulty
	{
		public int XP;
	}
}
