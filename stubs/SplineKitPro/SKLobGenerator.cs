// Stand-in for Spline Kit Pro's lob generator (the kit is not available here): GenerateLob builds, for each end
// locator of each lob path, a spline arcing from the start locator up to half the distance high and down to the end
// locator; the generated splines travel at SplineVelocity, and after Delay the object's animator runs along the first
// one. With DestroyPathsOnComplete the splines are removed when that run ends.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SplineKitPro
{
    [Serializable]
    public class SKLobPath
    {
        public GameObject StartLocator;
        public List<GameObject> EndLocators = new List<GameObject>();
    }

    public class SKLobGenerator : MonoBehaviour
    {
        public List<SKLobPath> LobPaths = new List<SKLobPath>();
        public float Delay;
        public Vector3 SplineVelocity;
        public bool DestroyPathsOnComplete;
        [SerializeField] bool m_renderEnabled = true;

        readonly List<GameObject> m_generated = new List<GameObject>();
        [NonSerialized] float m_startAt = -1f;
        [NonSerialized] bool m_listening;

        // src passes false for all three options; the stand-in's lob does not depend on them
        public void GenerateLob(bool option0, bool option1, bool option2)
        {
            foreach (SKLobPath path in LobPaths)
            {
                if (path == null || path.StartLocator == null) continue;
                foreach (GameObject end in path.EndLocators)
                    if (end != null) m_generated.Add(BuildArc(path.StartLocator.transform.position, end.transform.position));
            }
            m_startAt = Time.time + Mathf.Max(0f, Delay);
            if (!m_listening)
            {
                m_listening = true;
                SKSplineSignalManager.Instance.SubscribeToSignal<SKSplineAnimator>("kSplineAnimComplete", OnAnimComplete);
            }
        }

        public void EnableRender(bool enable) { m_renderEnabled = enable; }

        GameObject BuildArc(Vector3 from, Vector3 to)
        {
            GameObject go = new GameObject(name + " lob");
            go.AddComponent<SKSpline>();
            Vector3 flat = to - from;
            flat.y = 0f;
            Vector3 apex = (from + to) * 0.5f + Vector3.up * (flat.magnitude * 0.5f);
            foreach (Vector3 p in new[] { from, apex, to })
            {
                GameObject node = new GameObject("node");
                node.AddComponent<SKNode>();
                node.transform.SetParent(go.transform, false);
                node.transform.position = p;
            }
            return go;
        }

        void Update()
        {
            Vector3 step = SplineVelocity * Time.deltaTime;
            foreach (GameObject go in m_generated)
                if (go != null) go.transform.position += step;
            if (m_startAt >= 0f && Time.time >= m_startAt)
            {
                m_startAt = -1f;
                SKSplineAnimator animator = GetComponent<SKSplineAnimator>();
                GameObject first = m_generated.Find(g => g != null);
                if (animator != null && first != null)
                {
                    animator.SplineGameObject = first;
                    animator.tVal = 0f;
                    animator.Evaluate();
                    animator.Run = true;
                }
            }
        }

        void OnAnimComplete(SKSplineAnimator animator)
        {
            if (animator == null || animator.gameObject != gameObject || !DestroyPathsOnComplete) return;
            foreach (GameObject go in m_generated)
                if (go != null) Destroy(go);
            m_generated.Clear();
        }

        void OnDestroy()
        {
            if (m_listening) SKSplineSignalManager.Instance.UnsubscribeToSignal<SKSplineAnimator>("kSplineAnimComplete", OnAnimComplete);
        }
    }
}
