/*
 * Turns each live particle of the assigned system to face its direction of travel every frame,
 * plus a fixed extra yaw. Particles are copied into a reused buffer, their rotation3D is
 * rewritten, and the same count is written back. With velocity over lifetime off, each particle's
 * own velocity is used; with it on, one direction built from the module's constant x, y and z
 * applies to all.
 */
using Utils;
using UnityEngine;

namespace Utils.Particles
{
    [RequireComponent(typeof(ParticleSystem))]
    public class AlignToDir : MonoBehaviour
    {
        public ParticleSystem m_particlesSystem;
        /// <summary>
        /// GetParticles fills at most the buffer length, so any particles beyond the first 64 keep
        /// their rotation.
        /// </summary>
        ParticleSystem.Particle[] m_particles = new ParticleSystem.Particle[64];
        public float m_addYrotation;

        void Update()
        {
            if (!m_particlesSystem.velocityOverLifetime.enabled)
            {
                int count = m_particlesSystem.GetParticles(m_particles);
                for (int i = 0; i < count; i++)
                {
                    // Speeds under 0.1 (squared under 0.01) are skipped because a near-zero vector
                    // gives no usable look direction. Velocity (1,0,0) gives Euler (0,90,0); with
                    // m_addYrotation 90 that becomes (0,180,0).
                    if (m_particles[i].velocity.sqrMagnitude < 0.01f) continue;

                    m_particles[i].rotation3D = Quaternion.LookRotation(m_particles[i].velocity).eulerAngles
                        + new Vector3(0, m_addYrotation, 0f);
                }
                
                m_particlesSystem.SetParticles(m_particles, count);
            }
            else
            {
                // WARN!!! It works only for constant velocity
                Vector3 dir = new Vector3(
                    m_particlesSystem.velocityOverLifetime.x.constant,
                    m_particlesSystem.velocityOverLifetime.y.constant,
                    m_particlesSystem.velocityOverLifetime.z.constant);

                int count = m_particlesSystem.GetParticles(m_particles);
                for (int i = 0; i < count; i++)
                {
                    if (dir.sqrMagnitude < 0.01f) continue;

                    m_particles[i].rotation3D = Quaternion.LookRotation(dir).eulerAngles
                        + new Vector3(0, m_addYrotation, 0f);
                }

                m_particlesSystem.SetParticles(m_particles, count);
            }
        }
    }
}
