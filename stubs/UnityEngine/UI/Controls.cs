// Stand-in for the uGUI controls (UnityEngine.UI Selectable, Button, Slider, Dropdown, ScrollRect) and UnityEngine.CanvasGroup: they hold their state and raise their events; the host presses them.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        private float m_fAlpha = 1f;
        /// <summary>Kept within 0..1, as the engine does.</summary>
        public float alpha { get { return m_fAlpha; } set { m_fAlpha = Mathf.Clamp01(value); } }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        public bool interactable { get; set; } = true;
        public Transition transition { get; set; } = Transition.ColorTint;
        public Graphic targetGraphic { get; set; }
        public Image image { get { return targetGraphic as Image; } }

        /// <summary>
        /// Interactable itself and not blocked by a CanvasGroup on it or above it, as the engine decides.
        /// </summary>
        public virtual bool IsInteractable()
        {
            if (!interactable)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (var group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        // The pointer handlers keep no state here: the game's overrides call them and nothing reads it.
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>
        /// Host entry: a click on the button. Invokes onClick when the button is active and interactable.
        /// </summary>
        public void Press()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        float m_fValue;

        /// <summary>
        /// Kept within the default range 0..1, as the engine does.
        /// </summary>
        public float value { get { return m_fValue; } set { m_fValue = Mathf.Clamp01(value); } }
    }

    public class Dropdown : Selectable
    {
        [System.Serializable]
        public class OptionData
        {
            public string text { get; set; }
        }

        [SerializeField] List<OptionData> m_options = new List<OptionData>();
        int m_iValue;

        public List<OptionData> options { get { return m_options; } set { m_options = value; } }

        /// <summary>
        /// Clamped to the options; kept while there are none.
        /// </summary>
        public int value
        {
            get { return m_iValue; }
            set
            {
                if (options.Count > 0)
                {
                    m_iValue = Mathf.Clamp(value, 0, options.Count - 1);
                }
            }
        }
    }

    /// <summary>
    /// Holds its horizontal scroll position (0..1 across the content).
    /// </summary>
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public float horizontalNormalizedPosition { get; set; }
    }
}
