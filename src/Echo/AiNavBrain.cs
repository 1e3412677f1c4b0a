/*
 * Steers one AI car across a five-lane road, lanes 0 to 4, by joining a per-frame path search with
 * lane-change rules. LateUpdate rebuilds three AiNavGrid occupancy grids and searches each for a
 * route: one grid starts from the target lane and, away from the road edges, one starts a lane to
 * each side. The next Update reads those routes and decides whether to start a lane change by
 * setting m_targetLane and an x steering target, then eases m_steeringCurrent toward that target.
 * FixedUpdate moves the rigidbody to m_steeringCurrent. Lightning stuns, player-bump requests and
 * forced lanes are set from outside and override or pause the normal choice.
 */
using UnityEngine;
using System;

namespace Echo
{   
	public class AiNavBrain : MonoBehaviour {

		/// <summary>
		/// Sets how the path search orders its sideways tries when straight ahead fails:
		/// TrackPlayer turns toward the player's lane, FavorLeft and FavorRight try that side
		/// first, and Random rolls per cell. MaxTypes only bounds the random rolls, which give
		/// values 0 to 3.
		/// </summary>
		public enum RoadCoverage {   
			Random = 0,
			FavorLeft,
			FavorRight,
			TrackPlayer,
			MaxTypes
		};
		private RoadCoverage m_roadCoverage;
		/// <summary>
		/// Start reads this, so for a BossGhost to start in TrackPlayer it must be assigned through
		/// AiCarType before the component is enabled.
		/// </summary>
		private AiChaserSpawnerScript.AiType m_type;
		/// <summary>
		/// Subtracted from 1 and clamped to 0..1 to scale the steering smoothing rate; at 1 or
		/// above the smoothed steering step never changes.
		/// </summary>
		[SerializeField] private float m_slugishness;
		/// <summary>
		/// Narrows the usable lanes to 1..3 instead of 0..4.
		/// </summary>
		[SerializeField] private bool m_center3LanesOnly;

		protected AiNavGrid m_navGrid;
		protected AiNavGrid m_navGridLeft;
		protected AiNavGrid m_navGridRight;
		/// <summary>
		/// Lerp factor per Update toward the desired steering step, before the sluggishness scale
		/// is applied.
		/// </summary>
		protected float m_steeringSmoother = 0.075f;
		protected float m_steeringCurrent;
		protected float m_steeringTarget;
		/// <summary>
		/// Base desired steering step per Update in world x; calculateBlockerScalar's result (0 to
		/// 3) times m_steeringBlockerDelta is added to it.
		/// </summary>
		protected float m_steeringDelta = 0.2f;
		protected float m_steeringBlockerDelta = 0.35f;
		protected int m_currentLane;
		
		protected int m_leftmostLane;
		protected int m_rightmostLane = 4;
		/// <summary>
		/// Most route entries the needToSteer and dontNeedToSteer checks inspect.
		/// </summary>
		protected int m_maxCellLookAhead = 5;
		private bool m_centerBlocked;
		/// <summary>
		/// -1 means no forced lane; any other value makes Update step the car one lane at a time
		/// toward it.
		/// </summary>
		private int m_forceToLane = -1;
		
		protected GameObject m_zapPFX;
		protected GameObject m_stunPFX;
		protected float m_stunTimer;
		protected bool m_stunShouldExplode;
		protected System.Collections.Generic.List<FireManager> m_enabledFireManagers;

		protected bool m_sideSwiped;

		protected int m_targetLane;
		protected float m_smoothedSteeringDelta;
		protected CarScript m_car;
		/// <summary>
		/// Record which side grid prompted the last lane change, so calculateBlockerScalar reads
		/// that grid.
		/// </summary>
		protected bool m_usedLeftGrid;
		protected bool m_usedRightGrid;
		/// <summary>
		/// Per-frame chance, as a fraction, that a car with nothing prompting a change still tries
		/// one; 0.05 gives a 5 percent roll each Update.
		/// </summary>
		public float m_buzziness = 0f;
		/// <summary>
		/// Seconds until the road coverage is re-rolled; Start sets it to zero, so the first Update
		/// re-rolls at once.
		/// </summary>
		private float m_CoverageChangeTimer;

