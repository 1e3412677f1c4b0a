using UnityEngine;

namespace Echo
{
    public class AiChaseBehavior : MonoBehaviour
    {
    	// PUBLIC Enums
    	public enum SmartAiMode : int
    	{
    		saiWaitingToSpawn,
    		saiSpawnedAndWaiting,
    		saiSpawnedAndRacingAhead,
    		saiWakeupAndFight1,
    		saiSideWipe
    	}

    	// PUBLIC Rules
    	public float CurrentSeparationDistance
    	{
    		get { return m_currentSeparationDistance; }
    	}

    	public SmartAiMode AiMode { set { m_mode = value; } }

    	public void SetAiIndex(int _val)
    	{
    		m_aiIndex = _val;
    		// Example: index 2 gives 30 + 20 * 2 = 70 units ahead, so each higher index waits
    		// further out.
    		m_mySeparationDistance = m_closestAiDistance + m_aiSeparationDistance * m_aiIndex;
    	}

    	public int GetAiIndex()
    	{
    		return m_aiIndex;
    	}

    	// PRIVATE Members
    	float m_closestAiDistance = 30f;
    	float m_aiSeparationDistance = 20f;
    	float m_aiSeparationVariance = 5f;

    	SmartAiMode m_mode;

    	CarScript playerCar;
    	CarScript myCar;

    	float m_mySeparationDistance;
    	float m_currentSeparationDistance;

    	int m_aiIndex;

    	float m_prevDistAhead;

    	float m_sideSwipeTime = -1f;

    	Vector3 m_baseScale;

		public void SlowDownToCloseGap()
		{
			myCar.SetTargetSpeed(playerCar.Speed - 5);
		}

		public void SpeedUpToCreateGap()
		{
			myCar.SetTargetSpeed(playerCar.Speed + 5);
		}

		//==================================
    	//==================================
		// MONO BEHAVIOURS
    	//==================================
    	//==================================
    	void OnDestroy()
		{
		}

