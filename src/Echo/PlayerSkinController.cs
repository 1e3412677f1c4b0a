namespace Echo
{
	using UnityEngine;
	using System.Collections.Generic;

	/// <summary>
	/// Puts a skin's material and a colour on the player car's renderers.
	/// </summary>
	public class PlayerSkinController : MonoBehaviour
	{
		[SerializeField] private List<SkinManifest> m_skins = new List<SkinManifest>();
		[SerializeField] private Renderer[] m_renderers = new Renderer[0];

		/// <summary>
		/// Null when the car has no skin with this code name.
		/// </summary>
		public SkinManifest GetSkinManifest(string codeName)
		{
			return m_skins.Find(skin => skin != null && skin.CodeName == codeName);
		}

		/// <summary>
		/// An unknown code name leaves the car as it is.
		/// </summary>
		public void SetSkin(string codeName)
		{
			SkinManifest skin = GetSkinManifest(codeName);
			if (skin == null)
				return;

			foreach (Renderer r in m_renderers)
			{
				r.material = skin.GarageSkin;
			}
		}

		public void SetSkinColor(Color color)
		{
			foreach (Renderer r in m_renderers)
			{
				r.material.color = color;
			}
		}
	}
}
