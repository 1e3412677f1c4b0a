/*
 * Runs a boss car through a repeating cycle. It drives normally with mines and missiles, turns in
 * along a spline, drives turned around while firing its turret, then turns out along a second
 * spline and returns to normal driving. Timers in Update start each spline phase. While a spline
 * is active, the normal driving components are switched off and the spline animator and
 * SKDemoCarController take over, and LateUpdate can keep the spline copy at a fixed z offset from
 * the player. CreateDust and the two Deactivate methods take an SKCmd and are not called from this
 * class. A damage effect appears below 75% health, and HealthWentToZero shuts the weapons down and
 * spawns a destroy effect.
 */
using UnityEngine;

namespace Echo
{
	public class BossGhostBrain : MonoBehaviour
	{
		/// <summary>
		/// Seconds of normal driving before each turn-in begins.
		/// </summary>
		[SerializeField]
		private float m_turnInInterval = 15;
		/// <summary>
		/// Seconds of turned-around driving before the turn-out spline starts.
		/// </summary>
		[SerializeField]
		private float m_turnOutInterval = 30;
		[SerializeField]
		private GameObject m_body;
		[SerializeField]
		private GameObject m_undercarriage;
		[SerializeField]
		private FireManager m_mineFireManager;
		[SerializeField]
		private FireManager m_missileFireManager;
		[SerializeField]
		private FireManager m_turretFireManager;
		[SerializeField]
		private Transform m_dustLoc;
		[SerializeField]
		private GameObject m_splinePrefab;
		[SerializeField]
		private GameObject m_splinePrefabOut;
		[SerializeField]
		private GameObject m_damagePfxPrefab;
		[SerializeField]
		private GameObject m_destroyFxPrefab;
		Animator m_animator;
		SplineKitPro.SKSplineAnimator m_splineAnim;
				
		/// <summary>
		/// The lane the boss must reach and hold before the turn-in spline takes control.
		/// </summary>
		[SerializeField]		
		int m_splineTargetLane;

		CarScript m_carScript;
		AiNavBrain m_aiNavBrain;
		Propulsion m_propulsion;
		CarVisualDynScript m_carVisDyn;
		AiChaseBehavior m_aiChaseBehaviour;

		SKDemoCarController m_skCarCtrl;
		HealthComp m_healthComp;

		/// <summary>
		/// While the boss is off the spline and closer than this to the player, LateUpdate raises
		/// its target speed.
		/// </summary>
		[SerializeField]
		float m_minDistFromPlayer = 45;

		/// <summary>
		/// Position of the spline prefab in use; LateUpdate uses it as the base when placing the
		/// spline copy.
		/// </summary>
		Vector3 m_splinePrefabPos;

		/// <summary>
		/// Half-second hold in the target lane; it only counts down while the boss is in that lane.
		/// </summary>
		float m_waitForTargetLaneTimer;

		float m_turnInTimer;
		float m_turnOutTimer;

		/// <summary>
		/// While false, LateUpdate drags the spline copy along with the player. It is set false on
		/// turn-in and true on turn-out and by StopSplineMovement.
		/// </summary>
		bool m_stopSplineMovement;
		bool m_damaged;

		bool m_inDelayedDeath = false;

        [SerializeField]
        float m_bankLookAheadScalar = 1f;
        [SerializeField]
        float m_maxBank = 35;
        [SerializeField]
        float m_bankAmplifier = 25;

        /// <summary>
        /// Boss z minus player z, measured when a spline takes over, so the spline copy stays at
        /// the same distance from the player.
        /// </summary>
        float m_playerOffsetZ = -1f;
        
