// Stand-in for Unity's UnityEvent and UnityAction (Unity is not available here). Persistent listeners are what the
// inspector wires to an event (an object and the name of its method); they are copied with the object and point at
// the copy, and run first. Runtime listeners (AddListener) run after them, in the order they were added; a copied
// object (Instantiate) starts with none, as in Unity.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object m_target;
        public string m_methodName;

        // a method of one parameter gets the event's argument; a method of none is called without it
        internal void Invoke(object[] args)
        {
            if (m_target == null) return;
            foreach (MethodInfo m in m_target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (m.Name != m_methodName) continue;
                int count = m.GetParameters().Length;
                if (count == 0) { m.Invoke(m_target, null); return; }
                if (args != null && count == args.Length) { m.Invoke(m_target, args); return; }
            }
        }

        internal static PersistentCall From(Delegate call)
        {
            return new PersistentCall { m_target = (Object)call.Target, m_methodName = call.Method.Name };
        }
    }

    public class UnityEvent
    {
        readonly List<UnityAction> m_calls = new List<UnityAction>();
        List<PersistentCall> m_persistentCalls = new List<PersistentCall>();

        public void AddListener(UnityAction call) { m_calls.Add(call); }
        public void RemoveListener(UnityAction call) { m_calls.RemoveAll(c => c.Equals(call)); }

        // host side: the wiring the inspector would save with the object (the call's target must be an Object)
        public void AddPersistentListener(UnityAction call) { m_persistentCalls.Add(PersistentCall.From(call)); }

        public void Invoke()
        {
            foreach (PersistentCall call in m_persistentCalls.ToArray()) call.Invoke(null);
            foreach (UnityAction call in m_calls.ToArray()) call();
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();
        List<PersistentCall> m_persistentCalls = new List<PersistentCall>();

        public void AddListener(UnityAction<T0> call) { m_calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_calls.RemoveAll(c => c.Equals(call)); }

        // host side, as above; the method may take the event's argument or none
        public void AddPersistentListener(UnityAction<T0> call) { m_persistentCalls.Add(PersistentCall.From(call)); }
        public void AddPersistentListener(UnityAction call) { m_persistentCalls.Add(PersistentCall.From(call)); }

        public void Invoke(T0 arg0)
        {
            foreach (PersistentCall call in m_persistentCalls.ToArray()) call.Invoke(new object[] { arg0 });
            foreach (UnityAction<T0> call in m_calls.ToArray()) call(arg0);
        }
    }
}