		/// <summary>
		/// Set by BumpPlayerToLeft and BumpPlayerToRight; while set, Update steps toward
		/// m_bumpPlayerTargetLane without the usual clearance test.
		/// </summary>
		private bool m_bumpPlayerLeft;
		private bool m_bumpPlayerRight;
		private int m_bumpPlayerTargetLane;
		
		// Use this for initialization
		void Start () {
			// Only fire managers enabled at this moment are captured, so a stun later toggles just
			// these and never turns on ones that started disabled.
			m_enabledFireManagers = new System.Collections.Generic.List <FireManager> (gameObject.GetComponentsInChildren <FireManager> ()).FindAll (x => x.enabled == true);
			if (m_type == AiChaserSpawnerScript.AiType.BossGhost) {
				m_roadCoverage = RoadCoverage.TrackPlayer;
			} else {
				// The int overload of Range excludes its upper bound, so MaxTypes itself is never
				// picked.
				m_roadCoverage = (RoadCoverage)UnityEngine.Random.Range (0, (int)RoadCoverage.MaxTypes);
			}
			
			m_CoverageChangeTimer = 0f;
			
			m_navGrid = new AiNavGrid ();
			m_navGridLeft = new AiNavGrid ();
			m_navGridRight = new AiNavGrid ();
			
			m_navGrid.AiRoadCoverage = m_roadCoverage;
			m_navGridLeft.AiRoadCoverage = m_roadCoverage;
			m_navGridRight.AiRoadCoverage = m_roadCoverage;
			
			// Steering starts at the current x, so nothing moves sideways until a lane change sets
			// a new target.
			m_steeringCurrent = m_steeringTarget = transform.position.x;
			
			m_car = gameObject.GetComponent<CarScript>();
			m_currentLane = m_targetLane = MathHelper.calculateLane(transform.position.x);
			if (m_center3LanesOnly) {
				m_leftmostLane = 1;
				m_rightmostLane = 3;
			}
		}
		
		public bool CenterBlocked { get { return m_centerBlocked; } }
		
		public int CurrentLane { get { return m_currentLane; } }
		public int TargetLane {
			get {
				return m_targetLane;
			}
			set {
				m_targetLane = value;
			}
		}
		public float SteeringCurrent { get { return m_steeringCurrent; } }
		public AiChaserSpawnerScript.AiType AiCarType {
			get {
				return m_type;
			}
			set {
				m_type = value;
			}
		}
		public int ForceToLane {
			get {
				return m_forceToLane;
			}
			set {
				m_forceToLane = value;
			}
		}
		
		/// <summary>
		/// Rerunning Start rebuilds the grids, coverage, fire-manager list and lane state from the
		/// car's current position whenever it is re-enabled; on first activation both OnEnable and
		/// Unity's Start run it.
		/// </summary>
		void OnEnable() {
			Start();
		}
		
		/// <summary>
		/// Reports the car's removal to the spawner unless it is tagged Player; the two boss brains
		/// pass their HealthComp death delay, others pass zero.
		/// </summary>
		protected virtual void OnDestroy() {
			if (gameObject.CompareTag ("Player")) {
				return;
			}
			
			float deathDelay = 0f;
			if ((GetComponent<BossGhostBrain>() != null) || (GetComponent<BossCreamAiBrain>() != null)) {
				deathDelay = GetComponent<HealthComp>().DeathDelay;
			}
			EchoServiceLocator.singleton.AiSpawner.SmartAiDied (gameObject, deathDelay);
		}
		