		// Use this for initialization
		void Start()
		{
			m_animator = GetComponent<Animator>();
			m_splineAnim = GetComponent<SplineKitPro.SKSplineAnimator>();
			m_carScript = GetComponent<CarScript>();
			m_aiNavBrain = GetComponent<AiNavBrain>();
			m_propulsion = GetComponent<Propulsion>();
			m_carVisDyn = GetComponent<CarVisualDynScript>();
			m_skCarCtrl = GetComponent<SKDemoCarController>();
			m_aiChaseBehaviour = GetComponent<AiChaseBehavior>();
			m_healthComp = GetComponent<HealthComp>();

			// Both spline-driving components start off, so the boss begins in normal driving, and
			// the turret stays off until the first turn-in ends.
			m_skCarCtrl.enabled = false;
			m_splineAnim.enabled = false;

			m_turretFireManager.enabled = false;

			// m_turnOutTimer is left at zero, so Update counts down the turn-in first.
			m_turnInTimer = m_turnInInterval;
		}
		void OnDestroy()
		{
			EchoSignalManager.Instance.EmitSignal("kScreenWipe");
		}

		void CreateDust(SplineKitPro.SKCmd cmd)
		{
			// The dust is parented to m_dustLoc, reset to its origin there, and removed after 3
			// seconds.
			GameObject dust = Instantiate(cmd.GameObj, m_dustLoc);
			if (dust)
			{
				dust.transform.localPosition = Vector3.zero;
				VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(dust, 3);
			}
		}
		void StopSplineMovement()
		{
			m_stopSplineMovement = true;
		}

		/// <summary>
		/// Prepares the turn-in without handing over control yet: a fresh spline copy is made,
		/// mines and missiles stop, speed rises by 25, and the boss is forced toward the target
		/// lane. Update enables the spline only after the lane has been held for 0.5 seconds.
		/// </summary>
		void ActivateSplineInController()
		{
			m_splineAnim.tVal = 0.0f;
			m_splineAnim.Acceleration = 0;

			m_splineAnim.SplineGameObject = GameObject.Instantiate(m_splinePrefab);
			m_splineAnim.SplineGameObject.transform.position = m_splinePrefab.transform.position;

			m_splinePrefabPos = m_splinePrefab.transform.position;

			m_mineFireManager.enabled = false;
			m_missileFireManager.enabled = false;

			m_waitForTargetLaneTimer = 0.5f;

			m_carScript.Speed += 25;

			m_aiNavBrain.TargetLane = m_splineTargetLane;
			m_aiNavBrain.ForceToLane = m_splineTargetLane;

			m_stopSplineMovement = false;
		}
		/// <summary>
		/// Ends the turn-in by destroying the spline copy, restoring the normal components, facing
		/// the body to 180 degrees, forcing lane 2, starting turret fire and starting the turn-out
		/// countdown.
		/// </summary>
		void DeactivateSplineInController(SplineKitPro.SKCmd cmd)
		{
			VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(m_splineAnim.SplineGameObject, 0);

			m_splineAnim.enabled = false;
			m_aiNavBrain.enabled = true;
			m_carScript.enabled = true;
			m_propulsion.enabled = true;
			m_skCarCtrl.enabled = false;
			m_carVisDyn.enabled = true;
			m_aiChaseBehaviour.enabled = true;

			// Speed is the player's speed, or 75 if there is no player, plus 35 when the boss is
			// within 30 units; a player at 60 with the boss 20 units away gives 95.
			float spd = 75;
			if (EchoServiceLocator.singleton != null && EchoServiceLocator.singleton.PlayerCar != null)
				spd = EchoServiceLocator.singleton.PlayerCar.Speed;
			if (Vector3.Distance(transform.position, EchoServiceLocator.singleton.PlayerCar.transform.position) < 30.0f)
			{
				spd += 35;
			}
			m_carScript.SetTargetSpeed(spd);

			m_carVisDyn.BodyHeading = 180;

			// The undercarriage turns 180 degrees here and again on turn-out, so it is back to its
			// starting facing after each full cycle.
			m_undercarriage.transform.Rotate(transform.up, 180);
			m_aiNavBrain.ForceToLane = 2;

			m_animator.SetTrigger("StartTurretFire");
			m_turretFireManager.enabled = true;

			m_turnOutTimer = m_turnOutInterval;
		}

