// Stand-in for UnityEngine.GameObject (Unity is not available here): components, active state, tags, messages and the
// object life cycle (Awake / OnEnable / Start scheduling / OnDisable / OnDestroy).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates UnityEngine.GameObject: components sit in a list in the order they were added,
    /// every object not yet destroyed sits in a static list that Find and the tag lookups scan, and
    /// activation, destruction and messages are passed to EngineHost.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_all = new List<GameObject>();
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_dontDestroyOnLoad;
        Transform m_transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            tag = "Untagged";
            m_transform = rect ? new RectTransform() : new Transform();
            Attach(m_transform);
            s_all.Add(this);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; }
        public int layer { get; set; }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy
        {
            get { return !m_destroyed && m_activeSelf && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); }
        }
        /// <summary>
        /// The tag is compared as plain text here, so an undefined tag just gives false, unlike
        /// Unity, which reports an error for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                if (m_transform.GetType() == type) return m_transform;
                RectTransform rect = new RectTransform();
                m_transform.MoveTo(rect);
                m_components[m_components.IndexOf(m_transform)] = rect;
                rect.m_gameObject = this;
                m_transform = rect;
                return rect;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (activeInHierarchy) EngineHost.Activate(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in m_components)
                if (c.GetType().Name == type) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_components)
                if (c is T t) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }
        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in m_components)
                if (c is T t) list.Add(t);
            foreach (Transform child in m_transform.m_children.ToArray())
                child.gameObject.CollectInChildren(list, includeInactive);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }
        /// <summary>
        /// Objects are collected whether or not they are active, unlike Unity, whose default skips
        /// inactive objects.
        /// </summary>
        public T[] GetComponentsInParent<T>()
        {
            List<T> list = new List<T>();
            for (Transform t = m_transform; t != null; t = t.parent)
                list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }
        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            for (Transform t = m_transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        public void SetActive(bool value)
        {
            if (m_destroyed || value == m_activeSelf) return;
            bool wasActive = activeInHierarchy;
            m_activeSelf = value;
            if (activeInHierarchy && !wasActive) ActivateTree();
            else if (!activeInHierarchy && wasActive) DeactivateTree();
        }

        // runs Awake / OnEnable on every component of the active part of this hierarchy, parents first
        internal void ActivateTree()
        {
            if (!activeInHierarchy) return;
            foreach (Component c in m_components.ToArray())
                if (!c.m_destroyed && activeInHierarchy) EngineHost.Activate(c);
            foreach (Transform child in m_transform.m_children.ToArray())
                if (child.gameObject.m_activeSelf && activeInHierarchy) child.gameObject.ActivateTree();
        }

        internal void DeactivateTree()
        {
            foreach (Component c in m_components.ToArray())
                EngineHost.Deactivate(c);
            foreach (Transform child in m_transform.m_children.ToArray())
                if (child.gameObject.m_activeSelf) child.gameObject.DeactivateTree();
        }

        internal override void DestroyNow()
        {
            if (m_destroyed) return;
            if (activeInHierarchy) DeactivateTree();
            DestroyTree();
            if (m_transform.parent != null) m_transform.parent.m_children.Remove(m_transform);
            m_transform.m_parent = null;
        }

        void DestroyTree()
        {
            foreach (Transform child in m_transform.m_children.ToArray())
                child.gameObject.DestroyTree();
            foreach (Component c in m_components.ToArray())
            {
                EngineHost.CallDestroy(c);
                c.m_destroyed = true;
            }
            m_destroyed = true;
            s_all.Remove(this);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
                foreach (Component c in m_components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_destroyed) received |= EngineHost.CallMessage(mb, methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        /// <summary>
        /// The options argument is ignored, so no error is logged when nothing receives the
        /// message, unlike Unity with RequireReceiver.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>())
                EngineHost.CallMessage(mb, methodName, parameter, true);
        }

        /// <summary>
        /// Only the exact name is matched, so a path with slashes finds nothing, unlike Unity,
        /// which follows the path.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in s_all)
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in s_all)
                if (go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return s_all.FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray();
        }
    }
}
