namespace Echo
{
	using UnityEngine;
	using System.Collections.Generic;

	/// <summary>
	/// Asset listing item code names, such as the cars a new player owns.
	/// </summary>
	[CreateAssetMenu(fileName = "_Inventory", menuName = "Inventory/Inventory Manifest", order = 2)]
	public class InventoryManifest : ScriptableObject
	{
		[SerializeField]
		private List<string> m_items = new List<string>();

		public IEnumerable<string> Items
		{
			get { return m_items; }
		}
	}
}