		// Update is called once per frame
		protected virtual void Update () {
			// The lane limits are reapplied every frame, so setting m_center3LanesOnly after Start
			// still narrows them.
			if (m_center3LanesOnly) {
				m_leftmostLane = 1;
				m_rightmostLane = 3;
			}
			
			// The lane comes from the body's actual x, which FixedUpdate only moves toward
			// m_steeringCurrent, so it lags the steering value during a change.
			m_currentLane = MathHelper.calculateLane(transform.position.x);
			updateSteeringDeltas();

			updateRoadCoverageFavoring();

			float steerDelta = m_smoothedSteeringDelta;

			CarVisualDynScript visualScript = gameObject.GetComponent<CarVisualDynScript> ();
			if (visualScript) {
				// The visual heading follows the smoothed steering step, so the car leans while
				// moving sideways and straightens as the step decays.
				visualScript.SetNewHeadingValue (steerDelta);
			}

			// Clearing here, before the lane-change logic, ends a bump request once the car
			// reaches the requested lane.
			if (m_currentLane == m_bumpPlayerTargetLane) {
				m_bumpPlayerLeft = false;
				m_bumpPlayerRight = false;
			}

			// A forced lane moves the car one neighboring lane per settled step, and only when the
			// first two rows of that lane are clear.
			if (m_forceToLane != -1) {
				// A lane change is only started once the previous one has settled and the path
				// reached deeper than 6 of the 10 rows ahead, and not while stunned.
				if ((m_currentLane == m_targetLane) && (m_navGrid.GetPathStackDepth() > 6) && (m_stunTimer <= 0)) {
					if (m_forceToLane != -1) { // -1 means random

						if (m_currentLane < m_forceToLane) {
							if (clearToRight( m_currentLane, 2)) {
								initiateRightLaneChange (false, 1);
							}
						} else if (m_currentLane > m_forceToLane) {
							if (clearToLeft(m_currentLane, 2)) {
								initiateLeftLaneChange (false, 1);
							}
						}
					}
				}
			}

			// findPath leaves the depth at 0 when no route exists and at 10 or more when one
			// reaches the last row, because every row adds at least one node, so this test in
			// effect demands a full route; the depth comes from the previous LateUpdate.
			if ((m_currentLane == m_targetLane) && (m_navGrid.GetPathStackDepth() > 6)) {
				if (m_stunTimer <= 0) {
					if (m_forceToLane == -1) { // -1 means random
						// A pending bump overrides clearance and the path. Otherwise the car goes
						// left only when the two nearest rows of the left lane are clear and the
						// main route drifts left of the current lane within five entries; left is
						// tested first, so it wins when both sides qualify.
						if (((m_bumpPlayerLeft) && (m_currentLane != m_bumpPlayerTargetLane)) || (clearToLeft(m_currentLane, 2) && needToSteerLeft(m_navGrid, m_currentLane ))) {
							initiateLeftLaneChange();
						} else if (((m_bumpPlayerRight) && (m_currentLane != m_bumpPlayerTargetLane)) || (clearToRight(m_currentLane, 2) && needToSteerRight(m_navGrid, m_currentLane))) {
							initiateRightLaneChange();
						} else {
							// They just feel like changing lanes with such clear roads...
							if (UnityEngine.Random.Range(0, 100) < (m_buzziness * 100)) {
								bool left = false;
								bool right = false;
								// Voluntary changes need six clear rows in the neighboring lane,
								// and that lane's own route must not swing back past the current
								// lane within five entries; a side grid with no route passes this
								// test.
								if (clearToLeft(m_currentLane, 6) && dontNeedToSteerRight(m_navGridLeft, m_currentLane)) {
									left = true;
								}
								
								if (clearToRight(m_currentLane, 6) && dontNeedToSteerLeft(m_navGridRight, m_currentLane)) {
									right = true;
								}
								
								// FavorLeft and FavorRight coverage also fall through to random
								// steering here; their bias acts only inside the path search.
								if (m_roadCoverage == AiNavBrain.RoadCoverage.TrackPlayer) {
									UpdateTrackPlayerSteering (left, right);
								} else {
									UpdateRandomSteering(left, right);
								}
							}
						}
					} else if (m_forceToLane != -1) {
						if (m_currentLane < m_forceToLane) {
							if (clearToRight (m_currentLane, 2)) {
								initiateRightLaneChange (false, 1);
							}
						} else if (m_currentLane > m_forceToLane) {
							if (clearToLeft(m_currentLane, 2)) {
								initiateLeftLaneChange (false, 1);
							}
						}
					}
				}
			}
			
			// Runs after the lane decisions, so it can overwrite the steering state they set.
			UpdateStayOutOfPlayerSpaceLogic ();
			
			// No new lane change starts while the timer is positive, but steering toward a target
			// chosen before the stun continues.
			if (m_stunTimer > 0) {
				m_stunTimer -= Time.deltaTime;
				if (m_stunTimer <= 0) {
					// On expiry the car either spawns the stun shockwave and is blown up, or gets
					// back the fire managers that HitByLightning disabled.
					if (m_stunShouldExplode) {
						Instantiate(EchoServiceLocator.singleton.StunShockwavePrefab, transform.position, EchoServiceLocator.singleton.StunShockwavePrefab.transform.rotation);
						m_car.BlowUpCar();
						} else {
						for (int i = 0; i < m_enabledFireManagers.Count; i++) {
							m_enabledFireManagers[i].enabled = true;
						}
					}
					
					if (m_stunPFX != null)
						VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate (m_stunPFX);
				}
			}
		}
		
