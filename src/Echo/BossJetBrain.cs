/*
 * Runs a boss's attacks each frame once a startup delay has passed, reading the player's lane from
 * the service locator. Plasma fires while the player holds the center lane. Missile launchers fire
 * in volleys where one launcher is held back and fires a moment later. Update relies on Start
 * having loaded the center and startup timers. HealthWentToZero halts all of this through
 * m_inDelayedDeath and spawns a destruction effect, and destroying the object emits kScreenWipe.
 */
using UnityEngine;
using Echo;

namespace Echo
{
	public class BossJetBrain : MonoBehaviour
	{
		[SerializeField] 
		private GameObject m_destroyFxPrefab = null;
		
		[SerializeField] 
		private float m_initialFireDelay = 10f;
		
		// Plasma
		
		[SerializeField] 
		private BurstFireManager m_plasmaManager = null;
		
		// Missiles
		
		[SerializeField] 
		private BurstFireManager[] m_missileManagers = null;

		[SerializeField] 
		private Vector2 m_decisionInterval = new Vector2(3f, 5f);

		[SerializeField] 
		private float m_delayedMissileInterval = 2f;
		
		[SerializeField] 
		private float m_centerTolerance = 1f;
		
		/// <summary>
		/// Starts at 0, so the first volley fires as soon as the startup delay ends. After that, it
		/// is refilled from m_decisionInterval only when the held-back launcher fires.
		/// </summary>
		private float m_decisionTimer = 0f;
		private float m_delayedMissileTimer = 0f; // basically the other piece
		private float m_centerTimer = 0f;
		
		private float m_initialFireDelayTimer = 0f;

		private int m_delayedMissileIdx = 0;
		
		private bool m_inDelayedDeath = false;
		
		private void Start()
		{
			m_centerTimer = m_centerTolerance;
			m_initialFireDelayTimer = m_initialFireDelay;
		}
		
		private void OnDestroy()
		{
			EchoSignalManager.Instance.EmitSignal("kScreenWipe");
		}

		void Update()
		{
			if(m_inDelayedDeath)
			{
				return;
			}
			
			if(m_initialFireDelayTimer > 0)
			{
				m_initialFireDelayTimer -= Time.deltaTime;
				return;
			}
			
			int playerLane = MathHelper.calculateLane(EchoServiceLocator.singleton.PlayerCar.transform.position.x); 
			
			// Plasma fires after each m_centerTolerance seconds of unbroken time in lane 2.
			// Leaving the lane refills the timer, so with 1 s the player must stay centered a full
			// second again.
			if(playerLane == 2) // CLBST 1527- taking out the cooldown on the plasma.
			{
				m_centerTimer -= Time.deltaTime;
				
				if(m_centerTimer <= 0f)
				{
					m_plasmaManager.Shoot(); 
					m_centerTimer = m_centerTolerance;
				}
			}
			else
			{
				m_centerTimer = m_centerTolerance;
			}
			
			// cage match lets go
			m_decisionTimer -= Time.deltaTime;
			
			if(m_decisionTimer <= 0f && m_delayedMissileTimer <= 0f)
			{
				// Integer Random.Range excludes its upper bound, so the redraws below give 2 or 3
				// and 0 or 1. For example, with the player in lane 4 and a first draw of 3, the
				// held-back launcher becomes 0 or 1.
				m_delayedMissileIdx = Random.Range(0, m_missileManagers.Length);
				
				// try our best not to overlap them on each other's lanes
				if(playerLane == 0 || playerLane == 1)
				{
					if(m_delayedMissileIdx == playerLane)
					{
						m_delayedMissileIdx = Random.Range(2, 4);
					}
				}
				else if(playerLane == 3 || playerLane == 4)
				{
					if(m_delayedMissileIdx == playerLane - 1)
					{
						m_delayedMissileIdx = Random.Range(0, 2);
					}
				}
				
				m_delayedMissileTimer = m_delayedMissileInterval;
				
				for(int i = 0; i < m_missileManagers.Length; i++)
				{
					if(i == m_delayedMissileIdx)
					{
						continue;
					}
					
					m_missileManagers[i].Shoot();
				}
			}
			else if(m_delayedMissileTimer > 0f)
			{
				m_delayedMissileTimer -= Time.deltaTime;
				
				if(m_delayedMissileTimer < 0f)
				{
					m_missileManagers[m_delayedMissileIdx].Shoot();
					m_decisionTimer = Random.Range(m_decisionInterval.x, m_decisionInterval.y);
				}
			}
		}
		
		// this is an event
		public void HealthWentToZero(string hitByType)
		{
			if(m_inDelayedDeath)
			{
				return;
			}
			
			m_inDelayedDeath = true;
			
			if(m_destroyFxPrefab != null)
			{
				// The prefab's own position acts as an offset from the boss, and the result is
				// then raised one unit.
				Vector3 fxPosition = m_destroyFxPrefab.transform.position + transform.position;
				fxPosition.y += 1f; // CLBST-1603
				
				GameObject go = Instantiate(m_destroyFxPrefab, fxPosition, m_destroyFxPrefab.transform.rotation);
				
				float lifeTime = 0f;
				
				SelfDestruct selfDestruct = go.GetComponent<SelfDestruct>();
				
				if(selfDestruct)
				{
					lifeTime = selfDestruct.selfdestruct_in;
				}
				else
				{
					ParticleSystem particleSystem = go.GetComponent<ParticleSystem>();
					
					lifeTime = particleSystem != null ? particleSystem.duration : 1f;
					
					VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(go, lifeTime);
				}
			}
		}
	}
}
