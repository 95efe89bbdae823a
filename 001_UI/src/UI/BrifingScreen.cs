/*
 * Steps through the slides one at a time, wrapping at both ends, and hides every other slide on
 * each step.
 */
using UnityEngine;

namespace UI
{
    public class BrifingScreen : MonoBehaviour
    {
        public Transform[] m_arSlides;

        /// <summary>
        /// No slide is activated at start, so the scene's initial setup decides what shows until
        /// the first press.
        /// </summary>
        int m_iCurrSlide = 0;

        public void OnPressNext()
        {
            m_iCurrSlide++;
            // With 3 slides, Next from index 2 wraps to 0, and Prev from index 0 wraps to 2.
            if (m_iCurrSlide >= m_arSlides.Length)
                m_iCurrSlide = 0;
            foreach (var slide in m_arSlides)
                slide.gameObject.SetActive(false);
            m_arSlides[m_iCurrSlide].gameObject.SetActive(true);
        }

        public void OnPressPrev()
        {
            m_iCurrSlide--;
            if (m_iCurrSlide < 0)
                m_iCurrSlide = m_arSlides.Length - 1;
            foreach (var slide in m_arSlides)
                slide.gameObject.SetActive(false);
            m_arSlides[m_iCurrSlide].gameObject.SetActive(true);
        }

    }
}
