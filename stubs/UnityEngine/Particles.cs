// Stand-in for Unity's ParticleSystem (Unity is not available here): no particles are drawn; the system keeps its
// settings and its play state, and its time runs with scaled time while playing (wrapping when looping, stopping at
// the duration otherwise). Play and Stop act on child systems too, as Unity's do by default.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            float m_constant;
            float m_curveMultiplier;
            AnimationCurve m_curve;

            public MinMaxCurve(float constant)
            {
                m_constant = constant;
                m_curveMultiplier = 0f;
                m_curve = null;
            }

            public MinMaxCurve(float multiplier, AnimationCurve curve)
            {
                m_constant = 0f;
                m_curveMultiplier = multiplier;
                m_curve = curve;
            }

            public float Evaluate(float time)
            {
                return m_curve != null ? m_curve.Evaluate(time) * m_curveMultiplier : m_constant;
            }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct SizeOverLifetimeModule
        {
            readonly ParticleSystem m_system;

            internal SizeOverLifetimeModule(ParticleSystem system) { m_system = system; }

            public MinMaxCurve size { get { return m_system.m_size; } set { m_system.m_size = value; } }
        }

        float m_duration = 5f;
        bool m_loop = true;
        bool m_playOnAwake = true;
        float m_startSize = 1f;
        MinMaxCurve m_size = new MinMaxCurve(1f);
        float m_time;
        bool m_playing;
        bool m_paused;

        public float duration { get { return m_duration; } set { m_duration = Mathf.Max(0.05f, value); } }
        public bool loop { get { return m_loop; } set { m_loop = value; } }
        public bool playOnAwake { get { return m_playOnAwake; } set { m_playOnAwake = value; } }
        public float startSize { get { return m_startSize; } set { m_startSize = value; } }
        public float time { get { return m_time; } set { m_time = Mathf.Clamp(value, 0f, m_duration); } }
        public bool isPlaying { get { return m_playing; } }
        public SizeOverLifetimeModule sizeOverLifetime { get { return new SizeOverLifetimeModule(this); } }

        public void Play()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
            {
                // a stopped system starts over; a paused one goes on from where it is
                if (!ps.m_playing && !ps.m_paused) ps.m_time = 0f;
                ps.m_playing = true;
                ps.m_paused = false;
            }
        }

        public void Stop()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
            {
                ps.m_playing = false;
                ps.m_paused = false;
            }
        }

        // moves the time on by t and leaves the system paused, as Unity does
        public void Simulate(float t, bool withChildren, bool restart)
        {
            ParticleSystem[] systems = withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
            foreach (ParticleSystem ps in systems)
            {
                if (restart) ps.m_time = 0f;
                ps.Advance(t);
                ps.m_playing = false;
                ps.m_paused = true;
            }
        }

        void Advance(float dt)
        {
            m_time += dt;
            if (m_time < m_duration) return;
            if (m_loop)
            {
                m_time %= m_duration;
            }
            else
            {
                m_time = m_duration;
                m_playing = false;
            }
        }

        void OnEnable()
        {
            if (!m_playOnAwake) return;
            m_time = 0f;
            m_playing = true;
            m_paused = false;
        }

        void OnDisable()
        {
            m_playing = false;
            m_paused = false;
        }

        void Update()
        {
            if (m_playing) Advance(Time.deltaTime);
        }
    }
}
