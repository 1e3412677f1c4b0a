namespace Echo
{
	using UnityEngine;

	/// <summary>
	/// The special weapon: it unlocks at a player level instead of through the pickup drop table.
	/// </summary>
	[CreateAssetMenu(fileName = "_SpecialWeapon", menuName = "Inventory/Special Weapon Manifest", order = 2)]
	public class SpecialWeaponManifest : WeaponManifest
	{
		[SerializeField]
		private int m_unlockLevel = 1;

		public int UnlockLevel { get { return m_unlockLevel; } }
	}
}