		void Start ()
	    {
	    	m_baseScale = transform.localScale;

			playerCar = EchoServiceLocator.singleton.PlayerCar;
	    	myCar = gameObject.GetComponent<CarScript>();

	    	// Recomputed here because SetAiIndex may run before Start; both use the same formula.
	    	m_mySeparationDistance = m_closestAiDistance + m_aiSeparationDistance * m_aiIndex;

			// Weapons stay off until the car enters saiWakeupAndFight1.
			foreach(FireManager f in GetComponents<FireManager>())
			{
				f.enabled = false;
			}
	    }
	    
	    
	    // Update is called once per frame
	    void Update()
	    {
	    	// Positive means this car is ahead of the player on the z axis; every mode below keys
	    	// off this value.
	    	float distAhead = gameObject.transform.position.z - playerCar.transform.position.z;

	    	m_currentSeparationDistance = distAhead;

	    	updateDistanceBasedScale(distAhead);

	    	// SIDEWIPER
	    	if (m_mode == SmartAiMode.saiSideWipe)
	    	{
	    		// sidewipers are reactive

	    		// if they see the player comng from behind
	    		if (m_prevDistAhead <= 0 && distAhead > 0)
	    		{
	    			// speed up to match (and stay ahead)
	    			myCar.Speed = playerCar.Speed * 1.01f;

	    			// and start counting down to start a fight
	    			m_sideSwipeTime = Random.Range(2f, 3f);
	    		}
	    		// if they dont see the 
	    		else if (m_sideSwipeTime == -1 && distAhead < -10)
	    		{
	    			// player coming from behind, speed up to catch the player
	    			myCar.Speed = playerCar.Speed * 1.05f;
	    		}
	    		else if (m_sideSwipeTime >= 0)
	    		{
					m_sideSwipeTime -= Time.deltaTime;

			        // While counting down, nudge the target speed so the car hovers within about 1
			        // unit of the player.
			        if (distAhead > 1 && myCar.GetTargetSpeed() > playerCar.Speed)
			        {
			        	myCar.SetTargetSpeed(playerCar.Speed * Random.Range(.95f, .98f));
			        }
			        else if (distAhead < -1 && myCar.GetTargetSpeed() < playerCar.Speed)
			        {
			        	myCar.SetTargetSpeed(playerCar.Speed * Random.Range(1.02f, 1.05f));
			        }

	    			// When the countdown ends the car breaks away at 25% over player speed and
	    			// hands over to the racing-ahead logic.
	    			if (m_sideSwipeTime <= 0)
	    			{
	    				myCar.SetTargetSpeed(playerCar.Speed * 1.25f);

	    				m_mode = SmartAiMode.saiSpawnedAndRacingAhead;
	    			}
	    		}
	    	}
	    	// spawn and immediately wait
	    	else if (m_mode == SmartAiMode.saiSpawnedAndWaiting && (myCar.Speed > 35))
	    	{
	    		// Caps a waiting car at 35 before any wake check; while it is faster than 35 the
	    		// wake branch below is skipped that frame.
	    		myCar.Speed = 35;
	    	}
	    	// if the ai is waiting, and player gets too close... lets go
	    	else if ((m_mode == SmartAiMode.saiSpawnedAndWaiting && (distAhead < m_mySeparationDistance || distAhead < m_closestAiDistance)) ||
	    			// or if the AI is leading, but getting too far ahead, lets go
	    			(m_mode == SmartAiMode.saiSpawnedAndRacingAhead && distAhead > (m_mySeparationDistance * 0.75f)))
	    	{
	    		// change gear and slow down a bit to create a gap first
	    		myCar.Speed = playerCar.Speed - Random.Range(2f, 4f);

	    		m_mode = SmartAiMode.saiWakeupAndFight1;

				foreach(FireManager f in GetComponents<FireManager>())
				{
					f.enabled = true;
				}
	    	}
	    	// if the ai is supposed to be ahead, and starts to fall back, 
	    	else if (m_mode == SmartAiMode.saiSpawnedAndRacingAhead && myCar.Speed < playerCar.Speed)
	    	{
	    		myCar.SetTargetSpeed(playerCar.Speed * 1.25f);
	    	}
	    	// if the AI is awake and in a fight sequence, make sure that it keeps the player at the necessary distance
	    	else if (m_mode == SmartAiMode.saiWakeupAndFight1)
	    	{
	    		// Positive when further ahead than this car's slot; the car only corrects once it
	    		// drifts more than m_aiSeparationVariance (5) off it.
	    		float distFromSepDist = distAhead - m_mySeparationDistance;

	    		if (myCar.Speed >= playerCar.Speed)
	    		{
	    			if (distFromSepDist > m_aiSeparationVariance)
	    			{
	    				myCar.SetTargetSpeed(playerCar.Speed - Random.Range(2f, 4f));
	    			}
	    		}
	    		else
	    		{
	    			if (distFromSepDist < -m_aiSeparationVariance)
	    			{
	    				myCar.SetTargetSpeed(playerCar.Speed + Random.Range(4f, 6f));
	    			}
	    		}
	    	}
	    	else
	    	{
				// Only Behemoth cars act in the remaining modes; other types keep whatever speed
				// they had.
				AiNavBrain ainav = myCar.gameObject.GetComponent<AiNavBrain>();

				if (ainav.AiCarType == AiChaserSpawnerScript.AiType.Behemoth)
				{
					if (distAhead < m_closestAiDistance && m_mode != SmartAiMode.saiWakeupAndFight1)
					{
						myCar.Speed = playerCar.Speed + Random.Range(2f, 4f);
						m_mode = SmartAiMode.saiWakeupAndFight1;
						foreach(FireManager f in GetComponents<FireManager>())
						{
							f.enabled = true;
						}
					}
					else if (distAhead > EchoServiceLocator.singleton.FodderSpawner.SpawnRange)
					{
						myCar.Speed = playerCar.Speed * 0.5f;
					}
				}
	    	}

	    	// Stored last so the next frame can detect the player crossing from behind.
	    	m_prevDistAhead = distAhead;
	    }

	    private void updateDistanceBasedScale(float _distAhead)
	    {
	    	// chase cars farther away look smaller
	    	float scale = 0.8f + 0.2f * Mathf.Clamp(_distAhead / m_closestAiDistance, 0, 1);

	    	Vector3 newScale = m_baseScale;
	    	newScale *= scale;

	    	transform.localScale = newScale;
	    }
	}
}
