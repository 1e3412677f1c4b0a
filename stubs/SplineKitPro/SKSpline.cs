// Stand-in for Spline Kit Pro's spline and nodes (the kit is not available here): a spline runs through the positions
// of its child nodes of the plain SKNode type, in child order (Catmull-Rom, t from 0 to 1 spread evenly over the
// segments); nodes of derived types, such as anchors, sit on the spline instead of shaping it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SplineKitPro
{
    [Serializable]
    public class SKCmd
    {
        public string Function = "";
        public float fValue;
        public GameObject GameObj;
        public float Delay;
    }

    public class SKNode : MonoBehaviour
    {
        [SerializeField] float m_nodeTVal;

        // commands sent (SendMessage with the command) to an animated object when it passes this node
        public List<SKCmd> Commands = new List<SKCmd>();

        public virtual float tVal
        {
            get { return m_nodeTVal; }
            set { m_nodeTVal = value; }
        }

        public SKSpline Spline { get { return GetComponentInParent<SKSpline>(); } }
    }

    public class SKSpline : MonoBehaviour
    {
        internal List<SKNode> ControlNodes()
        {
            List<SKNode> nodes = new List<SKNode>();
            foreach (Transform child in transform)
            {
                SKNode node = child.GetComponent<SKNode>();
                if (node != null && node.GetType() == typeof(SKNode)) nodes.Add(node);
            }
            // a control node's t is where it sits on the spline
            for (int i = 0; i < nodes.Count; i++) nodes[i].tVal = nodes.Count > 1 ? (float)i / (nodes.Count - 1) : 0f;
            return nodes;
        }

        List<Vector3> Points()
        {
            List<Vector3> points = new List<Vector3>();
            foreach (SKNode node in ControlNodes()) points.Add(node.transform.position);
            return points;
        }

        // false when the spline has no nodes
        public bool Evaluate(float t, ref Vector3 position)
        {
            List<Vector3> p = Points();
            if (p.Count == 0) return false;
            position = At(p, t);
            return true;
        }

        internal Vector3 Tangent(float t)
        {
            List<Vector3> p = Points();
            if (p.Count < 2) return Vector3.zero;
            const float h = 0.001f;
            float a = Mathf.Clamp01(t - h), b = Mathf.Clamp01(t + h);
            return At(p, b) - At(p, a);
        }

        internal float Length
        {
            get
            {
                List<Vector3> p = Points();
                if (p.Count < 2) return 0f;
                const int samples = 32;
                float length = 0f;
                Vector3 prev = At(p, 0f);
                for (int i = 1; i <= samples; i++)
                {
                    Vector3 next = At(p, (float)i / samples);
                    length += (next - prev).magnitude;
                    prev = next;
                }
                return length;
            }
        }

        static Vector3 At(List<Vector3> p, float t)
        {
            if (p.Count == 1) return p[0];
            int segments = p.Count - 1;
            float s = Mathf.Clamp01(t) * segments;
            int i = Mathf.Min((int)s, segments - 1);
            float u = s - i;
            Vector3 p0 = p[Mathf.Max(i - 1, 0)], p1 = p[i], p2 = p[i + 1], p3 = p[Mathf.Min(i + 2, segments)];
            float u2 = u * u, u3 = u2 * u;
            return 0.5f * ((2f * p1) + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
        }
    }
}
