namespace Echo
{
	using UnityEngine;
	using System.Collections.Generic;

	/// <summary>
	/// A kind of loot box, named as the player's inventory holds it, with the rewards it may give.
	/// </summary>
	[CreateAssetMenu(fileName = "_LootBox", menuName = "Inventory/Loot Box Manifest", order = 2)]
	public class LootBoxManifest : ScriptableObject
	{
		[SerializeField]
		private string m_lootBoxName;

		[SerializeField]
		private List<LootItem> m_lootItems = new List<LootItem>();

		public string LootBoxName { get { return m_lootBoxName; } }
		public IEnumerable<LootItem> LootItems { get { return m_lootItems; } }
	}
}
