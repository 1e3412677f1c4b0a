using UnityEngine;
using System.Collections.Generic;

namespace Echo
{
	/// <summary>
	/// The 3D icon of a weapon in the menus: its renderers can be greyed, and it carries an idle
	/// effect and a "selected" effect.
	/// </summary>
	public class WeaponUIItem : MonoBehaviour
	{
		[SerializeField] private List<Renderer> m_renderers = new List<Renderer>();
		[SerializeField] private GameObject m_defaultEffects;
		[SerializeField] private GameObject m_selectedEffects;

		public void EnableDefaultEffects( bool _enable )
		{
			if( m_defaultEffects != null )
				m_defaultEffects.SetActive( _enable );
		}

		public void EnableSelectedEffects( bool _enable )
		{
			if( m_selectedEffects != null )
				m_selectedEffects.SetActive( _enable );
		}

		/// <summary>
		/// 0 shows the weapon in colour, 1 fully grey.
		/// </summary>
		public void SetGrayness( float _grayness )
		{
			foreach( Renderer renderer in m_renderers )
				renderer.material.SetFloat( "_Grey", _grayness );
		}
	}
}
