// Stand-in for UnityEngine.RectTransform (Unity is not available here): anchors, pivot and size with Unity's layout
// formulas over the parent's rect; anchoredPosition is kept in the local position, as in Unity.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);

        private Rect ParentRect => parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);

        // Where the anchors place the pivot inside the parent's rect, in the parent's local space.
        private Vector2 AnchorReference
        {
            get
            {
                var r = ParentRect;
                var a = Vector2.zero;
                a.x = Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x);
                a.y = Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y);
                return new Vector2(r.x + r.width * a.x, r.y + r.height * a.y);
            }
        }

        public Vector2 anchorMin
        {
            get => m_AnchorMin;
            set => m_AnchorMin = value;
        }

        public Vector2 anchorMax
        {
            get => m_AnchorMax;
            set => m_AnchorMax = value;
        }

        public Vector2 pivot
        {
            get => m_Pivot;
            set => m_Pivot = value;
        }

        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            set => m_SizeDelta = value;
        }

        public Vector2 anchoredPosition
        {
            get => (Vector2)localPosition - AnchorReference;
            set
            {
                var p = AnchorReference + value;
                localPosition = new Vector3(p.x, p.y, localPosition.z);
            }
        }

        public Vector3 anchoredPosition3D
        {
            get
            {
                var a = anchoredPosition;
                return new Vector3(a.x, a.y, localPosition.z);
            }
            set
            {
                anchoredPosition = value;
                var l = localPosition;
                localPosition = new Vector3(l.x, l.y, value.z);
            }
        }

        public Rect rect
        {
            get
            {
                var parentRect = ParentRect;
                float w = parentRect.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x;
                float h = parentRect.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y;
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
            set
            {
                var offset = value - offsetMin;
                m_SizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set
            {
                var offset = value - offsetMax;
                m_SizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var parentRect = ParentRect;
            int i = (int)axis;
            var s = m_SizeDelta;
            s[i] = size - (i == 0 ? parentRect.width * (m_AnchorMax.x - m_AnchorMin.x) : parentRect.height * (m_AnchorMax.y - m_AnchorMin.y));
            m_SizeDelta = s;
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

        /// <summary>
        /// Empty here, where Unity recomputes its cached rect data, because this stub derives rect
        /// and anchoredPosition from the fields on every read.
        /// </summary>
        public void ForceUpdateRectTransforms()
        {
        }
    }
}
