/*
 * Fades a CanvasGroup's alpha linearly from 0 to 1, or from 1 to 0 when m_reverse is set, over
 * m_animTime seconds, then fires m_onEnd; ping-pong flips the direction and starts again.
 * Disabling stops the fade and sets the final alpha for the current direction. Only if a fade was
 * running does it also fire m_onEnd, so listeners still see it end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Utils.UiAnim
{
    [RequireComponent(typeof(CanvasGroup))]
    public class AnimFade : MonoBehaviour
    {
        public float m_animTime = 1f;
        public bool m_playOnAwake;
        public bool m_reverse;
        public bool m_pinpong;

        public UnityEvent m_onEnd;

        CanvasGroup m_group;

        bool m_inAnim;

        void OnEnable()
        {
            StopAllCoroutines();
            if (m_playOnAwake)
                Play();
        }

        void OnDisable()
        {
            StopAllCoroutines();
            if (m_group == null)
                m_group = GetComponent<CanvasGroup>();

            if (m_reverse)
                m_group.alpha = 0f;
            else
                m_group.alpha = 1f;

            if (m_inAnim)
            {
                if (m_onEnd != null)
                    m_onEnd.Invoke();
                m_inAnim = false;
            }
        }

        public void Play()
        {
            StopAllCoroutines();
            StartCoroutine(Animate());
        }

        IEnumerator Animate()
        {
            m_inAnim = true;
            if (m_group == null)
                m_group = GetComponent<CanvasGroup>();

            if (m_reverse)
                m_group.alpha = 1f;
            else
                m_group.alpha = 0f;


            var startTime = Time.time;
            while (true)
            {
                yield return null;

                // Elapsed time comes from Time.time: with m_animTime 0.5, a frame 0.25 s in gives
                // alpha 0.5 in either direction. The last pass can step past the range, and the
                // snap after the loop sets the exact end value.
                if (m_reverse)
                    m_group.alpha = 1f - (Time.time - startTime) / m_animTime;
                else
                    m_group.alpha = (Time.time - startTime) / m_animTime;

                if (Time.time - startTime > m_animTime)
                    break;
            }

            if (m_reverse)
                m_group.alpha = 0f;
            else
                m_group.alpha = 1f;


            if (m_onEnd != null)
                m_onEnd.Invoke();
            m_inAnim = false;

            if (m_pinpong)
            {
                m_reverse = !m_reverse;
                // Play stops all coroutines, this one included, but it is the final step, so
                // nothing is cut short.
                Play();
            }

        }
    }
}
