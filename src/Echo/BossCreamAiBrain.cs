/*
 * Runs the boss fight: Start parks the turret, points every launcher at the player car and shows
 * the health bar. Once the wave flag or the boss title signal allows, Update loops through a
 * cycle. A short turn-and-fire countdown, during which a cone drop may start, ends with a request
 * to face backward. The backward callback starts a hold countdown with side fire and rocket
 * volleys, and the forward callback restores the shield and restarts turn-and-fire. Animator
 * triggers and TopSpinSpeed do the turning, so the cycle advances only when the public callbacks
 * arrive, and health signals switch the damage-state config that sets countdown ranges and cone
 * patterns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Echo {
	public class BossCreamAiBrain : MonoBehaviour {
		/// <summary>
		/// One phase of the fight, chosen by OnHealthChange from boss health; each Vector2 range is
		/// read by Random.Range with the minimum in x and the maximum in y, so equal values such as
		/// (60,60) give a fixed 60 seconds.
		/// </summary>
		[System.Serializable]
		private class DamageStateConfig {
			/// <summary>
			/// Health threshold: OnHealthChange picks the first entry, in list order, whose EndsAt
			/// is at or below the reported value.
			/// </summary>
			[SerializeField] private float m_endsAt = 0f;
			/// <summary>
			/// Activated when the fight switches into this state; nothing here deactivates it.
			/// </summary>
			[SerializeField] private GameObject m_pfx = null;
			/// <summary>
			/// Its child BossConePattern components become the patterns DropCones picks from while
			/// this state is current.
			/// </summary>
			[SerializeField] private GameObject m_coneLocRoot = null;
			[SerializeField] private Vector2 m_turnAndFireInterval = new Vector2(60f,60f);
			[SerializeField] private Vector2 m_holdTurnInterval = new Vector2(20f,20f);
			[SerializeField] private Vector2 m_rocketFireInterval = new Vector2(2f,3f);
			[SerializeField] private Vector2 m_dropConeInterval = new Vector2(2f,2f);

			//Config
			public float EndsAt { get { return m_endsAt; } set { m_endsAt = value; } }
			public GameObject PFX { get { return m_pfx; } set { m_pfx = value; } }
			public Vector2 TurnAndFireInterval { get { return m_turnAndFireInterval; } set { m_turnAndFireInterval = value; } }
			public Vector2 HoldTurnInterval { get { return m_holdTurnInterval; } set { m_holdTurnInterval = value; } }
			public Vector2 RocketFireInterval { get { return m_rocketFireInterval; } set { m_rocketFireInterval = value; } }
			public Vector2 DropConeInterval { get { return m_dropConeInterval; } set { m_dropConeInterval = value; } }
			public GameObject ConeLocRoot { get { return m_coneLocRoot; } set { m_coneLocRoot = value; } }
		}
		
		/// <summary>
		/// Start uses entry 0 and reads its ConeLocRoot, so the list needs at least one entry with
		/// that root set; the last entry is the fallback when no threshold matches.
		/// </summary>
		[SerializeField] private List<DamageStateConfig> m_damageStateCfg = new List<DamageStateConfig>();
		[SerializeField] private GameObject m_shockwavePrefab = null;
		[SerializeField] private GameObject m_bossLandFxPrefab = null;
		[SerializeField] private GameObject m_destroyFxPrefab = null;
		[SerializeField] private GameObject m_shield = null;
		[SerializeField] private GameObject m_tankBody = null;
		/// <summary>
		/// The three volley launchers fire together only when OnSideMissileOpen calls Shoot,
		/// because Start turns their AutoFire off.
		/// </summary>
		[SerializeField] private BurstFireManager m_rocketFireManager01 = null;
		[SerializeField] private BurstFireManager m_rocketFireManager02 = null;
		[SerializeField] private BurstFireManager m_rocketFireManager03 = null;
		/// <summary>
		/// Side guns that fire on AutoFire during the hold phase and stop for volleys, forward
		/// turns and death.
		/// </summary>
		[SerializeField] private BurstFireManager m_leftFireManager = null;
		[SerializeField] private BurstFireManager m_rightFireManager = null;
		[SerializeField] private GameObject m_conePrefab = null;
		/// <summary>
		/// Start point of every cone lob path.
		/// </summary>
		[SerializeField] private GameObject m_coneStartLoc = null;

		//Comps
		private Animator m_animator = null;
		private CarScript m_carScript = null;
		private HealthComp m_healthComp = null;
		private Propulsion m_propulsion = null;
		private BossCreamAiNavBrain m_aiNavBrain = null;
		
		/// <summary>
		/// A countdown reads this state's intervals only when it restarts, so a state change takes
		/// effect at the next restart.
		/// </summary>
		private DamageStateConfig m_currDamageState = null;
		private GameObject m_destroyFx = null;
		private BossConePattern[] m_conePatterns = null;
		private bool m_isWave = false;
		private bool m_titleComplete = false;
		private bool m_inDelayedDeath = false;
		/// <summary>
		/// These flags mark that a turn was requested, so each completion callback acts once per
		/// request and ignores calls at other times.
		/// </summary>
		private bool m_faceBackward = false;
		private bool m_faceForward = false;
		private bool m_droppingCones = false;
		/// <summary>
		/// Rocket phase: rotate waits for the body to reach the firing angle, and unrotate waits
		/// for it to turn away again before side fire resumes.
		/// </summary>
		private bool m_rotateForRockets = false;
		private bool m_unrotateForRockets = false;
		/// <summary>
		/// Shared by the cone and missile door steps so each door trigger is sent once; each of
		/// those steps clears it when it finishes.
		/// </summary>
		private bool m_startedOpenningDoors = false;
		/// <summary>
		/// Off until the first forward turn; after that, every backward turn drops the boss to half
		/// the player's speed.
		/// </summary>
		private bool m_needsToCloseDistance = false;
		/// <summary>
		/// Countdowns in seconds, where zero or below means idle; Update ticks the cone and rocket
		/// countdowns only while their outer countdown is still running.
		/// </summary>
		private float m_turnAndFireTimer = 0f;
		private float m_dropConeTimer = 0f;
		private float m_rocketFireTimer = 0f;
		private float m_holdTurnTimer = 0f;
		/// <summary>
		/// Cones spawned by DropCones whose completion signal has not arrived yet.
		/// </summary>
		private int m_outstandingCones = 0;
		/// <summary>
		/// Ensures the heavy rumble trigger is sent only once.
		/// </summary>
		private bool m_rumbleHeavy = false;

		public bool IsWave { get { return m_isWave; } set { m_isWave = value; } }

		/// <summary>
		/// Paired with the three unsubscribes in OnDestroy.
		/// </summary>
		void Awake() {
			EchoSignalManager.Instance.SubscribeToSignal("kBossTitleComplete", OnTitleComplete);
			EchoSignalManager.Instance.SubscribeToSignal<GameObject>("kDropConeComplete", OnDropConeComplete);
			EchoSignalManager.Instance.SubscribeToSignal<float>("BossHealthChange", OnHealthChange);
		}

		void Start() {
			m_animator = GetComponent<Animator>();
			m_carScript = GetComponent<CarScript>();
			m_healthComp = GetComponent<HealthComp>();
			m_propulsion = GetComponent<Propulsion>();
			m_aiNavBrain = GetComponent<BossCreamAiNavBrain>();
			// With AutoFire off, launchers fire only when this class calls Shoot or turns AutoFire
			// back on.
			m_rocketFireManager01.AutoFire = false;
			m_rocketFireManager02.AutoFire = false;
			m_rocketFireManager03.AutoFire = false;
			m_leftFireManager.AutoFire = false;
			m_rightFireManager.AutoFire = false;

			// Null when there is no player car, and SetTarget receives it as is.
			GameObject playerCar = (EchoServiceLocator.singleton != null && EchoServiceLocator.singleton.PlayerCar != null) ? EchoServiceLocator.singleton.PlayerCar.gameObject : null;
			m_rocketFireManager01.SetTarget(playerCar);
			m_rocketFireManager02.SetTarget(playerCar);
			m_rocketFireManager03.SetTarget(playerCar);
			m_leftFireManager.SetTarget(playerCar);
			m_rightFireManager.SetTarget(playerCar);
			
			// Spin speed 0 with the clip placed at normalized time 0.5 holds the turret still in
			// that pose; the death branch in Update returns it to the same point.
			m_animator.SetFloat("TopSpinSpeed", 0f);
			m_animator.Play("TopSpin", m_animator.GetLayerIndex("TopSpin"), 0.5f);
			
			m_shield.SetActive(false);

			m_currDamageState = m_damageStateCfg[0];
			m_conePatterns = m_currDamageState.ConeLocRoot.GetComponentsInChildren<BossConePattern>();

			// Makes the player car target the boss, then shows the boss health bar, which
			// OnDestroy hides again.
			EchoServiceLocator.singleton.PlayerCar.SetTarget(gameObject);
			EchoSignalManager.Instance.EmitSignal<bool>("kEnableBossHealthBar", true);
			EchoSignalManager.Instance.EmitSignal("kLowerHazards");
		}

		void OnDestroy() {
			EchoSignalManager.Instance.EmitSignal("kScreenWipe");	
			
			EchoSignalManager.Instance.EmitSignal<bool>("kEnableBossHealthBar", false);
			EchoSignalManager.Instance.UnsubscribeToSignal("kBossTitleComplete", OnTitleComplete);
			EchoSignalManager.Instance.UnsubscribeToSignal<GameObject>("kDropConeComplete", OnDropConeComplete);
			EchoSignalManager.Instance.UnsubscribeToSignal<float>("BossHealthChange", OnHealthChange);

			// Clears the spawner override only while it still names this boss type, so any other
			// override is left in place.
			if(EchoServiceLocator.singleton.AiSpawner.m_SpawnOverride == AiChaserSpawnerScript.AiType.BossCream) {
				EchoServiceLocator.singleton.AiSpawner.m_SpawnOverride = AiChaserSpawnerScript.AiType.MaxTypes;
			}
		}
		
		void Update() {
			// Claims the shared target slot whenever it is empty.
			if(EchoServiceLocator.singleton.Target == null) {
				EchoServiceLocator.singleton.Target = gameObject;
			}

			//Match Player Car Speed
			float playerSpeed = 75f;
			if(EchoServiceLocator.singleton != null && EchoServiceLocator.singleton.PlayerCar != null) {
				playerSpeed = EchoServiceLocator.singleton.PlayerCar.Speed;
			}
			
			// Eases speed toward the player's, or toward 75 without a player car: Lerp with t =
			// deltaTime closes that fraction of the gap each frame, so at 60 fps a speed of 150
			// chasing 100 drops to about 149.2 the next frame, and boosts set elsewhere fade over
			// a few seconds.
			m_propulsion.Speed = Mathf.Lerp(m_propulsion.Speed, playerSpeed, Time.deltaTime);

			//In-Combat Logic
			if(m_isWave == true || m_titleComplete) {
				// The branches are exclusive and checked in priority order, so while death, a cone
				// drop or the rocket turn is in progress, every later countdown is paused.
				if(m_inDelayedDeath) {
					if(m_destroyFx != null) {
						// Keeps the destroy effect at the same prefab-position offset from the
						// boss that it was spawned with.
						m_destroyFx.transform.position = transform.position + m_destroyFxPrefab.transform.position;
					}
					AnimatorStateInfo animInfo = m_animator.GetCurrentAnimatorStateInfo(m_animator.GetLayerIndex("TopSpin"));
					// Holding near the halfway point of the spin parks the turret where Start left
					// it, at normalized time 0.5; the 0.04-wide window lets a frame land inside
					// it. The looping spin's normalized time counts whole turns, so only its
					// fraction is compared.
					float spinTime = animInfo.normalizedTime - Mathf.Floor(animInfo.normalizedTime);
					if(spinTime > 0.48f && spinTime < 0.52f) {
						m_animator.SetFloat("TopSpinSpeed", 0f);
						m_animator.Play("TopSpin", m_animator.GetLayerIndex("TopSpin"), 0.5f);
					}
				} else if(m_droppingCones) {
					//Wait to get to the center lane
					if(m_aiNavBrain.CurrentLane == BossCreamAiNavBrain.kCenterLane && m_startedOpenningDoors == false) {
						// Set first so the trigger is sent once while the boss is in the center
						// lane; OnDropConeComplete clears it.
						m_startedOpenningDoors = true;
						m_animator.SetTrigger("BackDoorOpen");
					}
				} else if(m_rotateForRockets) {
					// Unity reports local yaw in the range 0 to 360.
					Vector3 angles = m_tankBody.transform.localEulerAngles;
					//Wait until we're fully facing left before triggering
					if(angles.y >= 270f && m_startedOpenningDoors == false) {
						// The spin stops at the firing angle and the side door opens;
						// OnSideMissileOpen and then OnSideMissileClosed follow.
						m_startedOpenningDoors = true;
						m_animator.SetFloat("TopSpinSpeed", 0f);
						m_animator.SetTrigger("SideMissileDoor");
					}
				} else if(m_unrotateForRockets) {
					//Determine the turret is clear to come back around
					if(m_tankBody.transform.localEulerAngles.y < 180f) {
						// Any yaw below 180 counts as clear, and the firing angle of 270 or more
						// does not, so this waits until the body leaves the 180 to 360 range
						// before it stops the spin and resumes side fire.
						m_animator.SetFloat("TopSpinSpeed", 0f);
						m_unrotateForRockets = false;
						m_leftFireManager.AutoFire = true;
						m_rightFireManager.AutoFire = true;
					}
				} else if(m_turnAndFireTimer > 0f) {
					// AiTakeOver starts this at 0.01, so the first cycle asks for the backward
					// turn on the next frame.
					m_turnAndFireTimer -= Time.deltaTime;
					if(m_turnAndFireTimer <= 0f) {
						//Hold Static and Face Backwards
						m_faceBackward = true;
						// The turn then waits for OnFaceBackwardComplete, and with both outer
						// countdowns idle Update does nothing in between.
						m_animator.SetFloat("TopSpinSpeed", 1f);
					} else if(m_dropConeTimer > 0f) {
						//Fire cones during the countdown latter half
						m_dropConeTimer -= Time.deltaTime;
						if(m_dropConeTimer <= 0f) {
							// Starts a cone drop: the nav brain is forced to the center lane, and
							// turn-and-fire stays paused until every cone reports completion.
							m_droppingCones = true;
							m_aiNavBrain.ForceToCenter = true;
						}
					}
				} else if(m_holdTurnTimer > 0f) {
					m_holdTurnTimer -= Time.deltaTime;
					if(m_holdTurnTimer <= 0f) {
						// Turns back to the front with side guns stopped; OnFaceForwardComplete
						// restarts the cycle.
						m_faceForward = true;
						m_animator.SetFloat("TopSpinSpeed", 1f);
						m_leftFireManager.AutoFire = false;
						m_rightFireManager.AutoFire = false;
					} else if(m_rocketFireTimer > 0f) {
						//Fire the rockets during the countdown latter half
						m_rocketFireTimer -= Time.deltaTime;
						if(m_rocketFireTimer <= 0f) {
							// A negative spin turns the body the other way until the
							// rotate-for-rockets branch sees the firing angle, and the side guns
							// stop for the volley.
							m_animator.SetFloat("TopSpinSpeed", -1f);
							m_rotateForRockets = true;
							m_leftFireManager.AutoFire = false;
							m_rightFireManager.AutoFire = false;
						}
					}
				}
			}
		}

		private void OnTitleComplete() {
			m_titleComplete = true;
		}

		/// <summary>
		/// Enables driving and starts the fight loop; BossLandComplete calls it. For example, a
		/// player speed of 80 gives a start speed of 100, which Update then eases back toward 80.
		/// </summary>
		private void AiTakeOver() {
			CarScript carScript = GetComponent<CarScript>();
			m_aiNavBrain.enabled = true;
			carScript.enabled = true;
			m_propulsion.enabled = true;
          
			float playerSpeed = 75f;
			if(EchoServiceLocator.singleton != null && EchoServiceLocator.singleton.PlayerCar != null) {
				playerSpeed = EchoServiceLocator.singleton.PlayerCar.Speed;
			}
			
			//Drive faster than player
			carScript.Speed = playerSpeed * 1.25f;
			m_propulsion.Speed = playerSpeed * 1.25f;

			//Start Turn and Fire Loop
			m_turnAndFireTimer = 0.01f;
		}

		/// <summary>
		/// Shakes the camera with fixed parameters and does not read the command.
		/// </summary>
		private void ShakeCamera(SplineKitPro.SKCmd cmd) {
			EchoServiceLocator.singleton.CameraMgr.StartShake(0.35f,0.5f,0.025f,0f);
		}

		/// <summary>
		/// Picks one pattern at random, with the integer Random.Range excluding its upper bound so
		/// the index runs 0 to Length-1, then spawns one cone per locator, each lobbed from the
		/// start locator to that locator after the locator's own delay. The cone count is added
		/// after the loop.
		/// </summary>
		private void DropCones () {
			if(m_conePrefab != null) {
				//Determine Pattern
				int attackPattern = UnityEngine.Random.Range(0,m_conePatterns.Length);
				for(int i = 0; i < m_conePatterns[attackPattern].ConeLocators.Length; i++) {
					GameObject cone = Instantiate(m_conePrefab);
					StaticProjectile static_projectile = cone.GetComponent<StaticProjectile>();
			        static_projectile.Car = m_carScript;
					SplineKitPro.SKLobGenerator lobGenerator = cone.GetComponent<SplineKitPro.SKLobGenerator>();
					SplineKitPro.SKLobPath lobPath = lobGenerator.LobPaths[0];
					lobPath.StartLocator = m_coneStartLoc;
					lobPath.EndLocators.Add(m_conePatterns[attackPattern].ConeLocators[i].gameObject);
					lobGenerator.Delay = m_conePatterns[attackPattern].ConeLocators[i].Delay;
					// Each path moves forward at the player's current speed.
					lobGenerator.SplineVelocity = Vector3.forward * EchoServiceLocator.singleton.PlayerCar.Speed;
					lobGenerator.DestroyPathsOnComplete = true;
					lobGenerator.GenerateLob(false, false, false);
					lobGenerator.EnableRender(false);
				}
				m_outstandingCones += m_conePatterns[attackPattern].ConeLocators.Length;
			}
		}

		/// <summary>
		/// Each kDropConeComplete signal counts one cone down, whatever object it carries; at zero
		/// the doors close, forced centering ends and the next drop countdown restarts from the
		/// current damage state.
		/// </summary>
		private void OnDropConeComplete(GameObject go) {
			m_outstandingCones--;
			//Once all protectile have been dropped
			if(m_outstandingCones == 0) {
				m_droppingCones = false;
				//Close the back doors
				m_startedOpenningDoors = false;
				m_aiNavBrain.ForceToCenter = false;
				m_animator.SetTrigger("BackDoorClose");
				
				//Start new timer
				m_dropConeTimer = UnityEngine.Random.Range(m_currDamageState.DropConeInterval.x,m_currDamageState.DropConeInterval.y);
			}
		}

		//Ai Events
		public void OnRearDoorsOpen() {
			//Boom Boom Boom
			DropCones();
		}

		/// <summary>
		/// Acts only after Update asked for the backward turn; for example, HoldTurnInterval
		/// (20,20) with RocketFireInterval (2,3) gives 20 seconds of side fire, with the first
		/// volley after 2 to 3 seconds, and the boss drops its shield and can be damaged.
		/// </summary>
		public void OnFaceBackwardComplete() {
			if(m_faceBackward == true) {
				float playerSpeed = 75f;
				if(EchoServiceLocator.singleton != null && EchoServiceLocator.singleton.PlayerCar != null) {
					playerSpeed = EchoServiceLocator.singleton.PlayerCar.Speed;
				}

				m_faceBackward = false;

				//Start Hold Turn Timer
				m_holdTurnTimer = UnityEngine.Random.Range(m_currDamageState.HoldTurnInterval.x,m_currDamageState.HoldTurnInterval.y);
				m_rocketFireTimer = UnityEngine.Random.Range(m_currDamageState.RocketFireInterval.x,m_currDamageState.RocketFireInterval.y);
				//Fire Side Thrusters
				m_leftFireManager.AutoFire = true;
				m_rightFireManager.AutoFire = true;
				//Slow down to let the player close the distance
				if(m_needsToCloseDistance == true) {
					// From the second cycle on, this halves the speed, and Update's easing then
					// brings it back up toward the player's.
					m_propulsion.Speed = playerSpeed * 0.5f;	
				}
				//Stop Shield
				m_healthComp.GodMode = false;
				m_shield.SetActive(false);
				m_animator.SetFloat("TopSpinSpeed", 0f);
			}
		}

		/// <summary>
		/// Acts only after Update asked for the forward turn; it restarts the turn-and-fire and
		/// cone countdowns, speeds up to 1.5 times the player's speed, and turns the shield and
		/// GodMode back on for that stretch.
		/// </summary>
		public void OnFaceForwardComplete() {
			if(m_faceForward == true) {
				float playerSpeed = 75f;
				if(EchoServiceLocator.singleton != null && EchoServiceLocator.singleton.PlayerCar != null) {
					playerSpeed = EchoServiceLocator.singleton.PlayerCar.Speed;
				}

				m_faceForward = false;

				//Start Turn and Fire Timer
				m_turnAndFireTimer = UnityEngine.Random.Range(m_currDamageState.TurnAndFireInterval.x,m_currDamageState.TurnAndFireInterval.y);

				m_dropConeTimer = UnityEngine.Random.Range(m_currDamageState.DropConeInterval.x,m_currDamageState.DropConeInterval.y);

				//Drive faster than the player
				m_propulsion.Speed = playerSpeed * 1.5f;

				//Start Shield
				m_needsToCloseDistance = true;
				m_healthComp.GodMode = true;
				m_shield.SetActive(true);
				m_animator.SetFloat("TopSpinSpeed", 0f);
			}
		}

		/// <summary>
		/// Fires all three volley launchers in one call.
		/// </summary>
		public void OnSideMissileOpen() {
			m_rocketFireManager01.Shoot();
			m_rocketFireManager02.Shoot();
			m_rocketFireManager03.Shoot();
		}

		/// <summary>
		/// Ends the volley: the next volley countdown restarts inside the ongoing hold, and the
		/// body spins back until Update's unrotate check passes.
		/// </summary>
		public void OnSideMissileClosed() {
			//Restart Rocket Fire Timer
			m_rocketFireTimer = UnityEngine.Random.Range(m_currDamageState.RocketFireInterval.x,m_currDamageState.RocketFireInterval.y);
			m_rotateForRockets = false;
			m_unrotateForRockets = true;
			m_startedOpenningDoors = false;
			m_animator.SetFloat("TopSpinSpeed", 1f);
		}		

		/// <summary>
		/// Spawns the shockwave only in wave mode, with the boss added to its skip list; the camera
		/// shake and the begin title are signalled in every case.
		/// </summary>
		public void BossLand() {
			//Spawn Shockwave Damage
			if(m_isWave == true && m_shockwavePrefab != null) {
				GameObject shockwave = Instantiate(m_shockwavePrefab, transform.position, m_shockwavePrefab.transform.rotation);
				shockwave.GetComponent<Shockwave>().AddToSkipList(gameObject);
			}

			EchoSignalManager.Instance.EmitSignal<string>("kShakeCamera", "0.35, 0.5, 0.025");
			EchoSignalManager.Instance.EmitSignal("kDisplayBossBeginTitle");

			//Spawn Shockwave VFX
			if(m_bossLandFxPrefab != null) {
				Instantiate(m_bossLandFxPrefab, transform.position, transform.rotation);
			}
		}

		public void BossLandComplete() {
			AiTakeOver();
		}

		/// <summary>
		/// Example with EndsAt values 0.66, 0.33 and 0: a value of 0.5 fails 0.66, passes 0.33 and
		/// picks entry 1, while 0.1 fails the first two, so the loop stops at the last index and
		/// picks entry 2 without testing it.
		/// </summary>
		private void OnHealthChange(float newHealthPct) {
			//Change Damage Config
			int configIndex;
			for(configIndex = 0; configIndex < m_damageStateCfg.Count - 1; configIndex++) {
				if(newHealthPct >= m_damageStateCfg[configIndex].EndsAt) {
					break;
				}
			}

			// Only an actual change of state reloads the cone patterns and enables the new state's
			// effect.
			if(m_damageStateCfg[configIndex] != m_currDamageState) {
				m_currDamageState = m_damageStateCfg[configIndex];
				m_conePatterns = m_currDamageState.ConeLocRoot.GetComponentsInChildren<BossConePattern>();
				if(m_currDamageState.PFX != null) {
					m_currDamageState.PFX.SetActive(true);
				}
			}

			// Fires the heavy rumble once, the first time the value goes under 0.5.
			if(newHealthPct < 0.5f && m_rumbleHeavy == false) {
				m_rumbleHeavy = true;
				m_animator.SetTrigger("RumbleHeavy");
			}
		}

		/// <summary>
		/// Repeat calls do nothing; setting m_inDelayedDeath also switches Update into the
		/// turret-parking branch.
		/// </summary>
		public void HealthWentToZero(string hitByType) {
			if(m_inDelayedDeath == false) {
				//Begin Death Anim
				m_inDelayedDeath = true;
				m_leftFireManager.AutoFire = false;
				m_leftFireManager.ClearDelayedShots();
				m_rightFireManager.AutoFire = false;
				m_rightFireManager.ClearDelayedShots();
				if(m_animator != null) {
					m_animator.SetFloat("TopSpinSpeed", 1f);
				}
				EchoSignalManager.Instance.EmitSignal("kDisplayBossDefeatedTitle");

				// spawn the destroy fx prefab
				if (m_destroyFxPrefab != null) {
					
					// The prefab's own position is used as an offset from the boss.
					m_destroyFx = Instantiate(m_destroyFxPrefab, transform.position + m_destroyFxPrefab.transform.position, m_destroyFxPrefab.transform.rotation);
					// set the speed of the fx to match the boss car
					m_destroyFx.SendMessage("SetSpeed", m_carScript.Speed, SendMessageOptions.DontRequireReceiver);
					
					float duration = 0f;
					SelfDestruct destructComp = m_destroyFx.GetComponent<SelfDestruct>();
					if(destructComp) {
						duration = destructComp.selfdestruct_in;
					}
					else {
						// Without a SelfDestruct component, the effect is removed after its
						// particle duration, or after 1 second when it has no ParticleSystem.
						ParticleSystem destroyFxPS = m_destroyFx.GetComponent<ParticleSystem>();
						duration = (destroyFxPS != null) ? destroyFxPS.duration : 1f;
						VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(m_destroyFx, duration);
					}
				}
			}
		}
	}
}
