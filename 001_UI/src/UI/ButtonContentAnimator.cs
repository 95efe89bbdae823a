/*
 * A Button that moves its RectTransform children 9 units down while it is held, which gives a
 * pressed look, and only when its transition is SpriteSwap. Leaving the button while holding moves
 * them back up, re-entering moves them down again, and release restores them. Awake makes sure an
 * AudioSource with the factory's button clip exists, set not to play on awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UI
{
    public class ButtonContentAnimator : Button
    {

        /// <summary>
        /// True between pointer down and pointer up, and tested by the enter and exit handlers.
        /// </summary>
        bool m_bPressed = false;
        /// <summary>
        /// True while the children sit shifted down, so that exit, re-enter and release undo or
        /// redo the offset only once.
        /// </summary>
        bool m_bInAnim = false;

        AudioSource m_audio;
        protected override void Awake()
        {
            base.Awake();

            m_audio = gameObject.GetComponent<AudioSource>();
            if (m_audio == null)
                m_audio = gameObject.AddComponent<AudioSource>();
            m_audio.playOnAwake = false;
            // LevelObjects.Factory.Instance must exist by the time this button wakes.
            m_audio.clip = LevelObjects.Factory.Instance.m_audioButton;
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            m_bPressed = true;
            m_bInAnim = true;
            for (int i = 0; i < transform.childCount; ++i)
            {
                var rt = transform.GetChild(i) as RectTransform;
                // With other transition modes the flags still change but no child moves.
                if (rt != null && transition == Transition.SpriteSwap)
                {
                    rt.localPosition = rt.localPosition + new Vector3(0, -9, 0);

                }

            }


            // The offset is applied before the base handler runs its own pressed-state handling.
            base.OnPointerDown(eventData);
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            if (m_bPressed && !m_bInAnim)
            {
                m_bInAnim = true;
                for (int i = 0; i < transform.childCount; ++i)
                {
                    var rt = transform.GetChild(i) as RectTransform;
                    if (rt != null && transition == Transition.SpriteSwap)
                    {
                        rt.localPosition = rt.localPosition + new Vector3(0, -9, 0);

                    }

                }
            }
            base.OnPointerEnter(eventData);
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            if (m_bPressed && m_bInAnim)
            {
                m_bInAnim = false;
                for (int i = 0; i < transform.childCount; ++i)
                {
                    var rt = transform.GetChild(i) as RectTransform;
                    if (rt != null && transition == Transition.SpriteSwap)
                    {
                        rt.localPosition = rt.localPosition + new Vector3(0, 9, 0);

                    }

                }
            }

            base.OnPointerExit(eventData);
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            m_bPressed = false;
            if (m_bInAnim)
            {
                m_bInAnim = false;
                for (int i = 0; i < transform.childCount; ++i)
                {
                    var rt = transform.GetChild(i) as RectTransform;
                    if (rt != null && transition == Transition.SpriteSwap)
                    {
                        rt.localPosition = rt.localPosition + new Vector3(0, 9, 0);

                    }

                }
            }
            base.OnPointerUp(eventData);
        }

        
    }
}
