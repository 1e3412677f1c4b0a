/*
 * Holds EnemyKillNode markers and kills them in list order; InitChildren resets every node, sets
 * this group's visibility and restarts the order, and KillNextChild returns true once the last
 * node is marked.
 */
using UnityEngine;
using System;
using System.Collections.Generic; 

public class EnemyKillParent : MonoBehaviour
{
	public List<EnemyKillNode> m_nodes = new List<EnemyKillNode>();

	private int m_nextDeadChild;
	
	private void Start()
	{
		InitChildren(true);
	}

	public void InitChildren( bool _active )
	{
		for( int i = 0 ; i < m_nodes.Count ; i++ )
		{
			m_nodes[i].InitEnemyNode();
		}
		gameObject.SetActive(_active);
		m_nextDeadChild = 0;
	}

	public bool KillNextChild()
	{
		if( m_nextDeadChild < m_nodes.Count )
		{
			m_nodes[m_nextDeadChild++].Kill();
		}

		return ( m_nextDeadChild == m_nodes.Count );
	}
}
