// Stand-in for Unity's Animator and its state types (Unity is not available here): parameters are kept and readable;
// there is no state graph, so the current state is the one last given to Play (nothing before that) and triggers stay
// set. There are no clips, so a state has no length and its normalized time stays where Play put it. The stand-in has
// one layer, "Base Layer"; a layer index of -1 means that layer.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        int m_shortNameHash, m_fullPathHash;
        float m_normalizedTime, m_length;

        internal AnimatorStateInfo(int shortNameHash, int fullPathHash, float normalizedTime, float length)
        {
            m_shortNameHash = shortNameHash;
            m_fullPathHash = fullPathHash;
            m_normalizedTime = normalizedTime;
            m_length = length;
        }

        public int shortNameHash { get { return m_shortNameHash; } }
        public int fullPathHash { get { return m_fullPathHash; } }
        public float normalizedTime { get { return m_normalizedTime; } }
        public float length { get { return m_length; } }

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_fullPathHash || hash == m_shortNameHash;
        }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        const string BaseLayer = "Base Layer";

        readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
        string m_state;
        float m_normalizedTime;

        // 32-bit FNV-1a of the characters
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char ch in name)
            {
                hash ^= ch;
                hash *= 16777619;
            }
            return (int)hash;
        }

        public void SetFloat(string name, float value) { m_floats[name] = value; }
        public float GetFloat(string name) { return m_floats.TryGetValue(name, out float v) ? v : 0f; }

        // a trigger reads as a bool, true until a transition would use it; there are no transitions here
        public void SetTrigger(string name) { m_bools[name] = true; }
        public bool GetBool(string name) { return m_bools.TryGetValue(name, out bool v) && v; }

        public int GetLayerIndex(string layerName) { return layerName == BaseLayer ? 0 : -1; }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_state = stateName;
            m_normalizedTime = normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (m_state == null) return new AnimatorStateInfo(0, 0, 0f, 0f);
            return new AnimatorStateInfo(StringToHash(m_state), StringToHash(BaseLayer + "." + m_state), m_normalizedTime, 0f);
        }

        // as Unity does by default, disabling the animator drops its state and parameters
        void OnDisable()
        {
            m_state = null;
            m_normalizedTime = 0f;
            m_floats.Clear();
            m_bools.Clear();
        }
    }
}