		/// <summary>
		/// When the player is within 2 units along z, an AI car closer than 2 units to the player
		/// in x is pushed straight out to exactly 2 units on its own side, with both steering
		/// values set there so it does not steer back in. Example: 0.5 to the player's right
		/// becomes 2, a move of 1.5. An x difference of exactly zero matches neither push branch.
		/// </summary>
		private void UpdateStayOutOfPlayerSpaceLogic() {
			// Nav Ai should not pass over the player.
			if (gameObject == EchoServiceLocator.singleton.PlayerCar.gameObject) {
				return;
			}
			
			Vector3 playerPosition = EchoServiceLocator.singleton.PlayerCar.transform.position;
			
			if (Mathf.Abs(playerPosition.z - transform.position.z) < 2f) {
				// then we cant pass over/next to player.
				Vector3 myPosition = transform.position;
				float difference = transform.position.x - playerPosition.x;
				float twoLanes = 2;
				
				if (difference < 0 && Mathf.Abs(difference) < twoLanes) {
					// then we are in lane next to player/causing problems, move to the next lane out.
					myPosition.x -= (twoLanes - Mathf.Abs(difference));
					m_steeringCurrent = myPosition.x;
					m_steeringTarget = myPosition.x;
					} else if (difference > 0 && Mathf.Abs(difference) < twoLanes) {
					myPosition.x += (twoLanes - Mathf.Abs(difference));
					m_steeringCurrent = myPosition.x;
					m_steeringTarget = myPosition.x;
				} else if (m_steeringCurrent == m_steeringTarget && m_targetLane != m_currentLane) {
					// then we have stopped short of target lane since player is next to us in all lanes.
					m_targetLane = m_currentLane;
				}
				
				// Written back even when unchanged, setting the transform directly rather than
				// through the rigidbody.
				transform.position = myPosition;
			}
		}
		
		/// <summary>
		/// Every 4 to 7 seconds re-rolls the coverage for all three grids, so TrackPlayer can be
		/// chosen or dropped at random; only a BossGhost keeps the mode set in Start.
		/// </summary>
		private void updateRoadCoverageFavoring () {
			if (m_type == AiChaserSpawnerScript.AiType.BossGhost) {
				// Cream doesnt change favoring like other types.
				return;
			}
			
			m_CoverageChangeTimer -= Time.deltaTime;
			if (m_CoverageChangeTimer <= 0) {
				m_CoverageChangeTimer = UnityEngine.Random.Range(4f, 7f);
				m_roadCoverage = (RoadCoverage)UnityEngine.Random.Range (0, (int)RoadCoverage.MaxTypes);
				m_navGrid.AiRoadCoverage = m_roadCoverage;
				m_navGridLeft.AiRoadCoverage = m_roadCoverage;
				m_navGridRight.AiRoadCoverage = m_roadCoverage;
			}
		}
		
