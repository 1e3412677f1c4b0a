// Stand-in for Unity's UnityEvent and UnityAction (Unity is not available here): runtime listeners, called in the
// order they were added when Invoke() runs. A copied object (Instantiate) starts with no listeners, as in Unity.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> m_calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_calls.Add(call); }
        public void RemoveListener(UnityAction call) { m_calls.RemoveAll(c => c.Equals(call)); }

        public void Invoke()
        {
            foreach (UnityAction call in m_calls.ToArray()) call();
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { m_calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_calls.RemoveAll(c => c.Equals(call)); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in m_calls.ToArray()) call(arg0);
        }
    }
}
