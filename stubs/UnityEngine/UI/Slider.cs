// Stand-in for UnityEngine.UI.Slider (Unity is not available here): a value kept within minValue..maxValue (rounded
// when wholeNumbers); onValueChanged runs only when the kept value changes, also when a new range or wholeNumbers
// moves it. The fill and handle rects follow the value through their anchors (or a Filled fill Image's fillAmount).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity's Slider, which also sets the value from where a pointer presses on it or drags
    /// it, this class declares no pointer or drag handlers. Only the value setters and OnMove
    /// change the value here. Unity's SetDirection and its layout and rebuild callbacks are not
    /// here either.
    /// </summary>
    public class Slider : Selectable
    {
        public enum Direction
        {
            LeftToRight,
            RightToLeft,
            BottomToTop,
            TopToBottom
        }

        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        [SerializeField] private RectTransform m_FillRect;
        [SerializeField] private RectTransform m_HandleRect;
        [SerializeField] private Direction m_Direction = Direction.LeftToRight;
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public RectTransform fillRect
        {
            get => m_FillRect;
            set
            {
                m_FillRect = value;
                UpdateVisuals();
            }
        }

        public RectTransform handleRect
        {
            get => m_HandleRect;
            set
            {
                m_HandleRect = value;
                UpdateVisuals();
            }
        }

        public Direction direction
        {
            get => m_Direction;
            set
            {
                m_Direction = value;
                UpdateVisuals();
            }
        }

        public float minValue
        {
            get => m_MinValue;
            set
            {
                if (m_MinValue == value)
                    return;
                m_MinValue = value;
                Set(m_Value, true);
                UpdateVisuals();
            }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set
            {
                if (m_MaxValue == value)
                    return;
                m_MaxValue = value;
                Set(m_Value, true);
                UpdateVisuals();
            }
        }

        public bool wholeNumbers
        {
            get => m_WholeNumbers;
            set
            {
                if (m_WholeNumbers == value)
                    return;
                m_WholeNumbers = value;
                Set(m_Value, true);
                UpdateVisuals();
            }
        }

        public virtual float value
        {
            get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value;
            set => Set(value, true);
        }

        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        /// <summary>The value as 0..1 across minValue..maxValue (0 when the range is empty).</summary>
        public float normalizedValue
        {
            get
            {
                if (Mathf.Approximately(minValue, maxValue))
                    return 0f;
                return Mathf.InverseLerp(minValue, maxValue, value);
            }
            set => this.value = Mathf.Lerp(minValue, maxValue, value);
        }

        public SliderEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        private Axis axis => m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ? Axis.Horizontal : Axis.Vertical;

        private bool reverseValue => m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;

        // The step of one move event: 1 for whole numbers, otherwise a tenth of the range.
        private float stepSize => m_WholeNumbers ? 1f : (maxValue - minValue) * 0.1f;

        protected override void OnEnable()
        {
            base.OnEnable();
            Set(m_Value, false);
            UpdateVisuals();
        }

        // Below the minimum gives the minimum, else above the maximum gives the maximum (the minimum wins if they cross).
        private float ClampValue(float input)
        {
            float newValue = input;
            if (newValue < m_MinValue)
                newValue = m_MinValue;
            else if (newValue > m_MaxValue)
                newValue = m_MaxValue;
            if (m_WholeNumbers)
                newValue = Mathf.Round(newValue);
            return newValue;
        }

        protected virtual void Set(float input, bool sendCallback)
        {
            float newValue = ClampValue(input);
            if (m_Value == newValue)
                return;
            m_Value = newValue;
            UpdateVisuals();
            if (sendCallback)
                m_OnValueChanged.Invoke(newValue);
        }

        /// <summary>
        /// Unity's Slider moves the fill and the handle only when each has a parent RectTransform
        /// and is not the slider's own transform, and it marks their anchors as driven so they
        /// cannot be edited. This stub moves any rect it is given and drives nothing.
        /// </summary>
        private void UpdateVisuals()
        {
            int a = (int)axis;
            float shown = reverseValue ? 1f - normalizedValue : normalizedValue;
            if (m_FillRect != null)
            {
                var fillImage = m_FillRect.GetComponent<Image>();
                if (fillImage != null && fillImage.type == Image.Type.Filled)
                {
                    fillImage.fillAmount = normalizedValue;
                }
                else
                {
                    var anchorMin = Vector2.zero;
                    var anchorMax = Vector2.one;
                    if (reverseValue)
                        anchorMin[a] = shown;
                    else
                        anchorMax[a] = shown;
                    m_FillRect.anchorMin = anchorMin;
                    m_FillRect.anchorMax = anchorMax;
                }
            }
            if (m_HandleRect != null)
            {
                var anchorMin = Vector2.zero;
                var anchorMax = Vector2.one;
                anchorMin[a] = shown;
                anchorMax[a] = shown;
                m_HandleRect.anchorMin = anchorMin;
                m_HandleRect.anchorMax = anchorMax;
            }
        }

        /// <summary>A move along the slider's axis steps the value (when no explicit neighbour lies that way); others navigate.</summary>
        public override void OnMove(AxisEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
            {
                base.OnMove(eventData);
                return;
            }
            switch (eventData.moveDir)
            {
                case MoveDirection.Left:
                    if (axis == Axis.Horizontal && FindSelectableOnLeft() == null)
                        Set(reverseValue ? value + stepSize : value - stepSize, true);
                    else
                        base.OnMove(eventData);
                    break;
                case MoveDirection.Right:
                    if (axis == Axis.Horizontal && FindSelectableOnRight() == null)
                        Set(reverseValue ? value - stepSize : value + stepSize, true);
                    else
                        base.OnMove(eventData);
                    break;
                case MoveDirection.Up:
                    if (axis == Axis.Vertical && FindSelectableOnUp() == null)
                        Set(reverseValue ? value - stepSize : value + stepSize, true);
                    else
                        base.OnMove(eventData);
                    break;
                case MoveDirection.Down:
                    if (axis == Axis.Vertical && FindSelectableOnDown() == null)
                        Set(reverseValue ? value + stepSize : value - stepSize, true);
                    else
                        base.OnMove(eventData);
                    break;
            }
        }

        // Automatic navigation does not leave the slider along its own axis: those moves change the value.
        public override Selectable FindSelectableOnLeft()
            => navigation.mode == Navigation.Mode.Automatic && axis == Axis.Horizontal ? null : base.FindSelectableOnLeft();

        public override Selectable FindSelectableOnRight()
            => navigation.mode == Navigation.Mode.Automatic && axis == Axis.Horizontal ? null : base.FindSelectableOnRight();

        public override Selectable FindSelectableOnUp()
            => navigation.mode == Navigation.Mode.Automatic && axis == Axis.Vertical ? null : base.FindSelectableOnUp();

        public override Selectable FindSelectableOnDown()
            => navigation.mode == Navigation.Mode.Automatic && axis == Axis.Vertical ? null : base.FindSelectableOnDown();
    }
}