		/// <summary>
		/// Steers one lane toward the player's lane when that side was judged open; when the player
		/// is already in the target lane nothing happens.
		/// </summary>
		private void UpdateTrackPlayerSteering (bool _canGoLeft, bool _canGoRight) {
			// Track Player could cause ai cars to chase right behind player since we didnt 'look to see if we can go right'.
			// could cause ai car to stop and re-evaluate right/left in lane and start back.
			int playerLane = MathHelper.calculateLane (EchoServiceLocator.singleton.PlayerCar.transform.position.x);
			
			if (playerLane > m_targetLane && _canGoRight == true) {
				initiateRightLaneChange(true);
			} else if (playerLane < m_targetLane) {
				if (_canGoLeft == true) {
					initiateLeftLaneChange(true);
				}
			}
		}
		
		/// <summary>
		/// With both sides open, Range(0,100) &gt; 50 picks left for rolls 51..99, so left wins 49
		/// of 100 rolls and right 51.
		/// </summary>
		private void UpdateRandomSteering (bool _canGoLeft, bool _canGoRight) {
			if (_canGoLeft == true && _canGoRight == true) {
				if (UnityEngine.Random.Range(0, 100) > 50) {
					initiateLeftLaneChange(true);
				} else {
					initiateRightLaneChange(true);
				}
			} else if (_canGoLeft == true) {
				initiateLeftLaneChange(true);
			} else if (_canGoRight == true) {
				initiateRightLaneChange(true);
			}
		}
		
		private void FavorLeftSteering (bool _canGoLeft, bool _canGoRight) {
			if (_canGoLeft == true) {
				initiateLeftLaneChange(true);
				}
		}
		
		private void FavorRightSteering (bool _canGoLeft, bool _canGoRight) {
			if (_canGoRight == true) {
				initiateRightLaneChange(true);
			}
		}

		/// <summary>
		/// Queues a one-lane move left, ignored at the leftmost lane; Update starts it once the car
		/// has settled, is not stunned, has a route and no lane is forced, whatever the clearance.
		/// </summary>
		public void BumpPlayerToLeft() {
			if (m_currentLane > m_leftmostLane) {
				m_bumpPlayerLeft = true;
				m_bumpPlayerRight = false;
				m_bumpPlayerTargetLane = m_currentLane - 1;
			}
		}

		public void BumpPlayerToRight() {
			if (m_currentLane < m_rightmostLane) {
				m_bumpPlayerRight = true;
				m_bumpPlayerLeft = false;
				m_bumpPlayerTargetLane = m_currentLane + 1;
			}
		}

		/// <summary>
		/// Sets the new lane and its x center, (lane*10 - 20) feet converted to meters: lane 0 sits
		/// at -20 feet, lane 2 at 0 and lane 4 at +20. The lane range is not checked here.
		/// </summary>
		protected void initiateLeftLaneChange(bool _usedLeftGrid = false, int depth = 1) {
			m_usedLeftGrid = _usedLeftGrid;
			m_usedRightGrid = false;
			
			m_targetLane = m_currentLane - depth;
			
			m_steeringTarget = ( ((m_targetLane * 10f) - 20f) * MathHelper.FeetToMeters);
		}

		/// <summary>
		/// Mirror of initiateLeftLaneChange, moving depth lanes to the right.
		/// </summary>
		protected void initiateRightLaneChange(bool _usedRightGrid = false, int depth = 1) {
			m_usedRightGrid = _usedRightGrid;
			m_usedLeftGrid = false;
			
			m_targetLane = m_currentLane + depth;
			
			m_steeringTarget = ( ((m_targetLane * 10f) - 20f) * MathHelper.FeetToMeters);
		}

