/*
 * Tracks enemy kills on a list of EnemyKillParent groups, showing only the group chosen by the
 * level's enemy count. Start subscribes to kPlayerDestroyedObj, hides every group, then
 * initialises from GameInfo.EnemyCount; OnDestroy unsubscribes the same handler.
 */
using UnityEngine;
using System.Collections.Generic; 

namespace Echo
{
	public class EnemyKillController : MonoBehaviour
	{
		public int m_enemyCount;
		public List<EnemyKillParent> m_enemies = new List<EnemyKillParent>();

		private void Start()
		{
			Echo.EchoSignalManager.Instance.SubscribeToSignal<GameObject, int, bool, string>( Echo.EchoSignalManager.kPlayerDestroyedObj, OnPlayerDestroyedObj );
			for(int i = 0 ; i < m_enemies.Count ; i++ )
			{
				m_enemies[i].InitChildren(false);
			}
			InitEnemyController(Echo.EchoServiceLocator.singleton.GameInfo.EnemyCount);
		}
		private void OnDestroy()
		{
			Echo.EchoSignalManager.Instance.UnsubscribeToSignal<GameObject, int, bool, string>( Echo.EchoSignalManager.kPlayerDestroyedObj, OnPlayerDestroyedObj );
		}
		public void InitEnemyController( int _numberOfEnemies )
		{
			// Count becomes a list index: an EnemyCount of 3 shows m_enemies[2], and a count of 0
			// or less gives a negative index that hides all groups.
			m_enemyCount = _numberOfEnemies - 1;
			print( "Initializig enemies: " + m_enemyCount );

			if( m_enemyCount < 0 )
			{
				for(int i = 0 ; i < m_enemies.Count ; i++ )
				{
					m_enemies[i].InitChildren(false);
				}
				return;
			}
			
			for(int i = 0 ; i < m_enemies.Count ; i++ )
			{
				m_enemies[i].InitChildren(i == m_enemyCount);
			}
		}

		public void KillEnemy()
		{
			// Does nothing when the index is negative or past the list, e.g. EnemyCount 5 with
			// four groups.
			if( m_enemyCount >= 0 && m_enemyCount < m_enemies.Count )
			{
				m_enemies[m_enemyCount].KillNextChild();
			}
		}

		private void OnPlayerDestroyedObj( GameObject destroyedObj, int points, bool fromRam, string hitType )
		{
			// Only destroyed objects carrying an AiNavBrain count as kills.
			if( destroyedObj.GetComponent<AiNavBrain>() != null )
			{
				KillEnemy();
			}
		}
	}
}
