/*
 * Car definition asset, made from the Inventory/CarManifest2 create menu, that holds one car's
 * naming, garage order, loot-box settings and coin rewards. The serialized m_ fields are set in
 * the inspector, and the read-only properties return them unchanged, with no validation or
 * clamping.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "_Manifest", menuName = "Inventory/CarManifest2", order = 2)]
public class CarManifest : ScriptableObject
{
	[Tooltip("Code Name is how everything Code/Asset wise refers to this Car.")]
	public string m_codeName;

	[Tooltip("Display outward facing name of this car")]
	public string m_displayName;

	[Tooltip("Min number of coins that are awarded when this car is first looted")]
	public int m_minCoinAward;
	
	[Header("Garage")]
	[Tooltip("Sorting index for cars in the garage")]
	public float m_garageIndex;
	
	[Tooltip("NOT YET SUPPORTED: Is this Car Hidden in the Garage")]
	public bool m_isHidden = false;


	[Header("LootBox")]
		
	[Tooltip("True: this car will show up in LootBox commands, False: it will not")]
	public bool m_isLootable = true;
	
	[Tooltip("Amount of loot priority this car has when added by LootBox commands to a LootBox. All loot priorities are added up to determine actual percentage")]
	public float m_lootPriority = 5f;
	
	[Tooltip("Scaler modifier when the car is in loot box dialog. Set to 1 for default and compensate as needed")]
	public float m_lootScaler = 1f;

	[Header("Coin Values")]
	[Tooltip("Number of coins awarded if this car is looted from a lootbox and the player already has this car")]
	public int m_dupeCoinValue = 100;

	[Tooltip("Max number of coins that are awarded when this car is first looted")]
	public int m_maxCoinAward = 100;
	
	public string CodeName { get { return m_codeName; } }
	public string DisplayName { get { return m_displayName; } }
	public bool IsLootable { get { return m_isLootable; } }
	public float LootPriority { get { return m_lootPriority; } }
	/// <summary>
	/// Builds a new uniform vector on each read, so an m_lootScaler of 1.5 yields (1.5, 1.5, 1.5).
	/// </summary>
	public Vector3 LootScaler { get { return new Vector3(m_lootScaler, m_lootScaler, m_lootScaler); } }
	public bool IsHidden { get { return m_isHidden; } }
	public int DupeCoinValue { get { return m_dupeCoinValue; } }
	public int MinCoinAward { get { return m_minCoinAward; } }
	public int MaxCoinAward { get { return m_maxCoinAward; } }
	public float GarageIndex { get { return m_garageIndex; } }
}
