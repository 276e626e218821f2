// Stand-in for UnityEngine.UI (uGUI): Selectable, Button, Toggle and Slider; a pointer click presses a Button and flips a Toggle.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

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

    public class Slider : Selectable
    {
        float m_MinValue;
        float m_MaxValue = 1f;
        float m_Value;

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

        /// <summary>Kept within minValue..maxValue.</summary>
        public virtual float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); }
        }
    }
}
