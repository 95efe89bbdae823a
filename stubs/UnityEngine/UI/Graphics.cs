// Stand-in for the uGUI graphics (UnityEngine.UI Graphic, Image, Text) and TextMeshPro (TMPro): they hold their state; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        Color m_color = Color.white;
        public virtual Color color { get { return m_color; } set { m_color = value; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        float m_fFill = 1f;

        public Sprite sprite { get; set; }

        /// <summary>
        /// Kept within 0..1, as the engine does.
        /// </summary>
        public float fillAmount { get { return m_fFill; } set { m_fFill = Mathf.Clamp(value, 0f, 1f); } }
    }

    public class Text : MaskableGraphic
    {
        string m_text = string.Empty;

        /// <summary>
        /// null is stored as an empty string, as the engine does.
        /// </summary>
        public virtual string text { get { return m_text; } set { m_text = value ?? string.Empty; } }
    }
}

namespace TMPro
{
    public abstract class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        string m_text = string.Empty;
        public virtual string text { get { return m_text; } set { m_text = value ?? string.Empty; } }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
