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
        public bool ignoreParentGroups { get; set; }
    }
}

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        public bool interactable { get; set; } = true;
        public Transition transition { get; set; } = Transition.ColorTint;
        public Graphic targetGraphic { get; set; }
        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }

        protected bool isPointerDown { get; private set; }
        protected bool isPointerInside { get; private set; }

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
                    if (group.enabled && group.ignoreParentGroups)
                    {
                        return true;
                    }
                }
            }
            return true;
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                isPointerDown = true;
            }
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                isPointerDown = false;
            }
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; }
        public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; }
    }

    public class Button : Selectable, IPointerClickHandler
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

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                Press();
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        float m_fMin;
        float m_fMax = 1f;
        float m_fValue;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public bool wholeNumbers { get; set; }
        public float minValue { get { return m_fMin; } set { m_fMin = value; Set(m_fValue); } }
        public float maxValue { get { return m_fMax; } set { m_fMax = value; Set(m_fValue); } }
        public float value { get { return m_fValue; } set { Set(value); } }

        /// <summary>
        /// Clamps to min..max (rounded with whole numbers) and raises onValueChanged when the value changes.
        /// </summary>
        void Set(float fInput)
        {
            float f = Mathf.Clamp(fInput, Mathf.Min(m_fMin, m_fMax), Mathf.Max(m_fMin, m_fMax));
            if (wholeNumbers)
            {
                f = Mathf.Round(f);
            }
            if (f == m_fValue)
            {
                return;
            }
            m_fValue = f;
            onValueChanged.Invoke(f);
        }
    }

    public class Dropdown : Selectable
    {
        [System.Serializable]
        public class OptionData
        {
            public string text { get; set; }
            public Sprite image { get; set; }
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] List<OptionData> m_options = new List<OptionData>();
        int m_iValue;

        public List<OptionData> options { get { return m_options; } set { m_options = value; } }
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        /// <summary>
        /// The label that shows the chosen option's text.
        /// </summary>
        public Text captionText { get; set; }

        /// <summary>
        /// Clamped to the options; a change refreshes the caption and raises onValueChanged.
        /// </summary>
        public int value
        {
            get { return m_iValue; }
            set
            {
                if (value == m_iValue || options.Count == 0)
                {
                    return;
                }
                m_iValue = Mathf.Clamp(value, 0, options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(m_iValue);
            }
        }

        public void RefreshShownValue()
        {
            if (captionText != null)
            {
                captionText.text = m_iValue < options.Count ? options[m_iValue].text ?? "" : "";
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            m_iValue = 0;
            RefreshShownValue();
        }

        public void AddOptions(List<OptionData> arOptions)
        {
            options.AddRange(arOptions);
            RefreshShownValue();
        }

        public void AddOptions(List<string> arOptions)
        {
            foreach (string str in arOptions)
            {
                options.Add(new OptionData(str));
            }
            RefreshShownValue();
        }
    }

    /// <summary>
    /// Holds its scroll positions (0..1 across the content) and velocity.
    /// </summary>
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public float horizontalNormalizedPosition { get; set; }
        public float verticalNormalizedPosition { get; set; }
        public Vector2 velocity { get; set; }
    }
}
