/*
 * Holds a 5-lane by 10-row occupancy grid of the road ahead of one AI car, each row 20 feet long
 * and counted from the car's own z, and finds a route through it. Each frame the owner calls init
 * to clear the cells and wire neighbors within the lane limits, then populateGrid to pick the
 * start cell and mark cells taken by traffic, hazards, blocked road tiles and the player, then
 * findPath. findPath runs the depth-first search in AiNavNode and leaves the route in a stack,
 * whose length and lane values AiNavBrain reads.
 */
using UnityEngine;

namespace Echo
{   
	public class AiNavGrid {
		public static int AiNavGridXSize = 5;
		public static int AiNavGridZSize = 10;
		
		private AiNavBrain.RoadCoverage m_coverage;
		/// <summary>
		/// Route stack, sized for every cell; AiNavNode.traverse pushes and pops it.
		/// </summary>
		private AiNavNode[] m_pathArray = new AiNavNode[AiNavGridZSize * AiNavGridXSize];
		private int m_numNodesInPath;
		private AiNavNode m_startNode;
		private AiNavNode[,] m_grid = new AiNavNode[AiNavGridXSize, AiNavGridZSize];
		/// <summary>
		/// The car's z in feet, truncated, so rows are measured from the car.
		/// </summary>
		private int m_zStart;
		private GameObject m_smartAi;
		private int m_leftmostLane;
		private int m_rightmostLane;
		
		public AiNavGrid() {
			for (int x = 0; x < AiNavGridXSize; x++) {
				for (int z = 0; z < AiNavGridZSize; z++) {
					m_grid[x, z] = new AiNavNode();
				}
			}
		}
		
		public AiNavBrain.RoadCoverage AiRoadCoverage {
			get {
				return m_coverage;
			}
			set {
				m_coverage = value;
			}
		}
		public int LeftmostLane { get { return m_leftmostLane; } }
		public int RightmostLane { get { return m_rightmostLane; } }
	  
		public void init(int _leftmostLane, int _rightmostLane) {
			m_startNode = null;
			m_leftmostLane = _leftmostLane;
			m_rightmostLane = _rightmostLane;
			
			for (int x = 0; x < AiNavGridXSize; x++) {
				for (int z = 0; z < AiNavGridZSize; z++) {
					m_grid[x, z].init (this, x, z);
				}
			}
		}
		
		public GameObject GetSmartAI() {
			return m_smartAi;
		}
		
		/// <summary>
		/// Number of route entries: 0 after a failed search, at least 10 after a successful one.
		/// </summary>
		public int GetPathStackDepth() {
			return m_numNodesInPath;
		}
		
		public AiNavNode getNode(int _x, int _z) {
			return m_grid[_x, _z];
		}
		
		public AiNavNode getStartNode() {
			return m_startNode;
		}
		
		/// <summary>
		/// No capacity check is made; the array holds 50 entries.
		/// </summary>
		public void pushPathNode(AiNavNode _node) {
			m_pathArray[m_numNodesInPath++] = _node;
		}

		/// <summary>
		/// Returns null when the stack is empty.
		/// </summary>
		public AiNavNode popPathNode() {
			AiNavNode node = null;
			
			if (m_numNodesInPath > 0) {
				m_numNodesInPath--;
				node = m_pathArray[m_numNodesInPath];
			}

			return node;
		}
		
		/// <summary>
		/// Valid only for _index below GetPathStackDepth; entry 0 is the start cell.
		/// </summary>
		public float getPathX(int _index) {
			return m_pathArray[_index].getX ();
		}
		
		public GameObject getPathBlocker(int _index) {
			return m_pathArray[_index].getBlocker ();
		}
	  
		/// <summary>
		/// The start cell is row 0 of the target lane, or one lane over for a side grid. A side
		/// grid whose target lane is already at that edge gets no start cell, so findPath yields an
		/// empty route.
		/// </summary>
		public void populateGrid(GameObject _smartAi, int _targetLane, bool _leftGrid = false, bool _rightGrid = false) {
			m_smartAi = _smartAi;
			
			int initialLane = _targetLane;
			
			m_startNode = null;
			if (_leftGrid && initialLane > m_leftmostLane) {
				m_startNode = m_grid [initialLane - 1, 0];
			} else if (_rightGrid && initialLane < m_rightmostLane) {
				m_startNode = m_grid [initialLane + 1, 0];
			} else if (! _leftGrid && !_rightGrid) {
				m_startNode = m_grid [initialLane, 0];
			}
			
			m_zStart = (int)(m_smartAi.transform.position.z / MathHelper.FeetToMeters);

			if (EchoServiceLocator.singleton.FodderSpawner) {
				System.Collections.Generic.List<CarScript> allFodder = EchoServiceLocator.singleton.FodderSpawner.FodderCars;
				foreach (CarScript fodderCar in allFodder) {
					if (fodderCar.Tumbling == false && EchoServiceLocator.singleton.PoolableManager.IsObjectPooledAndInactive(fodderCar.gameObject) == false) {
						addEvalInteractive (fodderCar.gameObject, 0);
					}
				}
				
				System.Collections.Generic.List<GameObject> allHazards = EchoServiceLocator.singleton.FodderSpawner.StaticHazards;
				foreach (GameObject hazard in allHazards) {
					// A hazard fills four rows, from one behind its own row to two ahead.
					addEvalInteractive (hazard, -1);
					addEvalInteractive (hazard, 0);
					addEvalInteractive (hazard, 1);
					addEvalInteractive (hazard, 2);
				}
				
				System.Collections.Generic.List<GameObject> allBlocks = EchoServiceLocator.singleton.LaneBuilder.Blocks;
				foreach (GameObject go in allBlocks) {
					RoadTileScript tile = go.GetComponent<RoadTileScript>();
					if (tile.MyLaneRestriction == RoadTileScript.LaneRestriction.CenterBlocked) {
						// A center-blocked tile fills a run of rows from its own row forward.
						int depth = (int)(150 / MathHelper.FeetToMeters / 20f);
						for (int i = 0; i < depth; i++) {
							addEvalInteractive(go, i);
						}
					}
				}
			}
			GameObject player = EchoServiceLocator.singleton.PlayerCar.gameObject;
			// The player is added unless this grid belongs to the player's own car.
			if (player && player != _smartAi) {
				addEvalInteractive (player, 0);
			}
		}
		
		public void findPath() {
			// Resetting first means a missing start node leaves an empty route.
			m_numNodesInPath = 0;
			
			if (m_startNode != null) {
				m_startNode.traverse (AiNavSide.NavBottom);
			}
		}
		
		public void madeItToEnd() {
		}
		
		/// <summary>
		/// Row = floor((z in feet - m_zStart) / 20) + offset, so an object 45 feet ahead lands in
		/// row 2. Cells outside the 5 by 10 grid, including those behind the car, are ignored, and
		/// a later object overwrites the recorded blocker.
		/// </summary>
		public void addEvalInteractive(GameObject _interactive, int _zOffset = 0) {
			Vector3 position = _interactive.transform.position;
			int x = MathHelper.calculateLane (position.x);
			int z = (int)Mathf.Floor((_interactive.transform.position.z / MathHelper.FeetToMeters - m_zStart)/20f );
			z = z + _zOffset;
			
			if (x >= 0 && x < AiNavGridXSize && z >= 0 && z < AiNavGridZSize) {
				m_grid[x, z].setBlocked(true, _interactive);
			}
		}
	}
}
