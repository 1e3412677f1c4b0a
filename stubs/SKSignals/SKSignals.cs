// Stand-in for the SKSignals library (not available here): named signals with 0 to 4 typed arguments. Emitting runs
// the handlers at once, in subscription order, over a copy of the list, so a handler may (un)subscribe. A name that
// was not added, or that was added with other argument types, is reported with a warning and nothing runs.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SKSignals
{
    public abstract class SKSignalBase
    {
        readonly List<Delegate> m_handlers = new List<Delegate>();

        internal void Add(Delegate handler)
        {
            if (handler != null) m_handlers.Add(handler);
        }

        internal void Remove(Delegate handler)
        {
            int i = m_handlers.IndexOf(handler);
            if (i >= 0) m_handlers.RemoveAt(i);
        }

        internal Delegate[] Handlers { get { return m_handlers.ToArray(); } }
    }

    public class SKSignal : SKSignalBase
    {
        internal void Emit() { foreach (Delegate d in Handlers) ((Action)d)(); }
    }

    public class SKSignal<T1> : SKSignalBase
    {
        internal void Emit(T1 a) { foreach (Delegate d in Handlers) ((Action<T1>)d)(a); }
    }

    public class SKSignal<T1, T2> : SKSignalBase
    {
        internal void Emit(T1 a, T2 b) { foreach (Delegate d in Handlers) ((Action<T1, T2>)d)(a, b); }
    }

    public class SKSignal<T1, T2, T3> : SKSignalBase
    {
        internal void Emit(T1 a, T2 b, T3 c) { foreach (Delegate d in Handlers) ((Action<T1, T2, T3>)d)(a, b, c); }
    }

    public class SKSignal<T1, T2, T3, T4> : SKSignalBase
    {
        internal void Emit(T1 a, T2 b, T3 c, T4 d) { foreach (Delegate h in Handlers) ((Action<T1, T2, T3, T4>)h)(a, b, c, d); }
    }

    public class SKSignalManager
    {
        readonly Dictionary<string, SKSignalBase> m_signals = new Dictionary<string, SKSignalBase>();

        static string TypeName(Type t)
        {
            if (!t.IsGenericType) return t.Name;
            List<string> args = new List<string>();
            foreach (Type a in t.GetGenericArguments()) args.Add(TypeName(a));
            return t.Name.Substring(0, t.Name.IndexOf('`')) + "<" + string.Join(", ", args) + ">";
        }

        S Find<S>(string name) where S : SKSignalBase
        {
            if (m_signals.TryGetValue(name, out SKSignalBase signal) && signal is S typed) return typed;
            Debug.LogWarning(signal == null
                ? "SKSignalManager: no signal named '" + name + "'"
                : "SKSignalManager: signal '" + name + "' is a " + TypeName(signal.GetType()) + ", not a " + TypeName(typeof(S)));
            return null;
        }

        public void AddSignal(string name, SKSignal signal) { m_signals[name] = signal; }
        public void AddSignal<T1>(string name, SKSignal<T1> signal) { m_signals[name] = signal; }
        public void AddSignal<T1, T2>(string name, SKSignal<T1, T2> signal) { m_signals[name] = signal; }
        public void AddSignal<T1, T2, T3>(string name, SKSignal<T1, T2, T3> signal) { m_signals[name] = signal; }
        public void AddSignal<T1, T2, T3, T4>(string name, SKSignal<T1, T2, T3, T4> signal) { m_signals[name] = signal; }

        public void SubscribeToSignal(string name, Action handler) { Find<SKSignal>(name)?.Add(handler); }
        public void SubscribeToSignal<T1>(string name, Action<T1> handler) { Find<SKSignal<T1>>(name)?.Add(handler); }
        public void SubscribeToSignal<T1, T2>(string name, Action<T1, T2> handler) { Find<SKSignal<T1, T2>>(name)?.Add(handler); }
        public void SubscribeToSignal<T1, T2, T3>(string name, Action<T1, T2, T3> handler) { Find<SKSignal<T1, T2, T3>>(name)?.Add(handler); }
        public void SubscribeToSignal<T1, T2, T3, T4>(string name, Action<T1, T2, T3, T4> handler) { Find<SKSignal<T1, T2, T3, T4>>(name)?.Add(handler); }

        public void UnsubscribeToSignal(string name, Action handler) { Find<SKSignal>(name)?.Remove(handler); }
        public void UnsubscribeToSignal<T1>(string name, Action<T1> handler) { Find<SKSignal<T1>>(name)?.Remove(handler); }
        public void UnsubscribeToSignal<T1, T2>(string name, Action<T1, T2> handler) { Find<SKSignal<T1, T2>>(name)?.Remove(handler); }
        public void UnsubscribeToSignal<T1, T2, T3>(string name, Action<T1, T2, T3> handler) { Find<SKSignal<T1, T2, T3>>(name)?.Remove(handler); }
        public void UnsubscribeToSignal<T1, T2, T3, T4>(string name, Action<T1, T2, T3, T4> handler) { Find<SKSignal<T1, T2, T3, T4>>(name)?.Remove(handler); }

        public void EmitSignal(string name) { Find<SKSignal>(name)?.Emit(); }
        public void EmitSignal<T1>(string name, T1 a) { Find<SKSignal<T1>>(name)?.Emit(a); }
        public void EmitSignal<T1, T2>(string name, T1 a, T2 b) { Find<SKSignal<T1, T2>>(name)?.Emit(a, b); }
        public void EmitSignal<T1, T2, T3>(string name, T1 a, T2 b, T3 c) { Find<SKSignal<T1, T2, T3>>(name)?.Emit(a, b, c); }
        public void EmitSignal<T1, T2, T3, T4>(string name, T1 a, T2 b, T3 c, T4 d) { Find<SKSignal<T1, T2, T3, T4>>(name)?.Emit(a, b, c, d); }
    }
}
