namespace Echo
{
	using UnityEngine;
	using System.Collections.Generic;

	/// <summary>
	/// A weapon's id, name, icons and upgrade levels; level 0 is the weapon as first unlocked.
	/// </summary>
	[CreateAssetMenu(fileName = "_Weapon", menuName = "Inventory/Weapon Manifest", order = 2)]
	public class WeaponManifest : ScriptableObject
	{
		[SerializeField, WeaponIdAttribute]
		private string m_id;

		[SerializeField]
		private string m_name;

		[SerializeField]
		private Sprite m_icon;

		[SerializeField]
		private GameObject m_icon3D;

		[SerializeField]
		private List<WeaponUpgradeLevel> m_upgradeLevels = new List<WeaponUpgradeLevel>();

		public string Id { get { return m_id; } }
		/// <summary>
		/// Localization key of the weapon's name.
		/// </summary>
		public string Name { get { return m_name; } }
		public Sprite Icon { get { return m_icon; } }
		public GameObject Icon3D { get { return m_icon3D; } }

		public WeaponUpgradeLevel GetUpgradeLevel(int level)
		{
			return m_upgradeLevels[level];
		}

		public int GetNumberUpgradeLevels()
		{
			return m_upgradeLevels.Count;
		}
	}
}
