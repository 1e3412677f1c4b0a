// Stand-in for Spline Kit Pro's spline animator (the kit is not available here): while Run is on it moves its object
// along the spline at Velocity (world units a second, changed by Acceleration), facing along the spline; passing a
// node queues the node's commands, each sent after its delay; reaching the end holds it there (Run stays on, so a new
// spline or tVal 0 starts it again) and emits "kSplineAnimComplete" on SKSplineSignalManager.
using System.Collections.Generic;
using SKSignals;
using UnityEngine;

namespace SplineKitPro
{
    public class SKSplineSignalManager : SKSignalManager
    {
        static SKSplineSignalManager s_instance;

        public static SKSplineSignalManager Instance { get { return s_instance ?? (s_instance = new SKSplineSignalManager()); } }

        SKSplineSignalManager()
        {
            AddSignal("kSplineAnimComplete", new SKSignal<SKSplineAnimator>());
        }
    }

    public class SKSplineAnimator : MonoBehaviour
    {
        [SerializeField] GameObject m_splineGameObject;
        [SerializeField] float m_t;
        [System.NonSerialized] bool m_fresh = true;
        readonly List<KeyValuePair<float, SKCmd>> m_delayed = new List<KeyValuePair<float, SKCmd>>();

        public bool Run;
        public float Velocity = 1f;
        public float Acceleration;

        public GameObject SplineGameObject
        {
            get { return m_splineGameObject; }
            set { m_splineGameObject = value; }
        }

        public SKSpline Spline { get { return m_splineGameObject != null ? m_splineGameObject.GetComponent<SKSpline>() : null; } }

        public float tVal
        {
            get { return m_t; }
            set
            {
                m_t = value;
                m_fresh = true;
            }
        }

        public void Evaluate()
        {
            SKSpline spline = Spline;
            if (spline == null) return;
            Vector3 position = transform.position;
            if (spline.Evaluate(Mathf.Clamp01(m_t), ref position)) transform.position = position;
            Vector3 forward = spline.Tangent(Mathf.Clamp01(m_t));
            if (forward.sqrMagnitude > 1e-10f) transform.rotation = Quaternion.LookRotation(forward);
        }

        public void ClearDelayedCommands() { m_delayed.Clear(); }

        // roll angle (degrees, clamped to +-maxBank) for the turn between here and lookAheadScalar seconds ahead:
        // a turn to the right gives a negative angle (rolled right)
        public float GetBank(float lookAheadScalar, float amplifier, float maxBank)
        {
            SKSpline spline = Spline;
            if (spline == null) return 0f;
            float length = spline.Length;
            if (length <= 0f) return 0f;
            float ahead = Mathf.Clamp01(m_t + lookAheadScalar * Velocity / length);
            Vector3 a = spline.Tangent(m_t), b = spline.Tangent(ahead);
            a.y = 0f;
            b.y = 0f;
            if (a.sqrMagnitude < 1e-10f || b.sqrMagnitude < 1e-10f) return 0f;
            float turn = (float)System.Math.Atan2(a.x * b.z - a.z * b.x, a.x * b.x + a.z * b.z) * Mathf.Rad2Deg;
            return Mathf.Clamp(turn * amplifier, -Mathf.Abs(maxBank), Mathf.Abs(maxBank));
        }

        void Update()
        {
            if (Run) Advance();
            foreach (KeyValuePair<float, SKCmd> due in m_delayed.ToArray())
            {
                if (due.Key > Time.time || !m_delayed.Contains(due)) continue;
                m_delayed.Remove(due);
                Send(due.Value);
            }
        }

        void Advance()
        {
            SKSpline spline = Spline;
            if (spline == null) return;
            float dt = Time.deltaTime;
            Velocity += Acceleration * dt;
            float length = spline.Length;
            float from = m_t;
            m_t = Mathf.Clamp01(m_t + (length > 0f ? Velocity * dt / length : 1f));
            bool fresh = m_fresh;
            m_fresh = false;
            Evaluate();
            foreach (Transform child in spline.transform)
            {
                SKNode node = child.GetComponent<SKNode>();
                if (node == null) continue;
                float at = node.tVal;
                bool passed = fresh ? at >= from && at <= m_t : at > from && at <= m_t;
                if (!passed) continue;
                foreach (SKCmd cmd in node.Commands)
                {
                    if (cmd.Delay > 0f) m_delayed.Add(new KeyValuePair<float, SKCmd>(Time.time + cmd.Delay, cmd));
                    else Send(cmd);
                }
            }
            if (m_t >= 1f && from < 1f)
            {
                SKSplineSignalManager.Instance.EmitSignal<SKSplineAnimator>("kSplineAnimComplete", this);
            }
        }

        void Send(SKCmd cmd)
        {
            if (!string.IsNullOrEmpty(cmd.Function)) gameObject.SendMessage(cmd.Function, cmd, SendMessageOptions.DontRequireReceiver);
        }
    }
}
