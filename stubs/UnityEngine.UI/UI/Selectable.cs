// Stand-in for UnityEngine.UI (uGUI): Selectable, Button, Toggle and Slider; a pointer click presses a Button and flips a
// Toggle, a press or drag moves a Slider.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        /// <summary>
        /// Unity's version also returns false when a parent CanvasGroup disallows interaction; this
        /// stub reads only interactable.
        /// </summary>
        public virtual bool IsInteractable()
        {
            return interactable;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        /// <summary>
        /// Unity's Button and Toggle respond only to the left mouse button; this stub ignores
        /// eventData.button, so any button clicks.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                m_OnClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();

        bool m_IsOn;

        /// <summary>Setting a new value fires onValueChanged.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    /// <summary>A horizontal slider, left to right: a press or drag sets the value from the pointer's place along its rect.</summary>
    public class Slider : Selectable, IPointerDownHandler, IDragHandler
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        float m_MinValue;
        float m_MaxValue = 1f;
        float m_Value;

        SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public float minValue
        {
            get { return m_MinValue; }
            set
            {
                m_MinValue = value;
                this.value = m_Value;
            }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                m_MaxValue = value;
                this.value = m_Value;
            }
        }

        /// <summary>Kept within minValue..maxValue; a new value fires onValueChanged.</summary>
        public virtual float value
        {
            get { return m_Value; }
            set
            {
                float clamped = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (m_Value == clamped)
                {
                    return;
                }
                m_Value = clamped;
                m_OnValueChanged.Invoke(clamped);
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            UpdateDrag(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            UpdateDrag(eventData);
        }

        /// <summary>
        /// Unity's Slider also requires the left button, honours direction and wholeNumbers, and
        /// measures along its fill or handle area rather than its own rect.
        /// </summary>
        void UpdateDrag(PointerEventData eventData)
        {
            RectTransform rect = (RectTransform)transform;
            Vector2 local;
            if (!IsActive() || !IsInteractable() || rect.rect.width <= 0f
                || !RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, eventData.position, eventData.pressEventCamera, out local))
            {
                return;
            }
            value = Mathf.Lerp(m_MinValue, m_MaxValue, Mathf.Clamp01((local.x - rect.rect.x) / rect.rect.width));
        }
    }
}
