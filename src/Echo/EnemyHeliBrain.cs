/*
 * Drives an enemy helicopter that follows a spline animator and fires burst weapons at the player
 * car or at traffic cars. Start resets health, makes the player aim at the helicopter and emits
 * kLowerHazards. After that, command methods pick a fire manager by the player's lane or by the
 * nearest unclaimed traffic car on one side. m_fodderTargets is shared between the searches and
 * the fodder shot methods, so no car is chosen twice. The finish and death handlers share one
 * teardown, and OnDestroy reports the death to the AI spawner.
 */
using UnityEngine;
using System.Collections.Generic;
using VelvaLia.Util.Impl;

namespace Echo
{
    public class EnemyHeliBrain : MonoBehaviour
    {
        [SerializeField]
        private BurstFireManager m_leftFireManager;
        [SerializeField]
        private BurstFireManager m_centerFireManager;
        [SerializeField]
        private BurstFireManager m_rightFireManager;
        [SerializeField]
        private BurstFireManager m_leftFodderFireManager;
        [SerializeField]
        private BurstFireManager m_rightFodderFireManager;

        private GameObject m_target;

        /// <summary>
        /// Both searches skip these cars, and the list empties only in the finish and death
        /// handlers.
        /// </summary>
        private List<GameObject> m_fodderTargets = new List<GameObject>();

        private HealthComp m_healthComp;

        private SplineKitPro.SKSplineAnimator m_splineAnim;

        // Use this for initialization
        void Start()
        {
            m_healthComp = GetComponent<HealthComp>();
            m_healthComp.ResetHealth();
            m_splineAnim = GetComponent<SplineKitPro.SKSplineAnimator>();

            EchoServiceLocator.singleton.PlayerCar.SetTarget(gameObject);
			// This signal makes EndlessFodderSpawner play BaracadeDown on the barriers it
			// currently tracks.
			EchoSignalManager.Instance.EmitSignal("kLowerHazards");
        }

        void OnDestroy()
        {
            EchoServiceLocator.singleton.AiSpawner.SmartAiDied(gameObject, 0.0f);
        }

        void OnSpawnEnemyCopter()
        {
        }

        /// <summary>
        /// Returns the nearest car tagged Fodder that is unclaimed, in front of the helicopter and
        /// on the requested side. Returns null when none qualifies.
        /// </summary>
        GameObject FindClosetFodder(bool left)
        {
            GameObject closetFodder = null;
            float closetDistance = float.MaxValue;
            GameObject[] fodder = GameObject.FindGameObjectsWithTag("Fodder");
            for (int i = 0; i < fodder.Length; ++i)
            {
                if (m_fodderTargets.Contains(fodder[i]))
                {
                    continue;
                }

                Vector3 dir = fodder[i].transform.position - transform.position;
                // A negative dot product with the helicopter's right axis marks the car as left. A
                // dot of exactly 0 counts as right.
                bool leftFodder = Vector3.Dot(dir, transform.right) < 0.0f;
                if ((left == true && leftFodder == true) || (left == false && leftFodder == false))
                {
                    // Only cars ahead along the helicopter's forward axis qualify.
                    if (Vector3.Dot(transform.forward, dir) > 0.0f)
                    {
                        float dist = Vector3.Distance(transform.position, fodder[i].transform.position);
                        if (dist >= 0.0f && dist < closetDistance)
                        {
                            closetFodder = fodder[i];
                            closetDistance = dist;
                        }
                    }
                }
            }

            return closetFodder;
        }

        /// <summary>
        /// Uses the same unclaimed and ahead filters without the side test, keeping the farthest
        /// car. Returns null when none qualifies.
        /// </summary>
        GameObject FindFurthestFodder()
        {
            GameObject furthestFodder = null;
            float furthestDistance = 0.0f;
            GameObject[] fodder = GameObject.FindGameObjectsWithTag("Fodder");
            for (int i = 0; i < fodder.Length; ++i)
            {
                if (m_fodderTargets.Contains(fodder[i]))
                {
                    continue;
                }

                Vector3 dir = fodder[i].transform.position - transform.position;
                if (Vector3.Dot(transform.forward, dir) > 0.0f)
                {
                    float dist = Vector3.Distance(transform.position, fodder[i].transform.position);
                    if (dist > furthestDistance)
                    {
                        furthestFodder = fodder[i];
                        furthestDistance = dist;
                    }
                }
            }

            return furthestFodder;
        }

