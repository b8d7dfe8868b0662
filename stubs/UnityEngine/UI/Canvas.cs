// Stand-in for UnityEngine.Canvas, CanvasGroup and RenderMode (Unity is not available here): nothing is drawn. A root
// screen-space canvas drives its RectTransform to cover the screen (or its camera's view) at 1/scaleFactor units per
// pixel, as Unity does; a CanvasGroup's interactable is read by Selectable.IsInteractable.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public sealed class Canvas : Behaviour, IFrameTick
    {
        private static Material s_DefaultMaterial;

        [SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] private Camera m_Camera;
        [SerializeField] private float m_PlaneDistance = 100f;
        [SerializeField] private bool m_PixelPerfect;
        [SerializeField] private bool m_OverrideSorting;
        [SerializeField] private string m_SortingLayerName = "Default";
        [SerializeField] private int m_SortingLayerID;
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private int m_TargetDisplay;
        private float _scaleFactor = 1f;
        private float _referencePixelsPerUnit = 100f;

        /// <summary>A nested canvas renders in its root canvas's mode.</summary>
        public RenderMode renderMode
        {
            get => isRootCanvas ? m_RenderMode : rootCanvas.m_RenderMode;
            set
            {
                m_RenderMode = value;
                Drive();
            }
        }

        public Camera worldCamera
        {
            get => m_Camera;
            set
            {
                m_Camera = value;
                Drive();
            }
        }

        public float planeDistance
        {
            get => m_PlaneDistance;
            set
            {
                m_PlaneDistance = value;
                Drive();
            }
        }

        public bool pixelPerfect
        {
            get => m_PixelPerfect;
            set => m_PixelPerfect = value;
        }

        public bool overrideSorting
        {
            get => m_OverrideSorting;
            set => m_OverrideSorting = value;
        }

        public string sortingLayerName
        {
            get => m_SortingLayerName;
            set => m_SortingLayerName = value ?? "Default";
        }

        public int sortingLayerID
        {
            get => m_SortingLayerID;
            set => m_SortingLayerID = value;
        }

        public int sortingOrder
        {
            get => m_SortingOrder;
            set => m_SortingOrder = value;
        }

        public int targetDisplay
        {
            get => m_TargetDisplay;
            set => m_TargetDisplay = value;
        }

        /// <summary>Set on a root canvas (usually by its CanvasScaler); a nested canvas reports its root's.</summary>
        public float scaleFactor
        {
            get => isRootCanvas ? _scaleFactor : rootCanvas._scaleFactor;
            set
            {
                if (!isRootCanvas)
                    return;
                _scaleFactor = value;
                Drive();
            }
        }

        public float referencePixelsPerUnit
        {
            get => _referencePixelsPerUnit;
            set => _referencePixelsPerUnit = value;
        }

        public bool isRootCanvas => ParentCanvas(this) == null;

        public Canvas rootCanvas
        {
            get
            {
                var root = this;
                for (var c = ParentCanvas(this); c != null; c = ParentCanvas(c))
                    root = c;
                return root;
            }
        }

        /// <summary>
        /// Creates one material from the UI/Default shader on the first call and hands back that
        /// same instance afterwards; Unity instead returns its built-in default canvas material.
        /// </summary>
        public static Material GetDefaultCanvasMaterial() => s_DefaultMaterial ??= new Material(Shader.Find("UI/Default"));

        // The nearest enabled canvas above this one.
        private static Canvas ParentCanvas(Canvas canvas)
        {
            for (var t = canvas.transform.parent; t != null; t = t.parent)
            {
                var c = t.GetComponent<Canvas>();
                if (c != null && c.enabled)
                    return c;
            }
            return null;
        }

        private void OnEnable() => Drive();

        void IFrameTick.Tick() => Drive();

        // A root screen-space canvas covers the screen (overlay, or camera mode without a camera) or sits in front of
        // its camera at planeDistance, filling that camera's view; its size is the pixel size over scaleFactor.
        private void Drive()
        {
            if (!isActiveAndEnabled || m_RenderMode == RenderMode.WorldSpace || !isRootCanvas)
                return;
            if (!(transform is RectTransform rt))
                return;
            float s = _scaleFactor > 0f ? _scaleFactor : 1f;
            var cam = m_RenderMode == RenderMode.ScreenSpaceCamera ? m_Camera : null;
            float w = cam != null ? cam.pixelWidth : Screen.width;
            float h = cam != null ? cam.pixelHeight : Screen.height;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(w / s, h / s);
            float worldScale;
            if (cam == null)
            {
                rt.position = new Vector3(w * 0.5f, h * 0.5f, 0f);
                rt.rotation = Quaternion.identity;
                worldScale = s;
            }
            else
            {
                var ct = cam.transform;
                rt.position = ct.position + ct.rotation * Vector3.forward * m_PlaneDistance;
                rt.rotation = ct.rotation;
                float viewHeight = cam.orthographic
                    ? 2f * cam.orthographicSize
                    : 2f * m_PlaneDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
                worldScale = h > 0f ? viewHeight * s / h : 1f;
            }
            var scale = new Vector3(worldScale, worldScale, worldScale);
            if (rt.parent != null)
            {
                var p = rt.parent.lossyScale;
                scale = new Vector3(p.x != 0f ? scale.x / p.x : scale.x, p.y != 0f ? scale.y / p.y : scale.y, p.z != 0f ? scale.z / p.z : scale.z);
            }
            rt.localScale = scale;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        public float alpha
        {
            get => m_Alpha;
            set => m_Alpha = Mathf.Clamp01(value);
        }

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value)
                    return;
                m_Interactable = value;
                NotifyChanged();
            }
        }

        public bool blocksRaycasts
        {
            get => m_BlocksRaycasts;
            set
            {
                if (m_BlocksRaycasts == value)
                    return;
                m_BlocksRaycasts = value;
                NotifyChanged();
            }
        }

        public bool ignoreParentGroups
        {
            get => m_IgnoreParentGroups;
            set
            {
                if (m_IgnoreParentGroups == value)
                    return;
                m_IgnoreParentGroups = value;
                NotifyChanged();
            }
        }

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) => m_BlocksRaycasts;

        private void OnEnable() => NotifyChanged();

        private void OnDisable() => NotifyChanged();

        // Tells the active behaviours on this object and below, by the OnCanvasGroupChanged message, as Unity does.
        private void NotifyChanged()
        {
            if (gameObject == null || !gameObject.activeInHierarchy)
                return;
            foreach (var behaviour in gameObject.GetComponentsInChildren<UIBehaviour>())
            {
                if (behaviour.isActiveAndEnabled)
                    Messages.Invoke(behaviour, "OnCanvasGroupChanged", null);
            }
        }
    }
}
