/*
 * Represents one cell of an AiNavGrid and runs the route search through it. init clears the
 * blocked mark and links the cell to its neighbors inside the grid's lane limits and rows.
 * traverse then walks recursively from the start cell, trying straight ahead first and then
 * sideways in an order set by the grid's road coverage. Each open cell it enters pushes itself
 * onto the grid's route stack and pops itself when no continuation works, so after a search the
 * stack holds exactly the found route.
 */
using UnityEngine;
using System;

namespace Echo
{   
	public class AiNavNode {
		private bool m_topOpen;
		private bool m_leftOpen;
		private bool m_rightOpen;
		private bool m_bottomOpen;
		
		private bool m_blocked;
		private GameObject m_blockerObj;
		
		private AiNavNode m_topNode;
		private AiNavNode m_leftNode;
		private AiNavNode m_rightNode;
		private AiNavNode m_bottomNode;
		private int m_x;
		private int m_z;
		
		private AiNavGrid m_grid;
		
		public AiNavNode() {
		}
		
		public void init(AiNavGrid _grid, int _x, int _z) {
			m_blocked = false;
			m_blockerObj = null;
			m_grid = _grid;
			m_x = _x;
			m_z = _z;
			
			m_topOpen = m_leftOpen = m_rightOpen = m_bottomOpen = false;
			m_topNode = m_leftNode = m_rightNode = m_bottomNode = null;
			
			if (m_x > m_grid.LeftmostLane) {
				m_leftNode = _grid.getNode(m_x - 1, m_z);
				m_leftOpen = true;
			}
			
			if (m_x < m_grid.RightmostLane) {
				m_rightNode = _grid.getNode(m_x + 1, m_z);
				m_rightOpen = true;
			}
			
			if (m_z > 0) {
				m_bottomNode = _grid.getNode(m_x, m_z - 1);
				m_bottomOpen = true;
			}
			
			if (m_z < AiNavGrid.AiNavGridZSize - 1) {
				m_topNode = _grid.getNode(m_x, m_z + 1);
				m_topOpen = true;
			}
		}
		
		/// <summary>
		/// Returns true once an unblocked cell in the last row is reached. Entering a cell closes
		/// the side it was entered from, and the closure lasts until the next init, so a sideways
		/// step cannot bounce straight back. Preference 1 tries right first; any other value tries
		/// left first. Under TrackPlayer, a cell right of the player's lane tries left first.
		/// </summary>
		public bool traverse(AiNavSide _fromSide) {
			bool didIwork = false;
			
			if (m_blocked == false) {
				m_grid.pushPathNode(this);
				
				if (m_z < AiNavGrid.AiNavGridZSize - 1) {
					if (_fromSide == AiNavSide.NavLeft) {
						m_leftOpen = false;
					} else if (_fromSide == AiNavSide.NavRight) {
						m_rightOpen = false;
					}
					
					if (m_topOpen) {
						didIwork = m_topNode.traverse(AiNavSide.NavBottom);
					}
					
					if (didIwork == false) {
						
						int preference = -1;
						
						if (m_grid.AiRoadCoverage == AiNavBrain.RoadCoverage.TrackPlayer) {
							float playerX = EchoServiceLocator.singleton.PlayerCar.gameObject.transform.position.x;
							int playerLane = MathHelper.calculateLane(playerX);
							if (m_x > playerLane) {
								preference = 0;
							} else {
								preference = 1;
							}
						} else if (m_grid.AiRoadCoverage == AiNavBrain.RoadCoverage.Random) {
							if (UnityEngine.Random.Range(0, 100) < 50) {
								preference = 0;
							} else {
								preference = 1;
							}
						} else if (m_grid.AiRoadCoverage == AiNavBrain.RoadCoverage.FavorLeft) {
							preference = 0;
						} else if (m_grid.AiRoadCoverage == AiNavBrain.RoadCoverage.FavorRight) {
							preference = 1;
						}
						
						if (preference == 1) {
							
							if (m_rightOpen) {
								didIwork = m_rightNode.traverse(AiNavSide.NavLeft);
							}
							
							if (didIwork == false) {
								if (m_leftOpen) {
									didIwork = m_leftNode.traverse(AiNavSide.NavRight);
								}							
							}
							
						} else {
							if (m_leftOpen) {
								didIwork = m_leftNode.traverse(AiNavSide.NavRight);
							}
							
							if (didIwork == false) {
								if (m_rightOpen) {
									didIwork = m_rightNode.traverse(AiNavSide.NavLeft);
								}
							}
						}
					}
					
					if (didIwork) {
						return true;
					}
					
					m_grid.popPathNode();
				} else {
					m_grid.madeItToEnd();
					return true;
				}
			}
			return false;
		}
		
		public void print() {
		}

		public bool getBlocked() {
			return m_blocked;
		}
		
		public GameObject getBlocker() {
			return m_blockerObj;
		}

		/// <summary>
		/// Records the last object to claim the cell; init clears both the flag and the blocker.
		/// </summary>
		public void setBlocked(bool _val, GameObject _blocker) {
			m_blocked = _val;
			m_blockerObj = _blocker;
		}
		
		public int getX() {
			return m_x;
		}
	}
}
