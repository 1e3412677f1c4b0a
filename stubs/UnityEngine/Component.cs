// Stand-in for UnityEngine's Component, Behaviour, MonoBehaviour and ScriptableObject (Unity is not available here).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awoken, m_enableCalled, m_started;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
        public bool CompareTag(string t) { return m_gameObject.CompareTag(t); }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
        public Component GetComponent(string type) { return m_gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>() { return m_gameObject.GetComponentsInParent<T>(); }

        public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_gameObject.BroadcastMessage(methodName, parameter, options); }

        internal override void DestroyNow()
        {
            // Destroying a Transform is silently skipped here; Unity refuses it too but logs an
            // error telling you to destroy the GameObject instead.
            if (m_destroyed || this is Transform) return;
            EngineHost.Deactivate(this);
            EngineHost.CallDestroy(this);
            m_gameObject.m_components.Remove(this);
            m_destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (m_gameObject == null || !m_gameObject.activeInHierarchy) return;
                if (value) EngineHost.Activate(this);
                else EngineHost.Deactivate(this);
            }
        }
        public bool isActiveAndEnabled { get { return m_enabled && m_gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();
        internal readonly List<EngineHost.Invocation> m_invokes = new List<EngineHost.Invocation>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine, null);
            m_coroutines.Add(co);
            co.Resume();
            return co;
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = EngineHost.InvokeMethod(this, methodName, value) as IEnumerator;
            if (routine == null) return null;
            Coroutine co = StartCoroutine(routine);
            if (co != null) co.m_methodName = methodName;
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in m_coroutines.ToArray())
                if (co.m_routine == routine) co.Stop();
        }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in m_coroutines.ToArray())
                if (co.m_methodName == methodName) co.Stop();
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine co in m_coroutines.ToArray()) co.Stop();
        }

        public void Invoke(string methodName, float time) { EngineHost.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { m_invokes.Clear(); }
        public void CancelInvoke(string methodName) { m_invokes.RemoveAll(i => i.methodName == methodName); }
        public bool IsInvoking() { return m_invokes.Count > 0; }
        public bool IsInvoking(string methodName) { return m_invokes.Exists(i => i.methodName == methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            so.Created();
            return so;
        }

        internal void Created()
        {
            EngineHost.InvokeMethod(this, "Awake", null);
            EngineHost.InvokeMethod(this, "OnEnable", null);
        }
    }
}
