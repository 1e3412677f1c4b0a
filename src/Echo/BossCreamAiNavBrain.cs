/*
 * Steers the boss between lanes. Every m_decisionInterval seconds it picks a side: away from the
 * player after a large enough hit since the last decision, and toward the player otherwise. Update
 * turns that wish into at most one lane change, and ForceToCenter, which the boss brain sets
 * during cone drops, overrides the wish. After HealthWentToZero no new decisions are made, but
 * steering and centering continue.
 */
using UnityEngine;

namespace Echo
{
	public class BossCreamAiNavBrain : AiNavBrain
	{
		/// <summary>
		/// Public and shared: the boss brain compares CurrentLane with it to open the cone doors.
		/// </summary>
		public static int kCenterLane = 2;

		[SerializeField] private float m_decisionInterval = 5f;
		[SerializeField] private float m_damageDecisionPct = 0.15f;
		private bool m_forceToCenter = false;

		public bool ForceToCenter { get { return m_forceToCenter; } set { m_forceToCenter = value; } }
		private HealthComp m_healthComp = null;
		private float m_decisionTimer = 0f;
		private float m_prevDecisionHealth = 0f;
		private bool m_wantsToGoRight = false;
		private bool m_wantsToGoLeft = false;
		private bool m_decisionIsAvoid = false;
		private bool m_inDelayedDeath = false;

		void Start() {
			m_healthComp = GetComponent<HealthComp>();
			m_decisionTimer = m_decisionInterval;
			m_prevDecisionHealth = m_healthComp.Health;
		}

		/// <summary>
		/// Example: with FullHealth 1000, health of 800 at the last decision and 650 now gives 150
		/// damage, which is 0.15 of full and meets the default threshold, so the boss heads away;
		/// less damage or none heads toward the player.
		/// </summary>
		void UpdateDecisions() {
			m_decisionTimer -= Time.deltaTime;
			if(m_decisionTimer <= 0f) {
				m_decisionIsAvoid = false;
				m_wantsToGoRight = false;
				m_wantsToGoLeft = false;
				//Determine if we should move to the right or left
				Vector3 vecTowardPlayer = EchoServiceLocator.singleton.PlayerCar.gameObject.transform.position - transform.position;
				vecTowardPlayer.Normalize();
				// A positive dot product with the boss's right axis means the player is on its
				// right.
				bool playerIsOnRight = Vector3.Dot(transform.right, vecTowardPlayer) > 0f;
				//If we just took damage, move away
				float damageDealt = m_prevDecisionHealth - m_healthComp.Health;
				if(damageDealt > 0f) {
					float pct = damageDealt / m_healthComp.FullHealth;
					if(pct >= m_damageDecisionPct) {
						//Move Away from Player
						if(playerIsOnRight) {
							m_wantsToGoLeft = true;
						} else {
							m_wantsToGoRight = true;
						}	
						m_decisionIsAvoid = true;
					}
				}
				//Otherwise, move toward player
				if(m_wantsToGoLeft == false && m_wantsToGoRight == false) {
					if(playerIsOnRight) {
						m_wantsToGoRight = true;
					} else {
						m_wantsToGoLeft = true;
					}
				}
				
				//Reset Timers
				m_decisionTimer = m_decisionInterval;
				m_prevDecisionHealth = m_healthComp.Health;
			}
		}

		protected override void Update ()
		{
			if(m_inDelayedDeath == false) {
				UpdateDecisions();
			}

			m_currentLane = MathHelper.calculateLane(transform.position.x);
			updateSteeringDeltas();

			float steeringValue = m_smoothedSteeringDelta;

			CarVisualDynScript dyn = gameObject.GetComponent<CarVisualDynScript>();
			if(dyn) {
				dyn.SetNewHeadingValue(steeringValue);
			}
				
			// Snaps the rotation straight once forced centering has reached the center lane.
			if(m_forceToCenter == true && m_currentLane == kCenterLane) {
				transform.rotation = Quaternion.identity;
			}

			// Lane changes start only while the current lane equals the target lane and the nav
			// path stack is deeper than 6.
			if(m_currentLane == m_targetLane && m_navGrid.GetPathStackDepth() > 6) {
				if(m_forceToCenter == true) {
					if(m_currentLane < kCenterLane) {
						if (clearToRight(m_currentLane,2)) {
							initiateRightLaneChange(false,1);
						}
					} else if(m_currentLane > kCenterLane) {
						if (clearToLeft(m_currentLane,2)) {
							initiateLeftLaneChange(false,1);
						}
					}
				} else if(m_wantsToGoLeft == true) {
					if(clearToLeft(m_currentLane,2)) {
						// An avoid move passes 2 instead of 1 when the lane beyond is also clear,
						// and it tries the other side if the chosen side is blocked; an approach
						// keeps its wish until the side clears or the next decision resets it.
						if(m_decisionIsAvoid == true && clearToLeft(m_currentLane-1,2)) {
							initiateLeftLaneChange(false,2);
						} else {
							initiateLeftLaneChange(false,1);
						}
						// Cleared so one decision starts at most one lane change.
						m_wantsToGoLeft = false;
					} else if(m_decisionIsAvoid == true && clearToRight(m_currentLane,2)) {
						if(clearToRight(m_currentLane+1,2)) {
							initiateRightLaneChange(false,2);
						} else {
							initiateRightLaneChange(false,1);
						}
						m_wantsToGoLeft = false;
					}
				} else if(m_wantsToGoRight == true) {
					if(clearToRight(m_currentLane,2)) {
						if(m_decisionIsAvoid == true && clearToRight(m_currentLane+1,2)) {
							initiateRightLaneChange(false,2);
						} else {
							initiateRightLaneChange(false,1);
						}
						m_wantsToGoRight = false;
					} else if(m_decisionIsAvoid == true && clearToLeft(m_currentLane,2)) {
						if(clearToLeft(m_currentLane-1,2)) {
							initiateLeftLaneChange(false,2);
						} else {
							initiateLeftLaneChange(false,1);
						}
						m_wantsToGoRight = false;
					}
				}
			}
		}

		public void HealthWentToZero(string hitByType) {
			m_inDelayedDeath = true;
			m_wantsToGoLeft = false;
			m_wantsToGoRight = false;
		}	
	}
}
