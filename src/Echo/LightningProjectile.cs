/*
 * Drives a chain-lightning weapon that lasts for a duration set by its level. Each frame, Update
 * picks the closest AI targets in the car's cone and cuts the chain at the first gap wider than
 * the jump radius. It then deals per-second damage to every link, and every bolt interval it
 * spawns one BoltEntry per link, first from the car to the first target and then from target to
 * target. BoltEntry builds the visible bolts through a LightningBoltScript on the source. Update
 * later drops entries whose bolt is gone or whose link has left the chain, telling the target's AI
 * that the lightning is done.
 */
namespace Echo
{
	using UnityEngine;
	using System;
	using System.Collections.Generic;
	using DigitalRuby.ThunderAndLightning;

	public class LightningProjectile : MonoBehaviour, IProjectile 
	{
		/// <summary>
		/// Holds the bolts for one source-to-target link; Update later uses Source, Target and Bolt
		/// to aim, stun and retire the link.
		/// </summary>
		private class BoltEntry
		{
			public LightningBoltParameters[] LightningParameters;
			public LightningBolt Bolt;
			public GameObject Source;
			public GameObject Target;
			public LightningBoltScript m_lightningBoltScript;
		
			public BoltEntry(LightningProjectile projectile, GameObject source, GameObject target, float duration)
			{
				Source = source;
				Target = target;
				m_lightningBoltScript = source.gameObject.GetComponentInChildren<LightningBoltScript>();
				// Reuses a generator already under the source; otherwise one is instantiated as a
				// child with an identity local transform, so bolts come from the source's origin.
				if (m_lightningBoltScript == null)
				{
					GameObject go = GameObject.Instantiate(projectile.LightningGeneratorPrefab, source.transform);
					m_lightningBoltScript = go.GetComponent<LightningBoltScript>();
					m_lightningBoltScript.transform.localPosition = Vector3.zero;
					m_lightningBoltScript.transform.localRotation = Quaternion.identity;
					m_lightningBoltScript.transform.localScale = Vector3.one;
				}

				float d = 0f;
				System.Random r = new System.Random();
				// Splits the duration across the bolts, with a floor of one 30 Hz frame;
				// GenerateBolt passes twice the interval, so with 0.15 and 3 bolts each gets 0.3 /
				// 3 = 0.1 seconds.
				float incDuration = Mathf.Max(0.033333335f, (duration / projectile.m_boltCount));
				LightningParameters = new LightningBoltParameters[projectile.m_boltCount];
				for (int i = 0; i < projectile.m_boltCount; i++)
				{
					LightningParameters[i] = new LightningBoltParameters();
					LightningParameters[i].Start = Source.transform.position + new Vector3(0f, 1f, 0f);	//offset the height a bit so the effect is more interesting, tweak as desired
				    LightningParameters[i].End = Target.transform.position + new Vector3(0f, 1f, 0f);		//offset the height a bit so the effect is more interesting, tweak as desired
				    LightningParameters[i].Generations = projectile.m_generations;
					// A lone bolt keeps the exact share; several bolts get 80 to 120 percent of
					// it, e.g. 0.08 to 0.12 seconds for 0.1, so with Delay at zero they start
					// together but end at different times.
					LightningParameters[i].LifeTime = projectile.m_boltCount == 1 ? incDuration : (incDuration * ((float)r.NextDouble() * 0.4f + 0.8f));
				    LightningParameters[i].Delay = 0f;
				    LightningParameters[i].ChaosFactor = projectile.m_chaosFactor;
				    LightningParameters[i].TrunkWidth = projectile.m_trunkWidth;
				    LightningParameters[i].GlowIntensity = projectile.m_glowIntensity;
				    LightningParameters[i].GlowWidthMultiplier = projectile.m_glowWidthMultiplier;
				    LightningParameters[i].Forkedness = projectile.m_forkedness;
				    // Each bolt gets its own generator, seeded from Unity's random, so the bolts
				    // in one entry take different shapes.
				    LightningParameters[i].Random = new System.Random(UnityEngine.Random.Range(0, int.MaxValue));
				    LightningParameters[i].FadePercent = projectile.m_fadePercent;
				    LightningParameters[i].GrowthMultiplier = projectile.m_growthMultiplier;
					
					// Bolt is overwritten on each pass, so it ends up holding only the last bolt
					// created; that is the one Update rotates, tests for null and destroys.
					Bolt = m_lightningBoltScript.CreateLightningBolt(LightningParameters[i]);
					d += (incDuration * ((float)r.NextDouble() * 0.8f + 0.4f));
				}

			}
		}

