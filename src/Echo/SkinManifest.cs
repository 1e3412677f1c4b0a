namespace Echo
{
	using UnityEngine;

	/// <summary>
	/// A car skin: its code name, the coins it costs in the garage, its material and the colour
	/// it starts with.
	/// </summary>
	[CreateAssetMenu(fileName = "_Skin", menuName = "Inventory/Skin Manifest", order = 2)]
	public class SkinManifest : ScriptableObject
	{
		[SerializeField] private string m_codeName;
		[SerializeField] private int m_cost;
		[SerializeField] private Material m_garageSkin;
		[SerializeField] private Color m_defaultColor = Color.white;

		public string CodeName { get { return m_codeName; } }
		public int Cost { get { return m_cost; } }
		public Material GarageSkin { get { return m_garageSkin; } }
		public Color DefaultColor { get { return m_defaultColor; } }
	}
}
