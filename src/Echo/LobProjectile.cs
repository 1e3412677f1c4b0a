/*
 * A lobbed projectile flies along a spline and explodes when it is destroyed. It subscribes to the
 * spline-complete signal in Awake and removes itself when its own animator finishes. A trigger hit
 * on a fodder car, AI car or player that has health and is not its own car deals direct damage and
 * also removes it. On destruction, OnDestroy spawns a shockwave that skips the directly hit
 * object, plays the explosion sound, removes the spline object and unsubscribes.
 */
namespace Echo
{
	using UnityEngine;
	using SplineKitPro;
	using VelvaLia.Util.Impl;

	public class LobProjectile : MonoBehaviour, IProjectile 
	{
		[SerializeField] private GameObject m_shockwavePrefab;
		[SerializeField] private GameObject m_hitSfx;
		[SerializeField] private float m_damageAtCenter = 100.0f;

		private GameObject m_shockwaveObj;
		private GameObject m_directHitObj;
		
		private SKSplineAnimator m_splineAnim;

		private string m_weaponId = "lobWeapon";

		private CarScript m_car;

		public CarScript Car
		{
			get { return m_car; }
			set { m_car = value; }
		}

		private void Awake()
		{
			SKSplineSignalManager.Instance.SubscribeToSignal<SKSplineAnimator>("kSplineAnimComplete", OnSplineAnimComplete);
		}

		// Use this for initialization
		void Start () 
		{
			m_splineAnim = GetComponent<SKSplineAnimator>();
		}

		void OnDestroy()
		{
			SpawnShockwave();
			
			EchoServiceLocator.singleton.SoundManager.PlayClip( "LOB explosion", 128, 1f, false, true, true, true );
			// The spline object is removed together with the projectile.
			if (m_splineAnim != null && m_splineAnim.Spline != null)
				m_splineAnim.Spline.gameObject.Exterminate();
			SKSplineSignalManager.Instance.UnsubscribeToSignal<SKSplineAnimator>("kSplineAnimComplete", OnSplineAnimComplete);
		}

		public void OnSplineAnimComplete(SKSplineAnimator splineAnim) 
		{
			// Every spline animator raises this signal, so only completion of this object's own
			// animator removes it.
			if (GetComponent<SKSplineAnimator>() == splineAnim)
				gameObject.Exterminate();
		}



		public void SetWeaponUpgradeCategory( int _value )
		{
		}

		public void SetTypeId( string typeId ) {}
		public void SetLauncher( GameObject launcher ) {}
		public void SetTarget( GameObject target, float pitchSmoother, float headingSmoother, float homingRadius ) {}

			
		
		
		// =========================================================================================================
		// -- SHOCKWAVE EFFECTS ----------------------------------------------------------------------------------
		// =========================================================================================================
		void SpawnShockwave()
		{
			if (m_shockwavePrefab != null) 
			{
				// Y is zeroed, so the shockwave is placed at height zero below the projectile.
				Vector3 pos = new Vector3(transform.position.x, 0f, transform.position.z);

				m_shockwaveObj = Instantiate( m_shockwavePrefab, pos, m_shockwavePrefab.transform.rotation );
				
				Shockwave shockwave = m_shockwaveObj.GetComponent<Shockwave>();
				shockwave.DamageAtCenter = m_damageAtCenter;
				
				// The directly hit object is added to the shockwave's skip list because it has
				// already taken direct-hit damage.
				if (m_directHitObj != null) 
				{
					shockwave.AddToSkipList(m_directHitObj);
				}
			}
		}

		// =========================================================================================================
		// -- COLLISION ------------------------------------------------------------------------------------------
		// =========================================================================================================
		public void OnTriggerEnter( Collider other )
		{
			GameObject hitObject = other.gameObject;
			if (hitObject.CompareTag ("Fodder") || 
			    hitObject.CompareTag ("AiCar") || 
			    hitObject.CompareTag ("Player"))
			{
				HealthComp healthComp = hitObject.GetComponent<HealthComp>();
				if (healthComp != null)
				{
					// This is set before the owner check, so a touch on the firing car is also
					// recorded and that car is then skipped by the shockwave.
					m_directHitObj = hitObject;

					CarScript car = hitObject.GetComponentInParent<CarScript>();
					// With no owning car set, any tagged object with health is a valid hit;
					// otherwise the firing car's own colliders are ignored.
					if( m_car == null || (m_car != null && m_car != car) )
					{
						SimpleLogChannels.SLC.Log("PROJECTILE HIT: " + hitObject.name, "Lob", LogType.Log);
						
						float dmgModifier = EchoServiceLocator.singleton.GameInfo.GetWeaponDirectHitDamageModifier( m_weaponId );
						// A zero direct-hit modifier is read as unset, and the general weapon
						// modifier is used instead, e.g. 100 * 1.2 = 120 damage.
						if (dmgModifier == 0f)
						{
							dmgModifier = EchoServiceLocator.singleton.GameInfo.GetWeaponDamageModifier( m_weaponId ); //default
						}
			
						float damage = m_damageAtCenter * dmgModifier;
						healthComp.TakeDamage( damage, transform.position, m_car != null ? m_car.gameObject : null, m_weaponId );

						// The projectile ends after its first direct hit.
						gameObject.Exterminate();
					}
				}
			}
		}
	}
}
