namespace Echo
{
	/// <summary>
	/// One possible loot box reward: a reward code ("COIN_n", "COIN_lo,hi", a car code name or
	/// "CMD_ALL_AVAILABLE_CAR") and its weight against the box's other items.
	/// </summary>
	[System.Serializable]
	public struct LootItem
	{
		public string itemName;
		public int lootPriority;
	}
}
