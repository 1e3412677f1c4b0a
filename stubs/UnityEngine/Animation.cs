// Stand-in for Unity's Animator and its state types (Unity is not available here): parameters are kept and readable;
// there is no state graph. A layer's current state is the one last given to Play, or started by its clip's trigger or
// as its layer's entry state; other triggers stay set. A state plays only the clip the host registers for it
// (AnimatorStateClip): its length, looping (the normalized time counts the loops, as Unity's does), its speed scaled by
// a float parameter, the events it calls by name on the object as the engine does (when playback passes their time,
// either way), and a local rotation it sets on a child over its length. Without a clip a state has no length and its
// normalized time stays where Play put it. Layer 0 is "Base Layer", the clips' other layers follow in order; a layer
// index of -1 means the state's own layer.
using System;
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

    /// <summary>Host side: what the animator controller and the clip hold for one state (see the top of the file); the
    /// rotation is set on the child at rotatePath, from rotateFrom to rotateTo (Euler angles) over the length.</summary>
    [Serializable]
    public class AnimatorStateClip
    {
        public string state;
        public string layer = "Base Layer";
        public float length = 1f;
        public bool loop;
        public bool entry;
        public string trigger;
        public string speedParameter;
        public List<AnimationEvent> events = new List<AnimationEvent>();
        public string rotatePath;
        public Vector3 rotateFrom, rotateTo;
    }

    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        const string BaseLayer = "Base Layer";

        class Playing
        {
            public string state;
            public float time;
            public AnimatorStateClip clip;
        }

        readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
        readonly Dictionary<int, Playing> m_playing = new Dictionary<int, Playing>();
        /// <summary>Host side: the clips of this animator's states.</summary>
        public List<AnimatorStateClip> clips = new List<AnimatorStateClip>();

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

        // a trigger that starts a clip's state is used by that transition; any other reads as a bool, true from then on
        public void SetTrigger(string name)
        {
            AnimatorStateClip clip = clips.Find(c => c.trigger == name);
            if (clip != null) Play(clip.state, GetLayerIndex(clip.layer), 0f);
            else m_bools[name] = true;
        }
        public bool GetBool(string name) { return m_bools.TryGetValue(name, out bool v) && v; }

        List<string> Layers()
        {
            List<string> layers = new List<string> { BaseLayer };
            foreach (AnimatorStateClip clip in clips)
                if (!layers.Contains(clip.layer)) layers.Add(clip.layer);
            return layers;
        }

        public int GetLayerIndex(string layerName) { return Layers().IndexOf(layerName); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            AnimatorStateClip clip = clips.Find(c => c.state == stateName && (layer < 0 || GetLayerIndex(c.layer) == layer));
            if (layer < 0) layer = clip != null ? GetLayerIndex(clip.layer) : 0;
            m_playing[layer] = new Playing { state = stateName, time = normalizedTime, clip = clip };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (!m_playing.TryGetValue(Math.Max(layerIndex, 0), out Playing p)) return new AnimatorStateInfo(0, 0, 0f, 0f);
            return new AnimatorStateInfo(StringToHash(p.state), StringToHash(Layers()[Math.Max(layerIndex, 0)] + "." + p.state), p.time,
                p.clip != null ? p.clip.length : 0f);
        }

        // triggers take effect at once here and no transitions are modelled, so a zero-time update has nothing to do
        public void Update(float deltaTime) { }
        public bool IsInTransition(int layerIndex) { return false; }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(0, 0, 0f, 0f); }

        void OnEnable()
        {
            foreach (AnimatorStateClip clip in clips)
                if (clip.entry) Play(clip.state, GetLayerIndex(clip.layer), 0f);
        }

        // each playing clip moves on by the frame's time, sets its rotation, then calls the events it passed
        void Update()
        {
            foreach (Playing p in new List<Playing>(m_playing.Values))
            {
                AnimatorStateClip clip = p.clip;
                if (clip == null || clip.length <= 0f) continue;
                float from = p.time;
                float to = from + Time.deltaTime * (clip.speedParameter != null ? GetFloat(clip.speedParameter) : 1f) / clip.length;
                p.time = clip.loop ? to : Mathf.Clamp01(to);
                if (!clip.loop) to = p.time;
                float turns = clip.loop ? Mathf.Floor(from) : 0f;
                Transform child = clip.rotatePath != null ? transform.Find(clip.rotatePath) : null;
                if (child != null) child.localEulerAngles = Vector3.Lerp(clip.rotateFrom, clip.rotateTo, p.time - (clip.loop ? Mathf.Floor(p.time) : 0f));
                foreach (AnimationEvent e in clip.events)
                    for (int loop = clip.loop ? -1 : 0; loop <= (clip.loop ? 1 : 0); loop++)
                    {
                        float at = e.time / clip.length + loop + turns;
                        if (to > from ? from < at && at <= to : to <= at && at < from) gameObject.SendMessage(e.functionName);
                    }
            }
        }

        // as Unity does by default, disabling the animator drops its states and parameters
        void OnDisable()
        {
            m_playing.Clear();
            m_floats.Clear();
            m_bools.Clear();
        }
    }
}
