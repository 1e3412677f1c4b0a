/*
 * Drives one car in the garage lineup. Init scales and turns the lineup car and clones its object
 * into a larger hidden copy under the selected-car parent. SelectMe and DeselectMe show and hide
 * that copy, growing it with a DOTween scale and spinning it. Skin, colour and grey changes go to
 * this car's renderers and are then passed to the copy. Init is never called on the copy, so its
 * private copy reference stays null and the passing stops after one step.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

namespace Echo 
{
	public class GarageCarController2 : MonoBehaviour 
	{
		// Public
		public int					m_skinIndex;
		/// <summary>
		/// Objects whose Renderer gets recoloured; Awake skips any without a Renderer.
		/// </summary>
		public List<GameObject>		m_colorizableStuff	= new List<GameObject>();
		/// <summary>
		/// Receives the skin materials and colour. When OnlyReskinBody is set, only index 0 is
		/// used, so it must hold at least one renderer.
		/// </summary>
		public List<Renderer>		m_renderers			= new List<Renderer>();
		public Vector3				m_selectedScale;
		
		public bool					CarIsGrey;
		public bool					OnlyReskinBody;
		
		// Private
		bool						m_spin;
		Vector3						m_startLocalPosition;
		GameObject					m_selectedVersion;
		
		public float				m_lineupScaleTweak	= 1f;
		public Vector3				m_lineupOffset		= Vector3.zero;
		
		public float				m_selectedScaleTweak= 1f;
		public Vector3				m_selectOffset		= Vector3.zero;
		
		public Color				SkinColor;
		public SkinManifest			Skin;

		public bool Spin
		{
			set{ m_spin = value;}
		}
		
		void Awake()
		{
			// Adds to any renderers already listed in the inspector.
			m_startLocalPosition = transform.localPosition;
			
			for( int i=0; i<m_colorizableStuff.Count; ++i )
			{
				Renderer render = m_colorizableStuff[i].GetComponent<Renderer>();
				if( render != null )
				{
					m_renderers.Add(render);
				}
			}
			m_skinIndex = 0;
		}
		
		void Update()
		{
			if( m_spin )
			{
				// Turns at 30 degrees per second about Y, in the negative direction.
				transform.Rotate( new Vector3(0f,-30f,0f) * Time.deltaTime );
			}
		}
		
		public void Init( Transform _selectedParent, float _lineupScale, float _selectScale )
		{
			SkinColor = Color.white;
			
			transform.eulerAngles	= new Vector3(0f, -135f, 0f);
			transform.localPosition += m_lineupOffset;
			// A lineup scale of 8 with a tweak of 1.5 gives a uniform scale of 12.
			transform.localScale	= new Vector3(_lineupScale*m_lineupScaleTweak, _lineupScale*m_lineupScaleTweak, _lineupScale*m_lineupScaleTweak);
			
			// Cloned after the lineup pose is set, then reparented and given its own offset, scale
			// and identity rotation; the clone's Awake runs when it is created.
			m_selectedVersion = Instantiate(this.gameObject);
			m_selectedVersion.transform.SetParent( _selectedParent );
			m_selectedVersion.transform.localPosition	= m_selectOffset;
			m_selectedScale	= new Vector3(_selectScale*m_selectedScaleTweak, _selectScale*m_selectedScaleTweak, _selectScale*m_selectedScaleTweak);
			m_selectedVersion.transform.localScale		= m_selectedScale;
			m_selectedVersion.transform.localRotation	= Quaternion.identity;
			m_selectedVersion.SetActive(false);
		}
		
		public void SelectMe()
		{
			// Stops any scale tween still running from an earlier select, found by this instance's
			// ID.
			DOTween.Kill( GetInstanceID(), false );
			
			m_selectedVersion.SetActive(true);
			m_selectedVersion.transform.localScale = Vector3.zero;
			// Grows from zero to full size in 0.25 s.
			m_selectedVersion.transform.DOScale( m_selectedScale, 0.25f ).SetId( GetInstanceID() );
			GarageCarController2 carCon = m_selectedVersion.GetComponent<GarageCarController2>();
			carCon.Spin = true;
		}
		
		public void DeselectMe()
		{
			m_selectedVersion.SetActive(false);
			GarageCarController2 carCon = m_selectedVersion.GetComponent<GarageCarController2>();
			carCon.Spin = false;
		}
		
		public void MakeCarGray()
		{
			CarIsGrey = true;
			ApplyColorChange();
			
			if( m_selectedVersion != null )
			{
				GarageCarController2 carCon = m_selectedVersion.GetComponent<GarageCarController2>();
				carCon.CarIsGrey = true;
				carCon.ApplyColorChange();
			}
		}
		
		public void MakeCarColorful()
		{
			CarIsGrey = false;
			ApplyColorChange();
			
			if( m_selectedVersion != null )
			{
				GarageCarController2 carCon = m_selectedVersion.GetComponent<GarageCarController2>();
				carCon.CarIsGrey = false;
				carCon.ApplyColorChange();
			}
		}

		public void ChangeSkin( SkinManifest _skin )
		{
			// Skin is stored even when it is null, but a null skin changes no material.
			Skin = _skin;
			if( _skin != null )
			{
				if( OnlyReskinBody )
				{
					m_renderers[0].material = _skin.GarageSkin;
				}
				else
				{
					for( int i=0; i<m_renderers.Count; ++i )
					{
						m_renderers[i].material = _skin.GarageSkin;
					}
				}
				
				ApplyColorChange();
				
				if( m_selectedVersion != null )
				{
					GarageCarController2 carCon = m_selectedVersion.GetComponent<GarageCarController2>();
					if( carCon != null )
					{
						carCon.ChangeSkin( _skin );
					}
				}
			}
		}

		public void ChangeColor( Color _color )
		{
			SkinColor = _color;
			ApplyColorChange();
			
			if( m_selectedVersion != null )
			{
				GarageCarController2 carCon = m_selectedVersion.GetComponent<GarageCarController2>();
				if( carCon != null )
				{
					carCon.ChangeColor(_color);
				}
			}
		}

		public void ApplyColorChange()
		{
			if( OnlyReskinBody )
			{
				// Reading material gives each renderer its own instance, so a tint doesn't spread
				// to other cars that share the material. _Grey is 1 for grey and 0 otherwise.
				Material material = m_renderers[0].material;
				material.SetFloat( "_Grey", CarIsGrey ? 1f: 0f );
				material.SetColor( "_Color", SkinColor );
			}
			else
			{
				foreach( Renderer renderer in m_renderers )
				{
					Material material = renderer.material;
					material.SetFloat( "_Grey", CarIsGrey ? 1f: 0f );
					material.SetColor( "_Color", SkinColor );
				}
			}
		}

		/// <summary>
		/// Applies the SkinController's default colour without changing SkinColor, so a later
		/// ApplyColorChange brings SkinColor back.
		/// </summary>
		public void ApplyLootboxDefaultColor()
		{
			//PULL THE DEFAULT COLOR FROM THE SKIN!!!
			
			SkinController sc = GetComponent<SkinController>();
			if( sc != null )
			{
				Color color = sc.GetDefaultColor();
				if( OnlyReskinBody )
				{
					Material material = m_renderers[0].material;
					material.SetFloat( "_Grey", CarIsGrey ? 1f: 0f );
					material.SetColor( "_Color", color );
				}
				else
				{
					foreach( Renderer renderer in m_renderers )
					{
						Material material = renderer.material;
						material.SetFloat( "_Grey", CarIsGrey ? 1f: 0f );
						material.SetColor( "_Color", color );
					}
				}
			}
		}
	}
}
