/*
 * Drives a car through a looping list of formation blocks once its group's intro time runs out,
 * taking over from the nav and chase components at that moment. Update counts the intro down, then
 * steps through the blocks: it sets speed from the player's speed to hold each block's separation
 * and steers one lane at a time toward the block's lane. FixedUpdate moves the rigidbody's x
 * toward the steering value that updateSteeringDeltas eases along. SetFormationGroup and
 * SetAiFormationBlocks must be called before the first Update, which reads the group's intro time
 * and indexes the block list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Echo
{
    public class AiFormationBrain : MonoBehaviour
    {
    	// PUBLIC Rules
		public void SetAiFormationBlocks(List<AiFormationGroup.FormationBlock> _blocks)
		{
			m_info = _blocks;
		}
	
		public void SetFormationGroup(GameObject _GO)
		{
			m_fGroup = _GO.GetComponent<AiFormationGroup>();
		}

		public int CurrentLane
		{
			get { return m_currentLane; }
		}

    	// PRIVATE Members
		private AiFormationGroup m_fGroup;

		protected float m_steeringSmoother = .075f;
		protected float m_slugishness;
	    protected float m_steeringDelta = .2f;
	    protected float m_steeringBlockerDelta = .35f;
		protected float m_steeringCurrent;
		protected float m_steeringTarget;
	    protected float m_currentSeparationDistance = 30f;
		protected int m_currentLane;
		protected int m_targetLane;
		protected int m_leftmostLane;
		protected int m_rightmostLane = 4;
		protected float m_smoothedSteeringDelta;
		protected CarScript m_car;

		private bool m_firstUpdate = true;
		private float m_introTimer;

		protected float m_cft;
		protected int m_infoIdx;
		List<AiFormationGroup.FormationBlock> m_info =	new List<AiFormationGroup.FormationBlock>();

		private Vector3 m_baseScale;

		/// <summary>
		/// Subtracting from the block clock delays the first block change by _delay seconds, so
		/// cars in one group can start their sequences out of step.
		/// </summary>
		public void SetStartSequenceDelay(float _delay)
		{
			m_cft -= _delay;
		}

	    void Start ()
	    {
			m_baseScale = transform.localScale;

			m_car = gameObject.GetComponent<CarScript>();
	    }

	    /// <summary>
	    /// Re-reads the base scale and car reference on each enable.
	    /// </summary>
	    void OnEnable()
	    {
	    	Start();
	    }

	    void OnDestroy()
		{
			// Player-tagged objects skip the group notification; every other car reports its death
			// to its formation group.
			if (gameObject.CompareTag("Player"))
			{
				return;
			}

			m_fGroup.FormationAiDied(gameObject);
		}

		void Update ()
	    {
			if (m_firstUpdate)
		    {
		    	m_firstUpdate = false;
				m_introTimer = m_fGroup.IntroTime;
			}

			float oldIntroTimer = m_introTimer;
			m_introTimer -= Time.deltaTime;
			if (m_introTimer > 0)
			{
				return;
			}

	    	CarScript player = EchoServiceLocator.singleton.PlayerCar;    	

	    	float distAhead = gameObject.transform.position.z - player.transform.position.z;

    		m_currentSeparationDistance = distAhead;

	    	updateDistanceBasedScale (distAhead);

		    // Runs only on the frame the timer crosses zero. Here the car's lanes and steering are
		    // copied from the nav brain, so the formation steering starts from where the car
		    // already is.
		    if (m_introTimer <= 0 && oldIntroTimer > 0)
		    {
				AiNavBrain ai = m_car.GetComponent<AiNavBrain>();
				ai.enabled = false;

				AiChaseBehavior cb = m_car.GetComponent<AiChaseBehavior>();
				cb.enabled = false;

		    	m_currentLane = ai.CurrentLane;
		    	m_targetLane = ai.TargetLane;

		    	m_steeringCurrent = MathHelper.calcuateXFromLane(m_currentLane);
		    }


	    	float change = m_smoothedSteeringDelta;

	    	CarVisualDynScript cvd = gameObject.GetComponent<CarVisualDynScript>();

	    	if (cvd)
	    	{
	    		cvd.SetNewHeadingValue(change);
		    }

		    AiFormationGroup.FormationBlock fi = m_info[m_infoIdx];

			m_cft += Time.deltaTime;

			// Leftover time carries into the next block, and the index wraps to zero so the
			// sequence loops. Entering a block gives a burst of 0.75x or 1.25x the player's speed,
			// and the branches below drop back to the player's speed once the separation is
			// reached.
			if (m_cft > fi.time)
			{
				m_cft -= fi.time;

				m_infoIdx++;
				if (m_infoIdx >= m_info.Count)
				{
					m_infoIdx = 0;
				}

				fi = m_info[m_infoIdx];

				if (m_currentSeparationDistance > fi.sepDistance)
				{
					m_car.Speed = player.Speed * 0.75f;
				}
				else if (m_currentSeparationDistance < fi.sepDistance)
				{
					m_car.Speed = player.Speed * 1.25f;
				}
			}
			else if (m_car.Speed > player.Speed && m_currentSeparationDistance >= fi.sepDistance)
			{
				m_car.Speed = player.Speed;
			}
			else if (m_car.Speed < player.Speed && m_currentSeparationDistance <= fi.sepDistance)
			{
				m_car.Speed = player.Speed;
			}

			// Moves only one lane per frame toward the block's lane; the lane is recomputed from
			// position below.
			if (fi.lane < m_currentLane)
			{
				initiateLeftLaneChange();
			}
			else if (fi.lane > m_currentLane)
			{
				initiateRightLaneChange();
			}

			m_currentLane = MathHelper.calculateLane(transform.position.x);

	        updateSteeringDeltas();
		}

	    protected void initiateLeftLaneChange()
		{	
			m_targetLane = m_currentLane - 1;

			// Lanes map to lateral offsets in feet: lane 0 gives -20, lane 2 gives 0 and lane 4
			// gives +20, converted to meters.
			m_steeringTarget = (float)(m_targetLane * 10 - 20) * MathHelper.FeetToMeters;
	    }

	    protected void initiateRightLaneChange()
	    {
			m_targetLane = m_currentLane + 1;

			m_steeringTarget = (float)(m_targetLane * 10 - 20) * MathHelper.FeetToMeters;
	    }

	    protected void updateSteeringDeltas()
	    {
			// With zero sluggishness, the smoothed delta moves 7.5% of the way toward ±0.2 each
			// frame; from rest, the first frame adds 0.015.
			float combinedSlugishness = Mathf.Clamp(1f - m_slugishness, 0f, 1f);

			float steeringDelta = 0f;

	        if (m_steeringTarget < m_steeringCurrent)
	        {
				steeringDelta = -m_steeringDelta;

				m_smoothedSteeringDelta = Mathf.Lerp(m_smoothedSteeringDelta, steeringDelta, m_steeringSmoother * combinedSlugishness);

				m_steeringCurrent += m_smoothedSteeringDelta;

				// Snaps to the target on overshoot so steering never passes the target lane.
				if (m_steeringCurrent < m_steeringTarget)
				{
					m_steeringCurrent = m_steeringTarget;
					steeringDelta = 0;
				}
	        }
	        else if (m_steeringTarget > m_steeringCurrent)
	        {
				steeringDelta = m_steeringDelta;

				m_smoothedSteeringDelta = Mathf.Lerp(m_smoothedSteeringDelta, steeringDelta, m_steeringSmoother * combinedSlugishness);

				m_steeringCurrent += m_smoothedSteeringDelta;

				if (m_steeringCurrent > m_steeringTarget)
				{
					m_steeringCurrent = m_steeringTarget;
					steeringDelta = 0;
				}
	        }
	        else
	        {
	        	// When on target, the smoothed delta decays toward zero, which also calms the
	        	// heading passed to the visuals.
	        	m_smoothedSteeringDelta = Mathf.Lerp(m_smoothedSteeringDelta, 0, .2f);
	        }
	    }

		void FixedUpdate()
		{
			// The nav brain steers during the intro; formation steering starts at the takeover.
			if (m_firstUpdate || m_introTimer > 0)
				return;

			Rigidbody rb = GetComponent<Rigidbody>();
			rb.velocity = new Vector3(0f, rb.velocity.y, 0f);

			Vector3 newSteeringVect = new Vector3(m_steeringCurrent - rb.position.x, 0f, 0f);
			// At a fixed step of 0.02, the car covers 60% of the remaining gap to
			// m_steeringCurrent each physics step.
			rb.position += newSteeringVect * Time.fixedDeltaTime / 0.03333f;

			const float laneLimit = 22f;
			rb.position = new Vector3(Mathf.Clamp(rb.position.x, -laneLimit * MathHelper.FeetToMeters, laneLimit * MathHelper.FeetToMeters), 0f, rb.position.z);
		}

	    void LateUpdate()
	    {
	    }

	    public void OnCollisionEnter(Collision _collision)
	    {
	    }

	    private void updateDistanceBasedScale(float _distAhead)
	    {
	    	// chase cars farther away look smaller
	    	float scale = 0.8f + 0.2f * Mathf.Clamp(_distAhead / 30, 0, 1);

	    	Vector3 newScale = m_baseScale;
	    	newScale *= scale;

	    	transform.localScale = newScale;
	    }
	}
}
