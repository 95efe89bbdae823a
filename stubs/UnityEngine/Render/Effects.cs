// Stand-in for the engine's particles, audio and animator (ParticleSystem, AudioClip, AudioSource, Animator): particles simulated from Time.time, play state for a clip's length, animator parameters kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct Particle
        {
            public Vector3 velocity { get; set; }
            public Vector3 rotation3D { get; set; }
            public float remainingLifetime { get; set; }
        }

        /// <summary>
        /// A view onto the system: setting a property on a copy changes the system.
        /// </summary>
        public struct MainModule
        {
            readonly ParticleSystem m_ps;
            internal MainModule(ParticleSystem ps) { m_ps = ps; }

            public float duration { get { return m_ps.m_fDuration; } }
            public MinMaxCurve startSpeed { get { return m_ps.m_fStartSpeed; } set { m_ps.m_fStartSpeed = value.constant; } }

            /// <summary>
            /// With constant curves the multiplier is the constant itself, as in the engine.
            /// </summary>
            public float startLifetimeMultiplier { get { return m_ps.m_fStartLifetime; } set { m_ps.m_fStartLifetime = value; } }
        }

        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem m_ps;
            internal VelocityOverLifetimeModule(ParticleSystem ps) { m_ps = ps; }

            public bool enabled { get { return m_ps.m_bVelEnabled; } set { m_ps.m_bVelEnabled = value; } }
            public MinMaxCurve x { get { return m_ps.m_vVel.x; } set { m_ps.m_vVel.x = value.constant; } }
            public MinMaxCurve y { get { return m_ps.m_vVel.y; } set { m_ps.m_vVel.y = value.constant; } }
            public MinMaxCurve z { get { return m_ps.m_vVel.z; } set { m_ps.m_vVel.z = value.constant; } }
        }

        [SerializeField] float m_fDuration = 5f;
        [SerializeField] int m_iMaxParticles = 1000;
        [SerializeField] float m_fStartLifetime = 5f;
        [SerializeField] float m_fStartSpeed = 5f;
        [SerializeField] float m_fRate = 10f;
        [SerializeField] bool m_bVelEnabled;
        [SerializeField] Vector3 m_vVel;

        /// <summary>
        /// Run-time state, kept in one object so that a clone starts afresh instead of copying it.
        /// </summary>
        sealed class State
        {
            public readonly List<Particle> m_particles = new List<Particle>();
            public bool m_bEmitting = true;
            public float m_fSimTime = Time.time, m_fToEmit;
        }

        [System.NonSerialized] readonly State m_state = new State();

        public MainModule main { get { return new MainModule(this); } }
        public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }

        /// <summary>
        /// Particles emitted per second (the engine's obsolete shortcut to emission.rateOverTime).
        /// </summary>
        public float emissionRate { get { return m_fRate; } set { m_fRate = value; } }

        public int particleCount { get { Simulate(); return m_state.m_particles.Count; } }

        /// <summary>
        /// Brings the particles up to Time.time: they age, and while it emits new ones are born at the rate. A system
        /// emits from its creation until stopped (it plays on awake and loops); an inactive object's system stands still.
        /// </summary>
        void Simulate()
        {
            float fDt = Time.time - m_state.m_fSimTime;
            m_state.m_fSimTime = Time.time;
            if (fDt <= 0f || !gameObject.activeInHierarchy)
            {
                return;
            }
            for (int i = m_state.m_particles.Count - 1; i >= 0; i--)
            {
                Particle p = m_state.m_particles[i];
                p.remainingLifetime -= fDt;
                if (p.remainingLifetime <= 0f)
                {
                    m_state.m_particles.RemoveAt(i);
                }
                else
                {
                    m_state.m_particles[i] = p;
                }
            }
            if (m_state.m_bEmitting)
            {
                m_state.m_fToEmit += m_fRate * fDt;
                for (; m_state.m_fToEmit >= 1f; m_state.m_fToEmit -= 1f)
                {
                    // A particle born earlier in this step has aged since, and one older than its lifetime is gone.
                    float fAge = (m_state.m_fToEmit - 1f) / m_fRate;
                    if (m_state.m_particles.Count < m_iMaxParticles && fAge < m_fStartLifetime)
                    {
                        m_state.m_particles.Add(new Particle { velocity = transform.forward * m_fStartSpeed, remainingLifetime = m_fStartLifetime - fAge });
                    }
                }
            }
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (ParticleSystem ps in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this })
            {
                ps.Simulate();
                ps.m_state.m_bEmitting = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
                {
                    ps.m_state.m_particles.Clear();
                }
            }
        }

        /// <summary>
        /// Copies up to the array's length of live particles into it and returns how many.
        /// </summary>
        public int GetParticles(Particle[] particles)
        {
            Simulate();
            int n = Mathf.Min(particles.Length, m_state.m_particles.Count);
            m_state.m_particles.CopyTo(0, particles, 0, n);
            return n;
        }

        /// <summary>
        /// Replaces the live particles with the first size entries of the array.
        /// </summary>
        public void SetParticles(Particle[] particles, int size)
        {
            Simulate();
            m_state.m_particles.Clear();
            for (int i = 0; i < size && i < particles.Length; i++)
            {
                m_state.m_particles.Add(particles[i]);
            }
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>
    /// Plays nothing audible: a played clip counts as playing for its length (for ever when looping) until Stop.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        float m_fStartTime;
        bool m_bPlaying;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;

        public bool isPlaying
        {
            get { return m_bPlaying && clip != null && (loop || Time.time < m_fStartTime + clip.length); }
        }

        public void Play()
        {
            m_fStartTime = Time.time;
            m_bPlaying = clip != null;
        }

        public void Stop()
        {
            m_bPlaying = false;
        }
    }

    /// <summary>
    /// Keeps its parameters; a set trigger stays set until reset (there is no state machine to consume it).
    /// </summary>
    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_params = new Dictionary<string, object>();

        public void SetTrigger(string name) { m_params[name] = true; }
        public void ResetTrigger(string name) { m_params[name] = false; }
        public void SetBool(string name, bool value) { m_params[name] = value; }
        public void SetInteger(string name, int value) { m_params[name] = value; }
        public void SetFloat(string name, float value) { m_params[name] = value; }

        public int GetInteger(string name) { object o; return m_params.TryGetValue(name, out o) && o is int ? (int)o : 0; }
    }
}
