/*
 * A special-weapon projectile flies along a spline and detonates when it is destroyed. Awake picks
 * its audio clip by the special weapon's level and subscribes to the spline-complete signal. The
 * object removes itself when its own animator finishes, or when it touches a tagged object with
 * health that is not its own car. OnDestroy then detonates: it wipes the screen, spawns the
 * level's visual prefab and damages every AI car and fodder car the spawners track, then removes
 * the spline and unsubscribes.
 */
namespace Echo
{
	using UnityEngine;
	using SplineKitPro;
	using VelvaLia.Util.Impl;

	public class Nuke : MonoBehaviour 
	{
		[SerializeField] private AudioClip[] m_clips;

		[SerializeField] private float m_damage = 50f;

		private SKSplineAnimator m_splineAnim;

		private CarScript m_car;

		public CarScript Car
		{
			get { return m_car; }
			set { m_car = value; }
		}

		private void Awake()
		{
			SKSplineSignalManager.Instance.SubscribeToSignal<SKSplineAnimator>("kSplineAnimComplete", OnSplineAnimComplete);

			int level = EchoServiceLocator.singleton.GameInfo.GetWeaponLevel("special");
			AudioSource audio = GetComponent<AudioSource>();
			// Levels 0 to 2 use the first clip, 3 to 5 the second, and 6 and up the third, so
			// m_clips needs at least three entries.
			if(level < 3)
			{
				audio.clip = m_clips[0];
			}
			else if(level < 6)
			{
				audio.clip = m_clips[1];
			}
			else
			{
				audio.clip = m_clips[2];
			}
			audio.Play();
		}
		
		// Use this for initialization
		void Start () 
		{
			m_splineAnim = GetComponent<SKSplineAnimator>();
		}

		
		void OnDestroy()
		{
			Detonate();
			
			if (m_splineAnim != null && m_splineAnim.Spline != null)
				m_splineAnim.Spline.gameObject.Exterminate();
			SKSplineSignalManager.Instance.UnsubscribeToSignal<SKSplineAnimator>("kSplineAnimComplete", OnSplineAnimComplete);
		}
		
		public void OnSplineAnimComplete(SKSplineAnimator splineAnim) 
		{
			if (GetComponent<SKSplineAnimator>() == splineAnim)
				gameObject.Exterminate();
		}


		private void Detonate()
		{
			EchoSignalManager.Instance.EmitSignal( "kScreenWipeImmediate" );
			
			SpecialWeaponManifest manifest = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest<SpecialWeaponManifest>();
			int level = EchoServiceLocator.singleton.GameInfo.GetWeaponLevel( manifest.Id );
			GameObject go = manifest.GetUpgradeLevel(level).VisualPrefab;
			if( go != null )
			{
				// The prefab's own local position is added as an offset from where the nuke is.
				Instantiate( go, transform.position + go.transform.localPosition, go.transform.rotation );
			}


			// Damage ignores distance: each tracked car takes m_damage times the special modifier,
			// e.g. 50 * 2 = 100, credited to the player's car; every tracked car is expected to
			// have a HealthComp.
			for( int i = 0; i < EchoServiceLocator.singleton.AiSpawner.AiCars.Count; i++ )
			{
				float damage = m_damage * EchoServiceLocator.singleton.GameInfo.GetWeaponDamageModifier( "special" );
				GameObject enemyHit = EchoServiceLocator.singleton.AiSpawner.AiCars[i];
				HealthComp healthComp = enemyHit.GetComponent<HealthComp>();
				healthComp.TakeDamage( damage, enemyHit.transform.position, EchoServiceLocator.singleton.PlayerCar.gameObject, "Nuke" );
			}

			for( int i = 0; i < EchoServiceLocator.singleton.FodderSpawner.FodderCars.Count; i++ )
			{
				float damage = m_damage * EchoServiceLocator.singleton.GameInfo.GetWeaponDamageModifier( "special" );
				CarScript enemyHit = EchoServiceLocator.singleton.FodderSpawner.FodderCars[i];
				HealthComp healthComp = enemyHit.GetComponent<HealthComp>();
				healthComp.TakeDamage( damage, enemyHit.transform.position, EchoServiceLocator.singleton.PlayerCar.gameObject, "Nuke" );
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
					CarScript car = hitObject.GetComponentInParent<CarScript>();
					// Contact with its own car is ignored; with no owner set, any tagged object
					// with health ends the flight.
					if( m_car == null || m_car != car )
					{
						gameObject.Exterminate();
					}
				}
			}
		}
		// =========================================================================================================
		// ----------------------------------------------------------------------------- COLLISION -- end --
		// =========================================================================================================
	}
}
