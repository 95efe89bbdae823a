/*
 * Plays clips through this object's AudioSource. When looping, a coroutine waits m_loopTime
 * seconds, picks a random clip if any are set, plays it and repeats for as long as it runs;
 * otherwise enabling plays one random clip at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Utils
{
    public class SoundLooper : MonoBehaviour
    {
        public float m_loopTime;
        public bool m_loop = true;
        public AudioClip[] m_randomClips;

        AudioSource m_source;
        public void Stop()
        {
            StopAllCoroutines();
            if (m_source != null)
                m_source.loop = false;
        }
        void Start()
        {
            m_source = GetComponent<AudioSource>();
        }
        void OnEnable()
        {
            if (m_loop)
            {
                StartCoroutine(LoopStep());
            }
            else
            {
                // OnEnable can run before Start, so the source is fetched here; the looping branch
                // first uses it only after its wait, by which time Start has set it.
                if (m_source == null)
                    m_source = GetComponent<AudioSource>();

                // Range's upper bound is exclusive, so any index drawn is valid, but this branch
                // needs at least one clip.
                AudioClip clip = m_randomClips[UnityEngine.Random.Range(0, m_randomClips.Length)];
                m_source.clip = clip;
                m_source.Play();
            }
        }

        IEnumerator LoopStep()
        {
            while (true)
            {
                yield return new WaitForSeconds(m_loopTime);
                if (m_randomClips != null && m_randomClips.Length > 0)
                {
                    AudioClip clip = m_randomClips[UnityEngine.Random.Range(0, m_randomClips.Length)];
                    m_source.clip = clip;
                }
                m_source.Play();
            }
        }
    }
}
