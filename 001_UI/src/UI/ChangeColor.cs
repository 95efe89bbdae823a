/*
 * Keeps a color in sync with three or four sliders, shows each channel as a 0–255 number and
 * paints a preview image with it. Assigning CurrColor pushes the color into the sliders, and
 * Update rebuilds it from the sliders every frame, so the sliders hold the lasting value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ChangeColor : MonoBehaviour
    {
        public Slider m_changeR;
        public Slider m_changeG;
        public Slider m_changeB;
        public Slider m_changeA;
        public Text m_valueR;
        public Text m_valueG;
        public Text m_valueB;
        public Text m_valueA;
        public Image m_valueView;

        private Color m_color = Color.white;

        public Color CurrColor
        {
            get { return m_color; }
            set
            {
                m_color = value;
                m_changeR.value = m_color.r;
                m_changeG.value = m_color.g;
                m_changeB.value = m_color.b;
                if (m_changeA != null)
                {
                    m_changeA.value = m_color.a;
                }
            }
        }

        void Update()
        {
            // Without an alpha slider the color's alpha is fixed at 0.5.
            float alpha = m_changeA != null ? m_changeA.value : 0.5f;
            m_color = new Color(m_changeR.value, m_changeG.value, m_changeB.value, alpha);

            // Channels are scaled by 255 and truncated, so 0.5 shows as 127.
            m_valueR.text = ((int)(CurrColor.r * 255.0f)).ToString();
            m_valueG.text = ((int)(CurrColor.g * 255.0f)).ToString();
            m_valueB.text = ((int)(CurrColor.b * 255.0f)).ToString();
            if (m_valueA != null)
            {
                m_valueA.text = ((int)(CurrColor.a * 255.0f)).ToString();
            }

            // The preview is always opaque, whatever alpha the color holds.
            m_valueView.color = new Color(CurrColor.r, CurrColor.g, CurrColor.b, 1.0f);
        }
    }
}