		/// <summary>
		/// Unlike the turn-in, control passes to the spline at once. The animator starts at the
		/// car's current speed so there is no jump in velocity.
		/// </summary>
		void ActivateSplineOutController()
		{
			m_splineAnim.tVal = 0.0f;
			m_splineAnim.Velocity = m_carScript.Speed;
			m_splineAnim.Acceleration = 0;

			m_splineAnim.SplineGameObject = GameObject.Instantiate(m_splinePrefabOut);
			m_splineAnim.SplineGameObject.transform.position = m_splinePrefabOut.transform.position;
			m_splinePrefabPos = m_splinePrefabOut.transform.position;
			m_mineFireManager.enabled = false;
			m_missileFireManager.enabled = false;

			m_splineAnim.enabled = true;
			m_skCarCtrl.enabled = true;
			m_aiNavBrain.enabled = false;
			m_carScript.enabled = false;
			m_propulsion.enabled = false;
			m_carVisDyn.enabled = false;
			m_aiChaseBehaviour.enabled = false;

			// With this set, LateUpdate leaves the turn-out spline where it is placed below unless
			// delayed death is active.
			m_stopSplineMovement = true;

			m_animator.SetTrigger("StopTurretFire");
			m_turretFireManager.enabled = false;

			m_playerOffsetZ = transform.position.z - EchoServiceLocator.singleton.PlayerCar.transform.position.z;

			// Example: prefab z 10, player z 500 and boss z 480 give an offset of -20 and a spline
			// z of 10 + 500 - 20 = 490.
			m_splineAnim.SplineGameObject.transform.position = new Vector3(m_splinePrefabPos.x, m_splinePrefabPos.y, m_splinePrefabPos.z + EchoServiceLocator.singleton.PlayerCar.transform.position.z+ m_playerOffsetZ);
		}
		void DeactivateSplineOutController(SplineKitPro.SKCmd cmd)
		{
			VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(m_splineAnim.SplineGameObject, 0);

			m_splineAnim.enabled = false;
			m_aiNavBrain.enabled = true;
			m_carScript.enabled = true;
			m_propulsion.enabled = true;
			m_skCarCtrl.enabled = false;
			m_carVisDyn.enabled = true;
			m_aiChaseBehaviour.enabled = true;
			// Mines and missiles come back only here, at the end of a full cycle.
			m_mineFireManager.enabled = true;
			m_missileFireManager.enabled = true;

			float spd = 75;
			if (EchoServiceLocator.singleton != null && EchoServiceLocator.singleton.PlayerCar != null)
				spd = EchoServiceLocator.singleton.PlayerCar.Speed;
			m_carScript.Speed = spd + 15;

			m_carVisDyn.BodyHeading = 0;

			m_undercarriage.transform.Rotate(transform.up, 180);
			m_aiNavBrain.ForceToLane = -1;

			// Restarting the turn-in timer begins the next cycle.
			m_turnInTimer = m_turnInInterval;
		}

