using UnityEngine;
using System.Collections.Generic;

namespace Echo
{
    /// <summary>
    /// The car's forward targeting cone: a half angle around the car's forward axis and a
    /// range.
    /// </summary>
    public class TargetCone : MonoBehaviour
    {
        [SerializeField] private float m_halfAngle = 30.0f;
        [SerializeField] private float m_range = 100.0f;

        /// <summary>
        /// True when the position lies within the cone and within maxRange, or the cone's own
        /// range when maxRange is negative.
        /// </summary>
        public bool IsInCone(Vector3 pos, float maxRange)
        {
            Vector3 diff = pos - transform.position;
            diff.y = 0.0f;
            float range = maxRange < 0.0f ? m_range : maxRange;
            if (diff.magnitude > range || diff.magnitude == 0.0f)
            {
                return false;
            }
            return Vector3.Dot(transform.forward, diff.normalized) >= Mathf.Cos(m_halfAngle * Mathf.Deg2Rad);
        }

        /// <summary>
        /// Up to count AI cars in the cone within maxRange, nearest first.
        /// </summary>
        public List<GameObject> GetClosestXAiInCone(int count, float maxRange)
        {
            List<GameObject> inCone = new List<GameObject>();
            foreach (GameObject ai in EchoServiceLocator.singleton.AiSpawner.AiCars)
            {
                if (ai != null && IsInCone(ai.transform.position, maxRange))
                {
                    inCone.Add(ai);
                }
            }

            Vector3 origin = transform.position;
            inCone.Sort((a, b) => Vector3.Distance(origin, a.transform.position).CompareTo(Vector3.Distance(origin, b.transform.position)));
            if (inCone.Count > count)
            {
                inCone.RemoveRange(count, inCone.Count - count);
            }
            return inCone;
        }
    }
}
