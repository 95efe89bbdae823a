/*
 * Plays a sound whenever the particle count drops from one frame to the next, cycling through
 * every AudioSource on the object in turn.
 */
using UnityEngine;

namespace Utils.Particles
{
    [RequireComponent(typeof(ParticleSystem))]
    [RequireComponent(typeof(AudioSource))]
    public class PlaySoundOnParticleDeath : MonoBehaviour
    {
        public ParticleSystem m_particles;
        AudioSource[] m_audio;

        int m_oldParticlesCount = 0;
        int m_nextAudioSource = 0;

        void Start()
        {
            m_audio = GetComponents<AudioSource>();
        }
        // Update is called once per frame
        void Update()
        {
            // The count is net, so deaths offset by births in the same frame go unheard, and
            // several deaths in one frame still give only one sound.
            if (m_oldParticlesCount > m_particles.particleCount)
            {
                m_audio[m_nextAudioSource].Play();
                m_nextAudioSource++;
                if (m_nextAudioSource >= m_audio.Length)
                    m_nextAudioSource = 0;
            }
            m_oldParticlesCount = m_particles.particleCount;
        }
    }

}
