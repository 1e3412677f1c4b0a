using UnityEngine;
using UnityEngine.UI;

namespace Echo
{
	/// <summary>
	/// A skin thumbnail in the garage; pressing it asks the garage to buy or apply its skin.
	/// </summary>
	[RequireComponent(typeof(Button))]
	public class SkinThumbController : MonoBehaviour
	{
		[SerializeField] private SkinManifest m_skin;

		void Awake()
		{
			GetComponent<Button>().onClick.AddListener( OnThumbPressed );
		}

		/// <summary>
		/// A null skin leaves this thumb empty and hidden.
		/// </summary>
		public void InitSkin( SkinManifest _skin )
		{
			m_skin = _skin;
			gameObject.SetActive( _skin != null );
		}

		public void OnThumbPressed()
		{
			if( m_skin != null )
				EchoSignalManager.Instance.EmitSignal<SkinManifest>( "kChangeCarSkinInGarage", m_skin );
		}
	}
}
