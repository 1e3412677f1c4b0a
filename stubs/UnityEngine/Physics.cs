// Stand-in for Unity's 3D physics (Unity is not available here): colliders as world boxes, rigidbodies integrated each step, trigger / collision messages, raycasts and overlaps.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        bool m_enabled = true;

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
        public bool isTrigger { get; set; }

        internal Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        // axis-aligned world box around the collider
        internal virtual void WorldBox(out Vector3 min, out Vector3 max)
        {
            min = max = transform.position;
        }

        // longest world length of the local unit axes, to scale a radius
        internal float WorldScale(Vector3 local)
        {
            Transform t = transform;
            Vector3 o = t.TransformPoint(local);
            float x = (t.TransformPoint(local + new Vector3(1f, 0f, 0f)) - o).magnitude;
            float y = (t.TransformPoint(local + new Vector3(0f, 1f, 0f)) - o).magnitude;
            float z = (t.TransformPoint(local + new Vector3(0f, 0f, 1f)) - o).magnitude;
            return Math.Max(x, Math.Max(y, z));
        }

        internal void LocalBoxToWorld(Vector3 center, Vector3 half, out Vector3 min, out Vector3 max)
        {
            Transform t = transform;
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3(
                    center.x + ((i & 1) == 0 ? -half.x : half.x),
                    center.y + ((i & 2) == 0 ? -half.y : half.y),
                    center.z + ((i & 4) == 0 ? -half.z : half.z));
                Physics.Grow(ref min, ref max, t.TransformPoint(corner));
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

        internal override void WorldBox(out Vector3 min, out Vector3 max)
        {
            LocalBoxToWorld(center, size * 0.5f, out min, out max);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override void WorldBox(out Vector3 min, out Vector3 max)
        {
            Vector3 c = transform.TransformPoint(center);
            float r = Math.Abs(radius) * WorldScale(center);
            Vector3 e = new Vector3(r, r, r);
            min = c - e;
            max = c + e;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override void WorldBox(out Vector3 min, out Vector3 max)
        {
            // the capsule is the sphere of its radius swept between the two end centres
            float r = Math.Abs(radius);
            float reach = Math.Max(Math.Abs(height) * 0.5f - r, 0f);
            Vector3 axis = direction == 0 ? new Vector3(1f, 0f, 0f) : direction == 2 ? new Vector3(0f, 0f, 1f) : new Vector3(0f, 1f, 0f);
            Vector3 p1 = transform.TransformPoint(center - axis * reach);
            Vector3 p2 = transform.TransformPoint(center + axis * reach);
            float wr = r * WorldScale(center);
            Vector3 e = new Vector3(wr, wr, wr);
            min = p1 - e;
            max = p1 + e;
            Physics.Grow(ref min, ref max, p2 - e);
            Physics.Grow(ref min, ref max, p2 + e);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
    }

    public class Collision
    {
        public GameObject gameObject { get { return ReferenceEquals(collider, null) ? null : collider.gameObject; } }
        public Collider collider { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Collider collider { get; internal set; }
    }

    public struct LayerMask
    {
        // Unity's built-in layers; the game's own layer names get the free user layers (8 up) in the order first asked for
        static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
            null, null, null, null, null, null, null, null };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int index = Array.IndexOf(s_names, layerName);
            if (index >= 0) return index;
            // Unity returns -1 for a name that is not set in the project's layer settings; here
            // the name takes the first free user layer from 8 to 31, and -1 only comes once all of
            // those are taken.
            for (int i = 8; i < s_names.Length; i++)
            {
                if (s_names[i] == null)
                {
                    s_names[i] = layerName;
                    return i;
                }
            }
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }

    public static class Physics
    {
        /// <summary>
        /// Gravity is fixed here at Unity's default; Unity lets Physics.gravity be changed at run
        /// time.
        /// </summary>
        internal static readonly Vector3 s_gravity = new Vector3(0f, -9.81f, 0f);
        const float ContactSlop = 1e-4f;

        class Body
        {
            public Collider collider;
            public Rigidbody rigidbody;
            public Vector3 min, max;
        }

        class Contact
        {
            public Collider a, b;
            public Rigidbody rbA, rbB;
            public bool trigger;
            public Vector3 point;
        }

        static Dictionary<(int, int), Contact> s_contacts = new Dictionary<(int, int), Contact>();

        internal static void Grow(ref Vector3 min, ref Vector3 max, Vector3 p)
        {
            min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
            max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
        }

        static List<Body> LiveBodies(int layerMask)
        {
            List<Body> bodies = new List<Body>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Body body = new Body { collider = c, rigidbody = c.attachedRigidbody };
                c.WorldBox(out body.min, out body.max);
                bodies.Add(body);
            }
            return bodies;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float length = direction.magnitude;
            if (length <= 0f) return false;
            Vector3 dir = direction * (1f / length);
            float best = float.PositiveInfinity;
            foreach (Body body in LiveBodies(layerMask))
            {
                // Each collider is tested by its world box, which for a rotated box is the box
                // around its eight corners; so the hit point and distance for a sphere, capsule or
                // rotated box are those of that enclosing box, not of the shape as Unity reports
                // them.
                if (!RayBox(origin, dir, body.min, body.max, out float t) || t > maxDistance || t >= best) continue;
                best = t;
                hitInfo.collider = body.collider;
                hitInfo.point = origin + dir * t;
            }
            return hitInfo.collider != null;
        }

        // slab test; a ray starting inside a box does not hit it, as in Unity
        static bool RayBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            t = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                float oa = axis == 0 ? o.x : axis == 1 ? o.y : o.z;
                float da = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
                float lo = axis == 0 ? min.x : axis == 1 ? min.y : min.z;
                float hi = axis == 0 ? max.x : axis == 1 ? max.y : max.z;
                if (da == 0f)
                {
                    if (oa < lo || oa > hi) return false;
                    continue;
                }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near > far || near < 0f) return false;
            t = near;
            return true;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> found = new List<Collider>();
            foreach (Body body in LiveBodies(layerMask))
            {
                Vector3 closest = new Vector3(
                    Math.Clamp(position.x, body.min.x, body.max.x),
                    Math.Clamp(position.y, body.min.y, body.max.y),
                    Math.Clamp(position.z, body.min.z, body.max.z));
                if ((closest - position).magnitude <= radius) found.Add(body.collider);
            }
            return found.ToArray();
        }

        static bool Dynamic(Rigidbody rb) { return rb != null && !rb.isKinematic; }

        internal static void Step(float dt)
        {
            if (dt <= 0f) return;

            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
            {
                if (rb.isKinematic) continue;
                if (rb.useGravity) rb.velocity += s_gravity * dt;
                rb.transform.position += rb.velocity * dt;
            }

            List<Body> bodies = LiveBodies(~0);
            Dictionary<(int, int), Contact> current = new Dictionary<(int, int), Contact>();
            for (int i = 0; i < bodies.Count; i++)
            {
                for (int j = i + 1; j < bodies.Count; j++)
                {
                    Body a = bodies[i], b = bodies[j];
                    if (a.rigidbody == null && b.rigidbody == null) continue;
                    if (a.rigidbody != null && a.rigidbody == b.rigidbody) continue;
                    bool trigger = a.collider.isTrigger || b.collider.isTrigger;
                    if (!trigger && !Dynamic(a.rigidbody) && !Dynamic(b.rigidbody)) continue;
                    if (!Overlap(a, b, out Vector3 depth)) continue;

                    Contact contact = new Contact { a = a.collider, b = b.collider, rbA = a.rigidbody, rbB = b.rigidbody, trigger = trigger };
                    // The single contact point is the centre of the two boxes' overlap region,
                    // whereas Unity reports points on the touching surfaces, often more than one.
                    contact.point = new Vector3(
                        (Math.Max(a.min.x, b.min.x) + Math.Min(a.max.x, b.max.x)) * 0.5f,
                        (Math.Max(a.min.y, b.min.y) + Math.Min(a.max.y, b.max.y)) * 0.5f,
                        (Math.Max(a.min.z, b.min.z) + Math.Min(a.max.z, b.max.z)) * 0.5f);
                    if (!trigger) Separate(a, b, depth, bodies);
                    current[Key(a.collider, b.collider)] = contact;
                }
            }

            Dictionary<(int, int), Contact> previous = s_contacts;
            s_contacts = current;
            foreach (KeyValuePair<(int, int), Contact> pair in current)
            {
                Contact before;
                bool had = previous.TryGetValue(pair.Key, out before);
                if (had && before.trigger != pair.Value.trigger)
                {
                    Send(before, "Exit");
                    had = false;
                }
                Send(pair.Value, had ? "Stay" : "Enter");
            }
            foreach (KeyValuePair<(int, int), Contact> pair in previous)
                if (!current.ContainsKey(pair.Key)) Send(pair.Value, "Exit");
        }

        static (int, int) Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }

        // depth is the overlap along each axis; touching boxes (within the slop) count as overlapping
        static bool Overlap(Body a, Body b, out Vector3 depth)
        {
            depth = new Vector3(
                Math.Min(a.max.x, b.max.x) - Math.Max(a.min.x, b.min.x),
                Math.Min(a.max.y, b.max.y) - Math.Max(a.min.y, b.min.y),
                Math.Min(a.max.z, b.max.z) - Math.Max(a.min.z, b.min.z));
            return depth.x >= -ContactSlop && depth.y >= -ContactSlop && depth.z >= -ContactSlop;
        }

        // pushes the non-kinematic side(s) apart along the axis of least overlap and stops their motion into each other
        static void Separate(Body a, Body b, Vector3 depth, List<Body> bodies)
        {
            int axis = depth.x <= depth.y && depth.x <= depth.z ? 0 : depth.y <= depth.z ? 1 : 2;
            float amount = axis == 0 ? depth.x : axis == 1 ? depth.y : depth.z;
            if (amount <= ContactSlop) return;
            float ca = Axis((a.min + a.max) * 0.5f, axis), cb = Axis((b.min + b.max) * 0.5f, axis);
            float sign = ca >= cb ? 1f : -1f;
            bool moveA = Dynamic(a.rigidbody), moveB = Dynamic(b.rigidbody);
            float share = moveA && moveB ? 0.5f : 1f;
            Vector3 unit = axis == 0 ? new Vector3(1f, 0f, 0f) : axis == 1 ? new Vector3(0f, 1f, 0f) : new Vector3(0f, 0f, 1f);
            if (moveA) Push(a.rigidbody, unit * (sign * amount * share), unit, sign, bodies);
            if (moveB) Push(b.rigidbody, unit * (-sign * amount * share), unit, -sign, bodies);
        }

        static void Push(Rigidbody rb, Vector3 offset, Vector3 unit, float outward, List<Body> bodies)
        {
            rb.transform.position += offset;
            foreach (Body body in bodies)
            {
                if (body.rigidbody != rb) continue;
                body.min += offset;
                body.max += offset;
            }
            Vector3 v = rb.velocity;
            float along = v.x * unit.x + v.y * unit.y + v.z * unit.z;
            if (along * outward < 0f) rb.velocity = v - unit * along;
        }

        static float Axis(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }

        static void Send(Contact c, string phase)
        {
            if (c.trigger)
            {
                Deliver(c.a, c.rbA, "OnTrigger" + phase, c.b);
                Deliver(c.b, c.rbB, "OnTrigger" + phase, c.a);
            }
            else
            {
                ContactPoint[] points = { new ContactPoint { point = c.point } };
                Deliver(c.a, c.rbA, "OnCollision" + phase, new Collision { collider = c.b, contacts = points });
                Deliver(c.b, c.rbB, "OnCollision" + phase, new Collision { collider = c.a, contacts = points });
            }
        }

        static void Deliver(Collider self, Rigidbody rb, string message, object arg)
        {
            GameObject go = self.gameObject;
            if (go != null) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (rb != null && rb.gameObject != null && rb.gameObject != go)
                rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