        void Shoot(SplineKitPro.SKCmd cmd)
        {
            // Lanes below 2 use the right manager, lanes above 2 the left one, and lane 2 the
            // center one.
            int lane = MathHelper.calculateLane(EchoServiceLocator.singleton.PlayerCar.transform.position.x);

            if (lane < 2)
            {
                ShootRight(cmd);
            }
            else if (lane > 2)
            {
                ShootLeft(cmd);
            }
            else
            {
                ShootCenter(cmd);
            }
        }

        /// <summary>
        /// Does nothing when the manager is not assigned. The player car is set as target just
        /// before each burst.
        /// </summary>
        void ShootLeft(SplineKitPro.SKCmd cmd)
        {
            if (m_leftFireManager != null)
            {
                GameObject target = EchoServiceLocator.singleton.PlayerCar.gameObject;
                m_leftFireManager.SetTarget(target);
                m_leftFireManager.Shoot();
            }
        }

        void ShootCenter(SplineKitPro.SKCmd cmd)
        {
            if (m_centerFireManager != null)
            {
                GameObject target = EchoServiceLocator.singleton.PlayerCar.gameObject;
                m_centerFireManager.SetTarget(target);
                m_centerFireManager.Shoot();
            }
        }

        void ShootRight(SplineKitPro.SKCmd cmd)
        {
            if (m_rightFireManager != null)
            {
                GameObject target = EchoServiceLocator.singleton.PlayerCar.gameObject;
                m_rightFireManager.SetTarget(target);
                m_rightFireManager.Shoot();
            }
        }

        /// <summary>
        /// Called by the spline as a command. The target may be null when no traffic is ahead.
        /// </summary>
        void ShootFodderLeft(SplineKitPro.SKCmd cmd)
        {
            if (m_leftFodderFireManager != null)
            {
                GameObject target = FindClosetFodder(true);
                if (target != null)
                {
                    // Claiming the car before firing keeps the next fodder shot on either side
                    // from choosing it again.
                    m_fodderTargets.Add(target);
                }
                // When no car was found, the null target is still passed on and Shoot still runs.
                m_leftFodderFireManager.SetTarget(target);
                m_leftFodderFireManager.Shoot();
            }
        }

        void ShootFodderRight(SplineKitPro.SKCmd cmd)
        {
            if (m_rightFodderFireManager != null)
            {
                GameObject target = FindClosetFodder(false);
                if (target != null)
                {
                    m_fodderTargets.Add(target);
                }
                m_rightFodderFireManager.SetTarget(target);
                m_rightFodderFireManager.Shoot();
            }
        }

        /// <summary>
        /// Stops the spline, rewinds it to t 0 and evaluates it once. Then clears queued shots on
        /// the left and right managers and queued spline commands, and only after that removes the
        /// spline object and the helicopter with no delay.
        /// </summary>
        void SplineAnimatorFinish()
        {
            // stop our spline using animator
            m_splineAnim.Run = false;
            m_splineAnim.Velocity = 1.0f;
            m_splineAnim.tVal = 0.0f;
            m_splineAnim.Evaluate();

            // stop our fire managers from firing.
            m_leftFireManager.ClearDelayedShots();
            m_rightFireManager.ClearDelayedShots();

            // stop our commands from firing.
            m_splineAnim.ClearDelayedCommands();

            m_fodderTargets.Clear();

            VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(m_splineAnim.SplineGameObject, 0.0f);
            VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(gameObject, 0.0f);
        }

        /// <summary>
        /// Runs the same teardown as SplineAnimatorFinish, step for step.
        /// </summary>
        void HealthWentToZero(string hitByType)
        {
            // stop our spline using animator
            m_splineAnim.Run = false;
            m_splineAnim.Velocity = 1.0f;
            m_splineAnim.tVal = 0.0f;
            m_splineAnim.Evaluate();

            // stop our fire managers from firing.
            m_leftFireManager.ClearDelayedShots();
            m_rightFireManager.ClearDelayedShots();

            // stop our commands from firing.
            m_splineAnim.ClearDelayedCommands();

            m_fodderTargets.Clear();

            VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(m_splineAnim.SplineGameObject, 0.0f);
            VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(gameObject, 0.0f);
        }

    }
}
