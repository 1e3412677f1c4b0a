using UnityEngine;
using System.Collections.Generic;

namespace Echo
{
	/// <summary>
	/// The skins a garage car can wear, one of them named "Default".
	/// </summary>
	public class SkinController : MonoBehaviour
	{
		[SerializeField] private List<SkinManifest> m_skins = new List<SkinManifest>();

		public int SkinCount
		{
			get { return m_skins.Count; }
		}

		public SkinManifest GetSkin( int _index )
		{
			return m_skins[_index];
		}

		/// <summary>
		/// Null when the car has no skin with this code name.
		/// </summary>
		public SkinManifest GetSkin( string _codeName )
		{
			for( int i=0; i<m_skins.Count; ++i )
			{
				if( m_skins[i] != null && m_skins[i].CodeName == _codeName )
					return m_skins[i];
			}
			return null;
		}

		public Color GetDefaultColor()
		{
			SkinManifest skin = GetSkin( "Default" );
			return skin != null ? skin.DefaultColor : Color.white;
		}
	}
}
