/*
 * Moves this RectTransform between its Awake world position and m_target's position over
 * m_animTime seconds, forward toward the target or back when m_reverse is set, then fires m_onEnd.
 * The target's position is read every frame, so a moving target is followed. Disabling mid-move
 * jumps to the end position and still fires m_onEnd; disabling while idle changes nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Utils.UiAnim
{
    [RequireComponent(typeof(RectTransform))]
    public class AnimPos : MonoBehaviour
    {
        public float m_animTime = 1f;
        public bool m_playOnAwake;
        public bool m_reverse;
        public RectTransform m_target;
        public UnityEvent m_onEnd;

        RectTransform m_rectTransform;

        bool m_inAnim;

        Vector3 m_startPos;

        void Awake()
        {
            m_startPos = transform.position;
        }

        void OnEnable()
        {
            StopAllCoroutines();
            if (m_playOnAwake)
                Play();
        }

        void OnDisable()
        {
            StopAllCoroutines();

            if (m_inAnim)
            {
                ApplyPos(m_reverse);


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

        /// <summary>
        /// true places it at the start position and false at the target; Animate passes !m_reverse
        /// first and m_reverse at the end.
        /// </summary>
        void ApplyPos(bool startPos)
        {
            if (m_rectTransform == null)
                m_rectTransform = GetComponent<RectTransform>();
            if(startPos)
                m_rectTransform.position = m_startPos;
            else
                m_rectTransform.position = m_target.transform.position;
        }

        IEnumerator Animate()
        {
            m_inAnim = true;
            if (m_rectTransform == null)
                m_rectTransform = GetComponent<RectTransform>();

            ApplyPos(!m_reverse);


            var startTime = Time.time;
            while (true)
            {
                yield return null;

                // Vector3.Lerp clamps its factor to 0..1, so an overshoot on the last frame stays
                // at the end point. With m_animTime 1 and 0.25 s elapsed, the forward move is a
                // quarter of the way to the target and the reversed one is three quarters of the
                // way.
                if (m_reverse)
                    m_rectTransform.position = Vector3.Lerp(m_startPos, m_target.transform.position, 1f - (Time.time - startTime) / m_animTime);
                else
                    m_rectTransform.position = Vector3.Lerp(m_startPos, m_target.transform.position, (Time.time - startTime) / m_animTime);

                if (Time.time - startTime > m_animTime)
                    break;
            }

            ApplyPos(m_reverse);


            if (m_onEnd != null)
                m_onEnd.Invoke();
            m_inAnim = false;
        }
    }
}
