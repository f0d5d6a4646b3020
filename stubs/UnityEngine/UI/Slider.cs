// Stand-in for the Unity engine, written from this project's callers.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// A UI slider: value kept within minValue..maxValue; a change raises onValueChanged. A press or drag on an active,
    /// interactable slider sets the value from the pointer's place along its rect (left to right; the rect stands for
    /// the handle's area).
    /// </summary>
    public class Slider : Selectable, IPointerDownHandler, IDragHandler
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public float minValue { get => m_MinValue; set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get => m_MaxValue; set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value, true); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { if (m_WholeNumbers == value) return; m_WholeNumbers = value; Set(m_Value, true); } }
        public float value { get => m_Value; set => Set(value, true); }

        public void SetValueWithoutNotify(float input) => Set(input, false);

        public void OnPointerDown(PointerEventData eventData) => UpdateDrag(eventData);

        public void OnDrag(PointerEventData eventData) => UpdateDrag(eventData);

        void UpdateDrag(PointerEventData eventData)
        {
            var rect = transform as RectTransform;
            if (!IsActive() || !IsInteractable() || !rect || rect.rect.width <= 0) return;
            Vector2 local = PointerHost.ScreenToLocal(rect, eventData.position, eventData.pressEventCamera);
            Set(Mathf.Lerp(m_MinValue, m_MaxValue, Mathf.Clamp01((local.x - rect.rect.x) / rect.rect.width)), true);
        }

        void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers) v = (float)Math.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }
    }
}
