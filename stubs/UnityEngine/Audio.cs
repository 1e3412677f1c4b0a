// Stand-in for Unity's AudioSource, AudioClip and the audio mixer types (Unity is not available here): no sound is
// made; a source keeps its settings and counts down the clip it plays (in real time, scaled by pitch) so isPlaying
// turns false when the clip ends.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        int m_samples;
        int m_frequency;

        AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_samples = lengthSamples, m_frequency = frequency };
        }

        public float length { get { return m_frequency > 0 ? (float)m_samples / m_frequency : 0f; } }
    }

    public class AudioSource : Behaviour
    {
        AudioClip m_clip;
        float m_volume = 1f;
        float m_pitch = 1f;
        bool m_loop;
        int m_priority = 128;
        bool m_playOnAwake = true;
        AudioMixerGroup m_outputAudioMixerGroup;
        bool m_playing;
        float m_time;
        List<float> m_oneShotsLeft = new List<float>();

        public AudioClip clip { get { return m_clip; } set { m_clip = value; } }
        public float volume { get { return m_volume; } set { m_volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_pitch; } set { m_pitch = value; } }
        public bool loop { get { return m_loop; } set { m_loop = value; } }
        public int priority { get { return m_priority; } set { m_priority = Mathf.Clamp(value, 0, 256); } }
        public bool playOnAwake { get { return m_playOnAwake; } set { m_playOnAwake = value; } }
        public AudioMixerGroup outputAudioMixerGroup { get { return m_outputAudioMixerGroup; } set { m_outputAudioMixerGroup = value; } }
        public bool isPlaying { get { return m_playing || m_oneShotsLeft.Count > 0; } }

        public void Play()
        {
            if (m_clip == null) return;
            m_playing = true;
            m_time = 0f;
        }

        public void Stop()
        {
            m_playing = false;
            m_time = 0f;
            m_oneShotsLeft.Clear();
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null && clip.length > 0f) m_oneShotsLeft.Add(clip.length);
        }

        void OnEnable()
        {
            if (m_playOnAwake) Play();
        }

        void OnDisable()
        {
            Stop();
        }

        /// <summary>
        /// Playback advances by the absolute pitch, so a negative pitch still runs forward here,
        /// whereas Unity plays a clip backwards at negative pitch.
        /// </summary>
        void Update()
        {
            float step = Time.unscaledDeltaTime * Mathf.Abs(m_pitch);
            if (m_playing && m_clip != null)
            {
                m_time += step;
                if (m_time >= m_clip.length)
                {
                    if (m_loop && m_clip.length > 0f) m_time %= m_clip.length;
                    else EndClip();
                }
            }
            for (int i = m_oneShotsLeft.Count - 1; i >= 0; i--)
            {
                m_oneShotsLeft[i] -= step;
                if (m_oneShotsLeft[i] <= 0f) m_oneShotsLeft.RemoveAt(i);
            }
        }

        void EndClip()
        {
            m_playing = false;
            m_time = 0f;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }

    public class AudioMixerSnapshot : Object
    {
        // not part of Unity's API: the snapshot last transitioned to and the time it was given, for a run to read
        public static AudioMixerSnapshot lastTransitioned { get; private set; }
        public static float lastTransitionTime { get; private set; }

        /// <summary>
        /// Only records the snapshot and the time; Unity's mixer blends to the snapshot's settings
        /// over timeToReach seconds.
        /// </summary>
        public void TransitionTo(float timeToReach)
        {
            lastTransitioned = this;
            lastTransitionTime = timeToReach;
        }
    }
}