		/// <summary>
		/// Finds the first blocked row among rows 0..2 of the current lane, in the grid that
		/// prompted the last change, and returns 3 minus its index: blocked at row 0 gives 3, at
		/// row 2 gives 1, and no block gives 0. Nearer obstacles thus make the car steer faster.
		/// </summary>
		protected float calculateBlockerScalar() {
			AiNavGrid grid = m_navGrid;
			
			if (m_usedLeftGrid) {
				grid = m_navGridLeft;
			} else if (m_usedRightGrid) {
				grid = m_navGridRight;
			}
			
			int depth = 3;
			for (int i = 0; i < 3; i++) {
				if (grid.getNode(m_currentLane, i).getBlocked()) {
					depth = i;
					break;
				}
			}
			
			float blockerDepth = 3 - depth;
			
			return blockerDepth;
		}

		/// <summary>
		/// Moves m_steeringCurrent one smoothed step per Update toward m_steeringTarget and snaps
		/// to it on overshoot. The desired step is m_steeringDelta plus m_steeringBlockerDelta
		/// times the blocker scalar; with a scalar of 3 that is 0.2 + 1.05 = 1.25, and from rest
		/// with no sluggishness the first step is 1.25 × 0.075 ≈ 0.094.
		/// </summary>
		protected void updateSteeringDeltas() {
			float slugishnessMod = Mathf.Clamp((1 - m_slugishness), 0, 1);
			
			float blockerDepth = calculateBlockerScalar();
			
			float depthDelta = 0;

			if (m_steeringTarget < m_steeringCurrent) {
				depthDelta = -m_steeringDelta - m_steeringBlockerDelta * blockerDepth;
				m_smoothedSteeringDelta = Mathf.Lerp (m_smoothedSteeringDelta, depthDelta, m_steeringSmoother * slugishnessMod);
				m_steeringCurrent = m_steeringCurrent + m_smoothedSteeringDelta;
				
				if (m_steeringCurrent < m_steeringTarget) {
					m_steeringCurrent = m_steeringTarget;
					depthDelta = 0;
				}
			} else if (m_steeringTarget > m_steeringCurrent) {
				depthDelta = m_steeringDelta + m_steeringBlockerDelta * blockerDepth;
				m_smoothedSteeringDelta = Mathf.Lerp (m_smoothedSteeringDelta, depthDelta, m_steeringSmoother * slugishnessMod);
				m_steeringCurrent = m_steeringCurrent + m_smoothedSteeringDelta;
				
				if (m_steeringCurrent > m_steeringTarget) {
					m_steeringCurrent = m_steeringTarget;
					depthDelta = 0;
				}
			} else {
				// Once on target, the step shrinks by 20 percent of what remains each Update,
				// easing the visual heading back to straight.
				m_smoothedSteeringDelta = Mathf.Lerp(m_smoothedSteeringDelta, 0f, 0.2f);
			}
			
			// When the steering value has arrived, the target lane is set to the lane measured
			// from the body, which lets Update's settled test pass again.
			if (m_currentLane != m_targetLane && m_steeringTarget == m_steeringCurrent) {
				m_targetLane = m_currentLane;
			}
		}

		/// <summary>
		/// True when a lane exists to the left within the allowed range and its first _depth rows
		/// in the main grid are free. Any blocked cell stops other car types, while a BossGhost
		/// drives through cells held by Fodder-tagged objects.
		/// </summary>
		protected bool clearToLeft(int _lane, int _depth) {
			bool canGoLeft = true;
			
			if (_lane <= m_leftmostLane) {
				canGoLeft = false;
			} else {
				for (int z = 0; z < _depth; z++) {
					AiNavNode node = m_navGrid.getNode(_lane - 1, z);
					if (node.getBlocked()) {
						if ( (node.getBlocker() && !node.getBlocker().CompareTag("Fodder")) || m_type != AiChaserSpawnerScript.AiType.BossGhost) {
							canGoLeft = false;
						}
					}
				}
			}
			
			return canGoLeft;
		}

		/// <summary>
		/// Mirror of clearToLeft for the lane to the right.
		/// </summary>
		protected bool clearToRight(int _lane, int _depth) {
			bool canGoRight = true;
			
			if (_lane >= m_rightmostLane) {
				canGoRight = false;
			} else {
				for (int z = 0; z < _depth; z++) {
					AiNavNode node = m_navGrid.getNode(_lane + 1, z);
					if (node.getBlocked()) {
						if ( (node.getBlocker() && !node.getBlocker().CompareTag("Fodder")) || m_type != AiChaserSpawnerScript.AiType.BossGhost) {
							canGoRight = false;
						}
					}
				}
			}
			
			return canGoRight;
		}

