// Stand-in for UnityEngine.UI.ScrollRect (Unity is not available here): scrolls content inside the viewport. The
// normalized positions come from the content's and viewport's rects (content smaller than the view counts as the
// view's size, placed by its pivot); each LateUpdate applies velocity with inertia, keeps Clamped content inside,
// springs Elastic content back, and sends onValueChanged when the position or either rect changed.
// Pointer dragging and the scroll wheel are not modelled here.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private float m_Elasticity = 0.1f;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private float m_DecelerationRate = 0.135f;
        [SerializeField] private float m_ScrollSensitivity = 1f;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private Vector2 m_Velocity;
        private Bounds m_ContentBounds;
        private Bounds m_ViewBounds;
        private Bounds m_PrevContentBounds;
        private Bounds m_PrevViewBounds;
        private Vector2 m_PrevPosition;

        public RectTransform content
        {
            get => m_Content;
            set => m_Content = value;
        }

        public RectTransform viewport
        {
            get => m_Viewport;
            set => m_Viewport = value;
        }

        public bool horizontal
        {
            get => m_Horizontal;
            set => m_Horizontal = value;
        }

        public bool vertical
        {
            get => m_Vertical;
            set => m_Vertical = value;
        }

        public MovementType movementType
        {
            get => m_MovementType;
            set => m_MovementType = value;
        }

        public float elasticity
        {
            get => m_Elasticity;
            set => m_Elasticity = value;
        }

        public bool inertia
        {
            get => m_Inertia;
            set => m_Inertia = value;
        }

        public float decelerationRate
        {
            get => m_DecelerationRate;
            set => m_DecelerationRate = value;
        }

        public float scrollSensitivity
        {
            get => m_ScrollSensitivity;
            set => m_ScrollSensitivity = value;
        }

        public ScrollRectEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        /// <summary>Content speed in units per second, applied (and slowed by inertia) each LateUpdate.</summary>
        public Vector2 velocity
        {
            get => m_Velocity;
            set => m_Velocity = value;
        }

        protected RectTransform viewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        /// <summary>0 with the content's left edge at the view's left edge, 1 with its right edge at the view's right edge.</summary>
        public float horizontalNormalizedPosition
        {
            get
            {
                UpdateBounds();
                return NormalizedOnAxis(0);
            }
            set => SetNormalizedPosition(value, 0);
        }

        /// <summary>0 with the content's bottom edge at the view's bottom edge, 1 with its top edge at the view's top edge.</summary>
        public float verticalNormalizedPosition
        {
            get
            {
                UpdateBounds();
                return NormalizedOnAxis(1);
            }
            set => SetNormalizedPosition(value, 1);
        }

        public virtual void StopMovement() => m_Velocity = Vector2.zero;

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateBounds();
            UpdatePrevData();
        }

        protected override void OnDisable()
        {
            m_Velocity = Vector2.zero;
            base.OnDisable();
        }

        private float NormalizedOnAxis(int axis)
        {
            float contentSize = m_ContentBounds.size[axis];
            float viewSize = m_ViewBounds.size[axis];
            if (contentSize <= viewSize || Mathf.Approximately(contentSize, viewSize))
                return m_ViewBounds.min[axis] > m_ContentBounds.min[axis] ? 1f : 0f;
            return (m_ViewBounds.min[axis] - m_ContentBounds.min[axis]) / (contentSize - viewSize);
        }

        // Moves the content so that the given share of its hidden length lies before the view on that axis.
        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null)
                return;
            UpdateBounds();
            float hiddenLength = m_ContentBounds.size[axis] - m_ViewBounds.size[axis];
            float contentMin = m_ViewBounds.min[axis] - value * hiddenLength;
            var position = m_Content.anchoredPosition;
            float newPosition = position[axis] + contentMin - m_ContentBounds.min[axis];
            if (Mathf.Abs(newPosition - position[axis]) > 0.01f)
            {
                position[axis] = newPosition;
                m_Content.anchoredPosition = position;
                m_Velocity[axis] = 0f;
                UpdateBounds();
            }
        }

        // The view's rect and the content's corners, both in the view's local space.
        protected void UpdateBounds()
        {
            var view = viewRect;
            if (view == null)
                return;
            var r = view.rect;
            m_ViewBounds = new Bounds(r.center, r.size);
            if (m_Content == null)
            {
                m_ContentBounds = new Bounds();
                return;
            }
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            var min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            var max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            foreach (var corner in corners)
            {
                var p = view.InverseTransformPoint(corner);
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
            var size = max - min;
            var center = (min + max) * 0.5f;
            // Content smaller than the view counts as the view's size, grown around the content's pivot.
            var excess = m_ViewBounds.size - size;
            var pivot = m_Content.pivot;
            if (excess.x > 0f)
            {
                center.x -= excess.x * (pivot.x - 0.5f);
                size.x = m_ViewBounds.size.x;
            }
            if (excess.y > 0f)
            {
                center.y -= excess.y * (pivot.y - 0.5f);
                size.y = m_ViewBounds.size.y;
            }
            m_ContentBounds = new Bounds(center, size);
        }

        // How far the content, moved by delta, would have to move back to cover the view on each scrolling axis.
        private Vector2 CalculateOffset(Vector2 delta)
        {
            var offset = Vector2.zero;
            if (m_MovementType == MovementType.Unrestricted)
                return offset;
            Vector2 min = m_ContentBounds.min;
            Vector2 max = m_ContentBounds.max;
            for (int axis = 0; axis < 2; axis++)
            {
                if (axis == 0 ? !m_Horizontal : !m_Vertical)
                    continue;
                min[axis] += delta[axis];
                max[axis] += delta[axis];
                // Compares edges exactly in this stub, unlike Unity, which only counts a gap wider
                // than 0.001 units, so here any float gap gives a non-zero offset.
                if (min[axis] > m_ViewBounds.min[axis])
                    offset[axis] = m_ViewBounds.min[axis] - min[axis];
                else if (max[axis] < m_ViewBounds.max[axis])
                    offset[axis] = m_ViewBounds.max[axis] - max[axis];
            }
            return offset;
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (!m_Horizontal)
                position.x = m_Content.anchoredPosition.x;
            if (!m_Vertical)
                position.y = m_Content.anchoredPosition.y;
            if (position != m_Content.anchoredPosition)
            {
                m_Content.anchoredPosition = position;
                UpdateBounds();
            }
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null)
                return;
            UpdateBounds();
            float deltaTime = Time.unscaledDeltaTime;
            var offset = CalculateOffset(Vector2.zero);
            if (deltaTime > 0f && (offset != Vector2.zero || m_Velocity != Vector2.zero))
            {
                var position = m_Content.anchoredPosition;
                for (int axis = 0; axis < 2; axis++)
                {
                    if (m_MovementType == MovementType.Elastic && offset[axis] != 0f)
                    {
                        float speed = m_Velocity[axis];
                        position[axis] = Mathf.SmoothDamp(m_Content.anchoredPosition[axis], m_Content.anchoredPosition[axis] + offset[axis],
                            ref speed, m_Elasticity, Mathf.Infinity, deltaTime);
                        if (Mathf.Abs(speed) < 1f)
                            speed = 0f;
                        m_Velocity[axis] = speed;
                    }
                    else if (m_Inertia)
                    {
                        m_Velocity[axis] *= Mathf.Pow(m_DecelerationRate, deltaTime);
                        if (Mathf.Abs(m_Velocity[axis]) < 1f)
                            m_Velocity[axis] = 0f;
                        position[axis] += m_Velocity[axis] * deltaTime;
                    }
                    else
                    {
                        m_Velocity[axis] = 0f;
                    }
                }
                if (m_MovementType == MovementType.Clamped)
                {
                    offset = CalculateOffset(position - m_Content.anchoredPosition);
                    position += offset;
                }
                SetContentAnchoredPosition(position);
            }
            if (m_ViewBounds != m_PrevViewBounds || m_ContentBounds != m_PrevContentBounds || m_Content.anchoredPosition != m_PrevPosition)
            {
                m_OnValueChanged.Invoke(normalizedPosition);
                UpdatePrevData();
            }
        }

        private void UpdatePrevData()
        {
            m_PrevPosition = m_Content != null ? m_Content.anchoredPosition : Vector2.zero;
            m_PrevViewBounds = m_ViewBounds;
            m_PrevContentBounds = m_ContentBounds;
        }
    }
}
