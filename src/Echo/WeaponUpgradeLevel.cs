namespace Echo
{
	using UnityEngine;

	/// <summary>
	/// One upgrade tier of a weapon: its multipliers, its projectile and its coin cost.
	/// </summary>
	[System.Serializable]
	public class WeaponUpgradeLevel
	{
		public float DamageModifier = 1.0f;
		public float SpeedModifier = 1.0f;
		public float DirectHitDamageModifier = 1.0f;
		public float HomingModifier = 1.0f;
		public bool DoubleShot;
		public float[] ConsecutiveHitModifiers = new float[0];
		public int UpgradeCost;
		public string UpgradeDescription;
		public GameObject VisualPrefab;
	}
}