		/// <summary>
		/// Checks the first min(m_maxCellLookAhead, route depth) route entries for any cell right
		/// of _lane; an empty route returns false.
		/// </summary>
		protected bool needToSteerRight(AiNavGrid _navGrid, int _lane) {
			int depth = _navGrid.GetPathStackDepth ();
			int lookAheadDepth = m_maxCellLookAhead;
			
			if (lookAheadDepth > depth) {
				lookAheadDepth = depth;
			}
			for (int i = 0; i < lookAheadDepth; i++) {
				if (_navGrid.getPathX(i) > _lane) {
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// Mirror of needToSteerRight, looking for any cell left of _lane.
		/// </summary>
		protected bool needToSteerLeft(AiNavGrid _navGrid, int _lane) {
			int depth = _navGrid.GetPathStackDepth ();
			int lookAheadDepth = m_maxCellLookAhead;
			
			if (lookAheadDepth > depth) {
				lookAheadDepth = depth;
			}
			for (int i = 0; i < lookAheadDepth; i++) {
				if (_navGrid.getPathX (i) < _lane) {
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// Negation of needToSteerRight for the same inputs, so an empty route returns true.
		/// </summary>
		protected bool dontNeedToSteerRight(AiNavGrid _navGrid, int _lane) {
			int depth = _navGrid.GetPathStackDepth ();
			int lookAheadDepth = m_maxCellLookAhead;
			
			if (lookAheadDepth > depth) {
				lookAheadDepth = depth;
			}
			for (int i = 0; i < lookAheadDepth; i++) {
				if (_navGrid.getPathX(i) > _lane) {
					return false;
				}
			}
			
			return true;
		}

		/// <summary>
		/// Negation of needToSteerLeft for the same inputs, so an empty route returns true.
		/// </summary>
		protected bool dontNeedToSteerLeft (AiNavGrid _navGrid, int _lane) {
			int depth = _navGrid.GetPathStackDepth ();
			int lookAheadDepth = m_maxCellLookAhead;

			if (lookAheadDepth > depth) {
				lookAheadDepth = depth;
			}

			for (int i = 0; i < lookAheadDepth; i++) {
				if (_navGrid.getPathX(i) < _lane) {
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Arms the side-swipe damage applied in OnCollisionEnter until it is set false again.
		/// </summary>
		public void SetSideSwipedFlag(bool _val) {
			m_sideSwiped = _val;
		}
		
		/// <summary>
		/// Each physics step keeps only the vertical part of the velocity and moves x directly. The
		/// gap to m_steeringCurrent is scaled by fixedDeltaTime / .03333, so a step of 0.02 covers
		/// 60 percent of the gap. x is then clamped to ±22 feet in meters (±20 for Behemoth), and y
		/// is forced to 0.
		/// </summary>
		void FixedUpdate () {
			Rigidbody rBody = gameObject.GetComponent<Rigidbody> ();
			rBody.velocity = new Vector3(0, rBody.velocity.y, 0);
			
			Vector3 moveDelta = new Vector3(m_steeringCurrent - rBody.position.x, 0, 0);
			// (moveDelta / Time.fixedDeltaTime = velocity) * Time.deltaTime = amount we want to move this current frame.
			rBody.position = rBody.position + (moveDelta * Time.fixedDeltaTime / .03333f );

			float maxDesiredX = 22;

			if (m_type == AiChaserSpawnerScript.AiType.Behemoth) {
				maxDesiredX = 20; // slightly bigger
			}
					                     
			rBody.position = new Vector3(Mathf.Clamp (rBody.position.x, -maxDesiredX * MathHelper.FeetToMeters, maxDesiredX * MathHelper.FeetToMeters), 0, rBody.position.z);
		}
		
		/// <summary>
		/// Runs after movement, so the next Update sees grids built from this frame's positions.
		/// Each grid is reset by init before populateGrid and findPath; a side grid skipped at its
		/// road edge keeps its previous cells and route.
		/// </summary>
		void LateUpdate () {
			m_navGrid.init (m_leftmostLane, m_rightmostLane);
			m_navGrid.populateGrid (gameObject, m_targetLane);
			m_navGrid.findPath ();

			int currentLane = MathHelper.calculateLane(transform.position.x);
			
			if (currentLane > m_leftmostLane) {
				m_navGridLeft.init (m_leftmostLane, m_rightmostLane);
				m_navGridLeft.populateGrid (gameObject, m_targetLane, true, false);
				m_navGridLeft.findPath ();
			}

			if (currentLane < m_rightmostLane) {
				m_navGridRight.init (m_leftmostLane, m_rightmostLane);
				m_navGridRight.populateGrid (gameObject, m_targetLane, false, true);
				m_navGridRight.findPath ();
			}
		}
		
		/// <summary>
		/// Each collision with a Fodder-tagged object while the side-swipe flag is set costs this
		/// car 30 damage, with its own car given as the source.
		/// </summary>
		public void OnCollisionEnter(Collision _collision) {
			// AI CARS - 'Walls' were too strong for fodder cars.  Cheat by not letting the car move/exist after it hits a wall to the side...
			if (_collision.gameObject.CompareTag ("Fodder") && m_sideSwiped) {
				#region SideSwiped AI hack fix..
				HealthComp health = gameObject.GetComponent<HealthComp>();
				if (health) {
					health.TakeDamage(30f, _collision, m_car.gameObject, "Fodder");
				}
				#endregion
			}
		}
		
		/// <summary>
		/// Any trigger whose parent carries a RoadTileScript sets CenterBlocked from that tile's
		/// restriction; the flag keeps its value until the next such tile.
		/// </summary>
		public void OnTriggerEnter(Collider _other) {
			GameObject parentObject = null;
			if(_other.gameObject.transform.parent) {
				parentObject = _other.gameObject.transform.parent.gameObject;
			}
			if(parentObject) {
				RoadTileScript tile = parentObject.GetComponent<RoadTileScript>();
				if(tile) {
					if(tile.MyLaneRestriction==RoadTileScript.LaneRestriction.CenterBlocked) {
						m_centerBlocked = true;
					} else {
						m_centerBlocked = false;
					}
				}
			}
		}
		/// <summary>
		/// Each effect is spawned only while its reference is null and is parented to the car at
		/// the prefab's local offset. A positive stunTime restarts the stun timer and disables the
		/// fire managers captured in Start. The explode flag is overwritten on every hit, including
		/// one that arrives during a running stun.
		/// </summary>
		public void HitByLightning(GameObject zapPFXPrefab, GameObject stunPFXPrefab, float stunTime, bool explode) {
			m_stunShouldExplode = explode;
			if (m_zapPFX == null && zapPFXPrefab != null) {
				m_zapPFX = Instantiate(zapPFXPrefab);
				m_zapPFX.transform.SetParent(transform);
				m_zapPFX.transform.localPosition = zapPFXPrefab.transform.localPosition;
				m_zapPFX.transform.localRotation = Quaternion.identity;
			}
			if (stunTime > 0) {
				m_stunTimer = stunTime;
				if (m_stunPFX == null && stunPFXPrefab != null) {
					m_stunPFX = Instantiate(stunPFXPrefab);
					m_stunPFX.transform.SetParent(transform);
					m_stunPFX.transform.localPosition = stunPFXPrefab.transform.localPosition;
					m_stunPFX.transform.localRotation = Quaternion.identity;
				}
				
				for (int i = 0; i < m_enabledFireManagers.Count; i++) {
					m_enabledFireManagers[i].enabled = false;
				}
			}
		}
		
		/// <summary>
		/// Removes only the zap effect; Update removes the stun effect when the timer ends.
		/// </summary>
		public void LightningDone() {
			if (m_zapPFX != null) {
				VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate (m_zapPFX);
			}
		}
	}
}