		// Update is called once per frame
		void Update()
		{
			if (m_inDelayedDeath)
			{
				return;
			}
			// The 75% check runs every frame until it trips; m_damaged ensures the damage effect
			// is spawned once.
			if (!m_damaged && (m_healthComp.Health / m_healthComp.FullHealth) < 0.75f)
			{
				if (m_damagePfxPrefab != null)
				{
					GameObject pfx = Instantiate(m_damagePfxPrefab, transform);
					pfx.transform.localPosition = m_damagePfxPrefab.transform.localPosition;
				}
				m_damaged = true;
			}
			// The early returns mean only one timer counts per frame, and the lane hold and
			// banking below are skipped while either timer is running.
			if (m_turnInTimer > 0f)
			{
				m_turnInTimer -= Time.deltaTime;
				if (m_turnInTimer <= 0f)
				{
					ActivateSplineInController();
				}
				return;
			}

			if (m_turnOutTimer > 0f)
			{
				m_turnOutTimer -= Time.deltaTime;
				if (m_turnOutTimer <= 0f)
				{
					ActivateSplineOutController();
				}
				return;
			}

			if (m_waitForTargetLaneTimer > 0f)
			{
				// Leaving the target lane pauses this timer without resetting it.
				if (m_aiNavBrain.CurrentLane == m_splineTargetLane)
				{
					m_waitForTargetLaneTimer -= Time.deltaTime;
					if (m_waitForTargetLaneTimer <= 0f)
					{
						m_splineAnim.enabled = true;
						m_skCarCtrl.enabled = true;
						m_aiNavBrain.enabled = false;
						m_carScript.enabled = false;
						m_propulsion.enabled = false;
						m_carVisDyn.enabled = false;
						m_aiChaseBehaviour.enabled = false;

						// This offset is what LateUpdate uses to keep the turn-in spline moving
						// with the player.
						m_playerOffsetZ = transform.position.z - EchoServiceLocator.singleton.PlayerCar.transform.position.z;
					}
				}
			}

			if (m_splineAnim.enabled && m_splineAnim.Velocity != 0)
			{
				Vector3 rot2 = m_body.transform.localRotation.eulerAngles;
				float angle = m_splineAnim.GetBank(m_bankLookAheadScalar, m_bankAmplifier, m_maxBank);
				// The body roll moves 10% of the remaining gap each frame; from 0 toward a bank of
				// 20 it reaches 2, then 3.8.
				float new_angle = Mathf.LerpAngle(rot2.z, angle, 0.1f);
				m_body.transform.localRotation = Quaternion.Euler(rot2.x, rot2.y, new_angle);
			}
		}
		void LateUpdate()
		{
			if (EchoServiceLocator.singleton == null || EchoServiceLocator.singleton.PlayerCar == null)
				return;
			// Off-spline catch-up: with the player at 60, a boss inside m_minDistFromPlayer
			// targets 95.
			if (!m_splineAnim.enabled && Vector3.Distance(transform.position, EchoServiceLocator.singleton.PlayerCar.transform.position) < m_minDistFromPlayer)
			{
				float spd = 75;
				if (EchoServiceLocator.singleton != null && EchoServiceLocator.singleton.PlayerCar != null)
					spd = EchoServiceLocator.singleton.PlayerCar.Speed;
				spd += 35;
				m_carScript.SetTargetSpeed(spd);
			}

			// The spline copy follows the player during the turn-in and also throughout delayed
			// death.
			if (!m_stopSplineMovement || m_inDelayedDeath)
			{
                if (m_splineAnim.SplineGameObject != null)
                {
                    m_splineAnim.SplineGameObject.transform.position = new Vector3(m_splinePrefabPos.x, m_splinePrefabPos.y, m_splinePrefabPos.z + EchoServiceLocator.singleton.PlayerCar.transform.position.z + m_playerOffsetZ);
                }
            }
		}

		/// <summary>
		/// Delayed death handler
		/// </summary>
		/// <param name="hitByType"></param>
		public void HealthWentToZero(string hitByType)
		{
			// Runs once; after the flag is set, Update returns immediately on every later frame.
			if (!m_inDelayedDeath)
			{
				m_inDelayedDeath = true;
				m_aiNavBrain.enabled = false;
				m_mineFireManager.enabled = false;
				m_missileFireManager.enabled = false;
				m_turretFireManager.enabled = false;

                if (m_destroyFxPrefab != null)
                {

                    // The effect's position is the prefab's position added to the boss's, raised
                    // by one, and SendMessage passes it the boss's current speed.
                    Vector3 pfxpos = m_destroyFxPrefab.transform.position + transform.position;
                    pfxpos.y += 1;
                    GameObject obj = Instantiate(m_destroyFxPrefab, pfxpos, m_destroyFxPrefab.transform.rotation);
                    obj.SendMessage("SetSpeed", m_carScript.Speed, SendMessageOptions.DontRequireReceiver);
                    float destroyDelay = 0;
                    SelfDestruct sld = obj.GetComponent<SelfDestruct>();
                    // Exterminate is called only when the effect has no SelfDestruct, using the
                    // particle duration or 1 second.
                    if (sld)
                    {
                        destroyDelay = sld.selfdestruct_in;
                    }
                    else
                    {
                        ParticleSystem ps = obj.GetComponent<ParticleSystem>();
                        if (ps != null)
                            destroyDelay = ps.duration;
                        else
                            destroyDelay = 1f;
                        VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(obj, destroyDelay);
                    }
                }
            }
		}
	}
}
