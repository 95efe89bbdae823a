/*
 * Sweeps m_blink to the right at m_speed units per second after each m_delay wait. Once it has
 * travelled more than m_dist it snaps back to its Awake world position, and this repeats while the
 * component is enabled. Disabling or re-enabling also resets the position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Utils.UiAnim
{
    public class AnimBlink : MonoBehaviour
    {
        public float m_delay;
        public float m_speed;
        public Transform m_blink;
        public float m_dist;
        public bool m_playOnStart;

        Vector3 m_startPos;

        void Awake()
        {
            m_startPos = m_blink.transform.position;
        }

        void OnDisable()
        {
            m_blink.position = m_startPos;
        }
        void OnEnable()
        {
            m_blink.position = m_startPos;
            if (m_playOnStart)
                Play();
        }

        void Play()
        {
            StopAllCoroutines();
            StartCoroutine(LoopAnimBlink());
        }
        IEnumerator LoopAnimBlink()
        {
            m_blink.position = m_startPos;
            while (true)
            {

                yield return new WaitForSeconds(m_delay);
                var startTime = Time.time;
                while (true)
                {
                    yield return null;

                    m_blink.position = m_blink.position + new Vector3(Time.deltaTime * m_speed, 0);
                    // The check follows the move within the same frame, so the overshooting
                    // position is never left in place. With speed 200 and distance 100, each sweep
                    // lasts about half a second.
                    if (m_blink.position.x - m_startPos.x > m_dist)
                    {
                        m_blink.position = m_startPos;
                        break;
                    }

                }
            }
        }
    }
}
