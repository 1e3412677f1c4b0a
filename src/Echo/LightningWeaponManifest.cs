namespace Echo
{
	using UnityEngine;
	using System.Collections.Generic;

	/// <summary>
	/// The chain-lightning weapon: besides the usual upgrade levels, each level sets how far and
	/// how many times the bolt jumps, how long it stuns and how long one charge lasts.
	/// </summary>
	[CreateAssetMenu(fileName = "_LightningWeapon", menuName = "Inventory/Lightning Weapon Manifest", order = 2)]
	public class LightningWeaponManifest : WeaponManifest
	{
		[System.Serializable]
		public class LightningLevel
		{
			public int ChainNumber = 1;
			public float MaxRange = 50.0f;
			public float JumpRadius = 20.0f;
			public float StunTime = 1.0f;
			public float DamageModifier = 1.0f;
			public float Duration = 5.0f;
		}

		public List<LightningLevel> Levels = new List<LightningLevel>();
	}
}