		[SerializeField] private GameObject m_lightningGeneratorPrefab;
		[SerializeField] private float m_damagePerSecond = 10f;			//how much the tesla coil damages targets per second, tweak as desired
		public float m_growthMultiplier;
		public int m_generations = 8;					//how many generations - higher numbers give more detailed lightning but cost more to render
		public int m_boltCount = 3;						//how many bolts to generate
		public float m_chaosFactor = 0.06f;					//how chaotic is the lightning - for lightning strike, less chaos is better
		public float m_trunkWidth = 0.2f;						//how wide is the main lightning trunk
		public float m_glowIntensity = 0.3f;					//the intensity of the glow
		public float m_glowWidthMultiplier = 4.0f;			//the width multiplier of the glow
		public float m_forkedness = 0.1f;						//higher values result in more forks
		public float m_fadePercent = 0.15f;					//the bolt will fade on start, end and branches by this percent
		/// <summary>
		/// Also sets bolt duration, since GenerateBolt passes twice this value to BoltEntry.
		/// </summary>
		public float m_boltInterval = 0.15f;					//how often to throw a new bolt
		
		private string m_weaponId = "lightningWeapon";

		private float m_remainingTime;

		private TargetCone m_targetCone;

		private float m_boltTimer;
		private List<BoltEntry> m_boltEntries = new List<BoltEntry>();

		private float m_totalTime = 1f;
		
		private LightningFireManager m_fireManager;

		public GameObject LightningGeneratorPrefab
		{
			get { return m_lightningGeneratorPrefab; }
		}

		public LightningFireManager FireManager
		{
			get { return m_fireManager; }
			set { m_fireManager = value; }
		}

		public GameObject GameObj
		{
			get { return gameObject; }
		}


		/// <summary>
		/// FireManager must be assigned before Start runs, since the target cone is taken from its
		/// car. The duration comes from the manifest at the player's weapon level, and copying it
		/// to m_totalTime makes the ammo fraction start at 1.
		/// </summary>
		void Start()
		{
			m_targetCone = m_fireManager.Car.GetComponent<TargetCone>();

			LightningWeaponManifest lwm = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest<LightningWeaponManifest>();
			int level = EchoServiceLocator.singleton.GameInfo.GetWeaponLevel(m_weaponId);
			m_remainingTime = lwm.Levels[level].Duration;
			m_totalTime = m_remainingTime;

			EchoServiceLocator.singleton.SoundManager.PlayClip( "Lightning weapon", 128, 1f, false, true, true, true );
		}

		
		
		public void SetWeaponUpgradeCategory(int _value)
		{
			
		}
		public void SetTypeId (string typeId) {}
		public void SetLauncher(GameObject launcher) {}
		public void SetTarget(GameObject target, float pitchSmoother, float headingSmoother, float homingRadius) {}

		/// <summary>
		/// Each call adds a new entry and never replaces earlier ones; Update is what removes them.
		/// </summary>
		private void GenerateBolt(GameObject source, GameObject target)
		{
			BoltEntry be = new BoltEntry(this, source, target, (m_boltInterval * 2.0f));
			m_boltEntries.Add(be);
		}

