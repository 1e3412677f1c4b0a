/*
 * Keeps one named boss ahead of the player. While no boss exists, a two-second countdown picks a
 * lane in its last second and then creates the boss 35 units ahead of the player in that lane. The
 * boss and the player are each set to target the other. Lanes are numbered 0 to 4, 10 feet apart
 * and centred on x = 0. CreateBossModeFodder picks a lane for a filler car using counts of spawns
 * since each lane last got one, and it avoids the boss lane.
 */
using UnityEngine;

namespace Echo
{
	public class BossSpawner : MonoBehaviour
	{
		CarScript playerCar;

		GameObject m_lastChaseFodderSpawned;
		GameObject m_smartAi;

		float m_chaseFodderModeZAdjust;
		float m_smartAiRespawnTimer = 2.0f;
		float m_smartAiTimeSinceLastSpawn;
		float m_lastSpawnDistance;

		/// <summary>
		/// For each lane, the number of filler spawns since that lane last got a car; starting at
		/// 100 leaves every lane open.
		/// </summary>
		int[] m_numCarsSinceLastSpawn;
		int[] m_fodderLanes;
		[SerializeField]
		bool m_enableFodder = true;
		[SerializeField]
		string m_bossName;
		GameObject[] mFodderLanes;
		float m_spawnDistanceInterval = 20;
		float m_spawnAheadOfPlayerDist = 30;
		float m_chaseSpread = 60;
		float m_chaseSpawnRange = 400;
		/// <summary>
		/// -1 means no boss lane has been chosen yet.
		/// </summary>
		int m_smartAiSpawnLane = -1;

		bool m_endless = true;
		void Awake()
		{
			playerCar = EchoServiceLocator.singleton.PlayerCar;
			m_numCarsSinceLastSpawn = new int[5];
			mFodderLanes = new GameObject[5];
			for (int i = 0; i < 5; i++)
			{
				mFodderLanes[i] = null;
				m_numCarsSinceLastSpawn[i] = 100;
			}
			m_lastChaseFodderSpawned = null;

			m_chaseFodderModeZAdjust = 0;
		}
		void Update()
		{
			UpdateBossLogic();
			UpdateFodder();
		}
		void UpdateFodder()
		{
		}
		GameObject CreateBossModeFodder(float _distanceAheadOfPlayer)
		{
			float playerZ = EchoServiceLocator.singleton.PlayerCar.transform.position.z;
			int spawnLane = 0;
			bool foundSpawn = false;
			int loops = 0;
			while (!foundSpawn)
			{
				// There are at most 11 tries; if none fits, spawnLane stays at 0.
				if (loops++ > 10)
					break;
				// Integer Random.Range excludes its upper bound, so values 0 to 98 mod 5 give
				// lanes 0 to 4.
				int testLane = UnityEngine.Random.Range(0, 99) % 5;
				// A lane needs at least two spawns since it was last used, and neither neighbour
				// may have just received a car (a count of 0).
				if (m_numCarsSinceLastSpawn[testLane] < 2)
					continue;
				if (testLane > 0)
					if (m_numCarsSinceLastSpawn[testLane - 1] == 0)
						continue;
				if (testLane < 4)
					if (m_numCarsSinceLastSpawn[testLane + 1] == 0)
						continue;

				if (testLane == m_smartAiSpawnLane)
					continue;

				spawnLane = testLane;
				foundSpawn = true;
			}
			// Example: counts [3,0,5,2,4] with lane 2 chosen become [4,1,0,3,5].
			for (int i = 0; i < 5; i++)
			{
				if (i == spawnLane)
					m_numCarsSinceLastSpawn[i] = 0;
				else
					m_numCarsSinceLastSpawn[i]++;
			}

			// Lane 0 maps to -20 feet, lane 2 to 0 and lane 4 to +20 feet, then converted to
			// meters.
			float laneXPos = (spawnLane * 10) - 20;
			laneXPos *= MathHelper.FeetToMeters;


			// Here z is the passed distance itself, not added to the player's z as it is in
			// CreateBoss.
			Vector3 pos = new Vector3(laneXPos, 0, _distanceAheadOfPlayer);

			GameObject car = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Behemoths", pos, transform.rotation);

			CarScript cs = car.GetComponent<CarScript>();
			cs.Speed = 20;
			car.transform.parent = transform;

			return car;
		}
		void UpdateBossLogic()
		{
			bool spawnSmartAi = false;

			// The countdown only runs while m_smartAi is null, which Unity's equality also reports
			// for a destroyed boss. Starting from 2, a lane is picked once the timer is at 1 or
			// less, and the boss spawns at 0 or less, with the timer reset to 2.
			if (m_smartAi == null)
			{
				m_smartAiRespawnTimer -= Time.deltaTime;
				if (m_smartAiRespawnTimer <= 0)
				{
					m_smartAiRespawnTimer = 2.0f;
					m_smartAiTimeSinceLastSpawn = 0;
					spawnSmartAi = true;
				}
				else if (m_smartAiRespawnTimer <= 1.0f)
				{
					if (m_smartAiSpawnLane == -1)
						m_smartAiSpawnLane = Random.Range(0, 4);
				}
			}
			else
			{
				m_smartAiTimeSinceLastSpawn += Time.deltaTime;
				if (m_smartAiTimeSinceLastSpawn > 2.0f)
				{
					// Two seconds after a spawn, the lane is released so filler cars may use it
					// and the next countdown picks a fresh one.
					m_smartAiSpawnLane = -1;
				}
			}
			if (spawnSmartAi)
			{
				CreateBoss(35, m_smartAiSpawnLane);
			}
		}
		void CreateBoss(float _distanceAheadOfPlayer, int _lane)
		{
			float playerZ = EchoServiceLocator.singleton.PlayerCar.transform.position.z;

			float laneXPos = (_lane * 10) - 20;
			laneXPos *= MathHelper.FeetToMeters;


			Vector3 pos = new Vector3(laneXPos, 0, playerZ + _distanceAheadOfPlayer);
			GameObject car;
			CarScript cs;
			// Without a boss name nothing spawns, so m_smartAi stays null and the countdown
			// repeats every two seconds.
			if (m_bossName != null && m_bossName != string.Empty)
			{
				car = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("Bosses", m_bossName, pos, transform.rotation);
				car.transform.parent = transform;

				cs = car.GetComponent<CarScript>();
				cs.SetTarget(EchoServiceLocator.singleton.PlayerCar.gameObject);
				cs.Speed = 50;
				EchoServiceLocator.singleton.Target = car;
				EchoServiceLocator.singleton.PlayerCar.SetTarget(car);
				m_smartAi = car;
			}
		}
	}
}
