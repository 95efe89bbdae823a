/*
 * Drives a fire effect's particles, sound and laser lines. MaxDist stretches bullet particles and
 * lines to a given length. BeginFire grows the line widths in, and EndFire stops emission and
 * sound, shrinks the lines out and returns the delay after which WeaponController destroys the
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utils;

namespace Core.Weapon
{
    public class WeaponViewEffect : MonoBehaviour
    {
        public bool InFire { get; private set; }

        public ParticleSystem[] m_particles;
        public SoundLooper m_sound;

        public ParticleSystem[] m_bullets;
        public LineRenderer[] m_lines;

        public bool m_linesStartAnim = true;
        public float m_linesEndAnimTime = .2f;

        public float MaxDist
        {
            set
            {
                foreach (var particle in m_bullets)
                {
                    var mainModule = particle.main;
                    // Lifetime is distance over start speed, so particles die at the set distance,
                    // e.g. 20 / 40 gives 0.5 s; a zero start speed makes this divide by zero.
                    mainModule.startLifetimeMultiplier = value / particle.main.startSpeed.constant;
                }

                Vector3 vLocalPos = new Vector3(0, 0, value);
                foreach (var lineRenderer in m_lines)
                {
                    lineRenderer.SetPosition(1, vLocalPos);

                    //Fix particle position
                    for (int i = 0; i < lineRenderer.transform.childCount; ++i)
                    {
                        // Child objects of each line are moved to its far end so they sit where
                        // the beam stops.
                        lineRenderer.transform.GetChild(i).localPosition = vLocalPos;
                    }
                }
            }
        }

        public void BeginFire()
        {
            InFire = true;

            if (m_linesStartAnim)
            {
                foreach (var line in m_lines)
                {
                    StartCoroutine(AnimateLaserStart(line));
                }
            }
        }
        public float EndFire()
        {
            InFire = false;

            float fDuration = 0f;
            foreach (var ps in m_particles)
            {
                if (fDuration < ps.main.duration)
                {
                    fDuration = ps.main.duration;
                }
                // Stops emitting but lets live particles finish.
                ps.Stop(false, ParticleSystemStopBehavior.StopEmitting);
            }

            if (m_sound != null)
            {
                m_sound.Stop();
            }

            foreach (var line in m_lines)
            {
                StartCoroutine(AnimateLaserEnd(line));
            }

            // WeaponController passes this value to Destroy as the delay.
            return 2f;
        }

        System.Collections.IEnumerator AnimateLaserStart(LineRenderer laser)
        {
            float fStart = Time.time;
            while (true)
            {
                // Width ramps from 0 to 3 over 0.2 s.
                laser.widthMultiplier = ((Time.time - fStart) / 0.2f) * 3f;
                if ((Time.time - fStart) > 0.2f)
                {
                    break;
                }
                yield return null;
            }

            // Once the ramp is done the line's end is reset to the local origin, so the line stays
            // collapsed until MaxDist is set again.
            laser.SetPosition(1, Vector3.zero);
        }

        System.Collections.IEnumerator AnimateLaserEnd(LineRenderer laser)
        {
            float fStart = Time.time;
            yield return null;
            while (true)
            {
                float fTimeDif = Time.time - fStart;
                if (fTimeDif > 0)
                {
                    // Width falls from 1 to 0 over m_linesEndAnimTime; with the default 0.2 it is
                    // 0.5 at 0.1 s.
                    laser.widthMultiplier = 1f - (fTimeDif / m_linesEndAnimTime);
                }

                if ((Time.time - fStart) > m_linesEndAnimTime)
                {
                    break;
                }
                yield return null;
            }

            laser.SetPosition(1, Vector3.zero);
        }
    }
}