		void Update()
		{
			// A non-negative TuneLevel keeps the weapon running without using up time; otherwise
			// it runs until m_remainingTime reaches zero, and the object is then removed.
			if( m_fireManager.TuneLevel >= 0 || m_remainingTime > 0 )
			{
				if( m_fireManager.TuneLevel < 0 )
				{
					m_remainingTime -= Time.deltaTime;
				}

				EchoSignalManager.Instance.EmitSignal<string,float>( "WeapAmmoPercentUpdated", m_weaponId, m_remainingTime / m_totalTime );

				LightningWeaponManifest lwm = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest<LightningWeaponManifest>();
				int level = EchoServiceLocator.singleton.GameInfo.GetWeaponLevel(m_weaponId);
				// The tune level, when set, replaces the player's level for range, chain length,
				// stun time and damage.
				if( m_fireManager.TuneLevel >= 0 )
				{
					level = m_fireManager.TuneLevel;
				}
				// Asks for ChainNumber + 1 targets because every entry in the list is a link's
				// target, and the first link starts at the car.
				List<GameObject> chain = m_targetCone.GetClosestXAiInCone((lwm.Levels[level].ChainNumber + 1), lwm.Levels[level].MaxRange);

				// Keeps only the unbroken prefix: for [A, B, C, D] with B to C beyond JumpRadius,
				// i is 2 and RemoveRange(2, 2) leaves [A, B].
				for (int i = 1; i < chain.Count; i++)
				{
					float dist = Vector3.Distance(chain[i-1].transform.position, chain[i].transform.position);
					if(dist > lwm.Levels[level].JumpRadius)
					{
						chain.RemoveRange(i, chain.Count - i );
						break;	
					}
				}

				// Walks backwards so RemoveAt does not shift entries that are still to be visited.
				for (int i = m_boltEntries.Count-1; i >= 0; i--)
				{
					// An entry whose bolt is null is treated as finished; its target is told the
					// lightning is done before the entry is removed.
					if(m_boltEntries[i].Bolt == null)
					{
						if(m_boltEntries[i].Target != null)
						{
							AiNavBrain brain = m_boltEntries[i].Target.GetComponent<AiNavBrain>();
							if( brain != null )
							{
								brain.LightningDone();
							}
						}
						m_boltEntries.RemoveAt(i);
						continue;
					}
					// Destroyed objects compare equal to null in Unity, so this also catches
					// sources or targets destroyed mid-effect; a target that dropped out of this
					// frame's chain has its bolt destroyed at once.
					if(m_boltEntries[i].Source == null || m_boltEntries[i].Target == null || !chain.Contains(m_boltEntries[i].Target))
					{
						if(m_boltEntries[i].Target != null)
						{
							AiNavBrain brain = m_boltEntries[i].Target.GetComponent<AiNavBrain>();
							if( brain != null )
							{
								brain.LightningDone();
							}
						}
						m_boltEntries[i].m_lightningBoltScript.DestroyBolt(m_boltEntries[i].Bolt);
						m_boltEntries.RemoveAt(i);
						continue;
					}
					
					// Turns the bolt to face the target's current position, since the target keeps
					// moving while the bolt lives.
					Vector3 targetDir = m_boltEntries[i].Target.transform.position - m_boltEntries[i].Source.transform.position;
					m_boltEntries[i].Bolt.SetRotation(Quaternion.LookRotation(targetDir));

					AiNavBrain hitBrain = m_boltEntries[i].Target.GetComponent<AiNavBrain>();
					if( hitBrain != null )
					{
						// Picks hit effects by AI car type, falling back to the entry registered
						// for MaxTypes; the target is stunned again on every frame its bolt is
						// alive.
						LightningFireManager.ClassHitPFX hitPfx = m_fireManager.ClassHitPFXList.Find(x => (x.AiCarType == hitBrain.AiCarType));
						if( hitPfx == null )
						{
							hitPfx = m_fireManager.ClassHitPFXList.Find(x => (x.AiCarType == AiChaserSpawnerScript.AiType.MaxTypes));
						}
						hitBrain.HitByLightning(hitPfx.ZapPFXPrefab, hitPfx.StunPFXPrefab, lwm.Levels[level].StunTime, false);
					}
				}

				// m_boltTimer starts at zero, so the first Update spawns bolts at once; after that
				// a set of bolts per link is spawned every m_boltInterval.
				m_boltTimer -= Time.deltaTime;
				if (m_boltTimer <= 0.0f)
				{
					for (int i = 0; i < chain.Count; i++)
					{
						// The first link starts at the player's car; each later link starts at the
						// previous target.
						GenerateBolt(i == 0 ? m_fireManager.Car.gameObject : chain[i-1], chain[i]);
					}

					m_boltTimer = m_boltInterval;
				}

				// Damage is applied to every link each frame, whether or not its bolt is showing:
				// 10 per second with a modifier of 1.5 at 0.02 seconds per frame gives 0.3 per
				// frame.
				for (int i = 0; i < chain.Count; i++)
				{
					float damage = (m_damagePerSecond * lwm.Levels[level].DamageModifier) * Time.deltaTime;
					HealthComp healthComp = chain[i].GetComponent<HealthComp>();
					healthComp.TakeDamage(damage, chain[i].transform.position, m_fireManager.Car.gameObject, m_weaponId);
				
				}
			}
			else
			{
				VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate( gameObject );
			}
		}
	}
}
