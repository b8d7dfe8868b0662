// Stand-in for UnityEngine.UI.CanvasScaler (Unity is not available here): each Update sets its root canvas's
// scaleFactor from the chosen mode: a constant factor, the screen size against referenceResolution (matching width,
// height or a log-scale blend by matchWidthOrHeight, or expanding or shrinking), or the screen's DPI.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    [DisallowMultipleComponent]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize,
            ScaleWithScreenSize,
            ConstantPhysicalSize
        }

        public enum ScreenMatchMode
        {
            MatchWidthOrHeight = 0,
            Expand = 1,
            Shrink = 2
        }

        public enum Unit
        {
            Centimeters,
            Millimeters,
            Inches,
            Points,
            Picas
        }

        [SerializeField] private ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] protected float m_ReferencePixelsPerUnit = 100f;
        [SerializeField] protected float m_ScaleFactor = 1f;
        [SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] protected ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [SerializeField] protected float m_MatchWidthOrHeight;
        [SerializeField] protected Unit m_PhysicalUnit = Unit.Points;
        [SerializeField] protected float m_FallbackScreenDPI = 96f;
        [SerializeField] protected float m_DefaultSpriteDPI = 96f;
        [SerializeField] protected float m_DynamicPixelsPerUnit = 1f;

        private Canvas m_Canvas;

        public ScaleMode uiScaleMode
        {
            get => m_UiScaleMode;
            set => m_UiScaleMode = value;
        }

        public float referencePixelsPerUnit
        {
            get => m_ReferencePixelsPerUnit;
            set => m_ReferencePixelsPerUnit = value;
        }

        public float scaleFactor
        {
            get => m_ScaleFactor;
            set => m_ScaleFactor = Mathf.Max(0.01f, value);
        }

        public Vector2 referenceResolution
        {
            get => m_ReferenceResolution;
            set => m_ReferenceResolution = value;
        }

        public ScreenMatchMode screenMatchMode
        {
            get => m_ScreenMatchMode;
            set => m_ScreenMatchMode = value;
        }

        /// <summary>0 matches the screen width, 1 its height, values between blend the two.</summary>
        public float matchWidthOrHeight
        {
            get => m_MatchWidthOrHeight;
            set => m_MatchWidthOrHeight = value;
        }

        public Unit physicalUnit
        {
            get => m_PhysicalUnit;
            set => m_PhysicalUnit = value;
        }

        public float fallbackScreenDPI
        {
            get => m_FallbackScreenDPI;
            set => m_FallbackScreenDPI = value;
        }

        public float defaultSpriteDPI
        {
            get => m_DefaultSpriteDPI;
            set => m_DefaultSpriteDPI = Mathf.Max(1f, value);
        }

        public float dynamicPixelsPerUnit
        {
            get => m_DynamicPixelsPerUnit;
            set => m_DynamicPixelsPerUnit = value;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_Canvas = GetComponent<Canvas>();
            Handle();
        }

        protected override void OnDisable()
        {
            SetScaleFactor(1f);
            SetReferencePixelsPerUnit(100f);
            base.OnDisable();
        }

        protected virtual void Update() => Handle();

        protected virtual void Handle()
        {
            if (m_Canvas == null || !m_Canvas.isRootCanvas)
                return;
            if (m_Canvas.renderMode == RenderMode.WorldSpace)
            {
                // A world-space canvas is not resized; its scaleFactor is dynamicPixelsPerUnit, as in Unity.
                SetScaleFactor(m_DynamicPixelsPerUnit);
                SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
                return;
            }
            switch (m_UiScaleMode)
            {
                case ScaleMode.ConstantPixelSize:
                    SetScaleFactor(m_ScaleFactor);
                    SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
                    break;
                case ScaleMode.ScaleWithScreenSize:
                    HandleScaleWithScreenSize();
                    break;
                case ScaleMode.ConstantPhysicalSize:
                    HandleConstantPhysicalSize();
                    break;
            }
        }

        protected virtual void HandleScaleWithScreenSize()
        {
            // Always the main screen's size in this stub, whatever targetDisplay is; Unity uses
            // the size of the canvas's target display when that is another display.
            var screenSize = new Vector2(Screen.width, Screen.height);
            float scale = 1f;
            switch (m_ScreenMatchMode)
            {
                case ScreenMatchMode.MatchWidthOrHeight:
                {
                    // Blended in log space so that, e.g., half width and double height at 0.5 give scale 1.
                    float logWidth = Mathf.Log(screenSize.x / m_ReferenceResolution.x, 2f);
                    float logHeight = Mathf.Log(screenSize.y / m_ReferenceResolution.y, 2f);
                    float logWeighted = Mathf.Lerp(logWidth, logHeight, m_MatchWidthOrHeight);
                    scale = Mathf.Pow(2f, logWeighted);
                    break;
                }
                case ScreenMatchMode.Expand:
                    scale = Mathf.Min(screenSize.x / m_ReferenceResolution.x, screenSize.y / m_ReferenceResolution.y);
                    break;
                case ScreenMatchMode.Shrink:
                    scale = Mathf.Max(screenSize.x / m_ReferenceResolution.x, screenSize.y / m_ReferenceResolution.y);
                    break;
            }
            SetScaleFactor(scale);
            SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
        }

        protected virtual void HandleConstantPhysicalSize()
        {
            float currentDpi = Screen.dpi;
            float dpi = currentDpi == 0f ? m_FallbackScreenDPI : currentDpi;
            float targetDpi = 1f;
            switch (m_PhysicalUnit)
            {
                case Unit.Centimeters:
                    targetDpi = 2.54f;
                    break;
                case Unit.Millimeters:
                    targetDpi = 25.4f;
                    break;
                case Unit.Inches:
                    targetDpi = 1f;
                    break;
                case Unit.Points:
                    targetDpi = 72f;
                    break;
                case Unit.Picas:
                    targetDpi = 6f;
                    break;
            }
            SetScaleFactor(dpi / targetDpi);
            SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit * targetDpi / m_DefaultSpriteDPI);
        }

        protected void SetScaleFactor(float value)
        {
            if (m_Canvas != null && m_Canvas.scaleFactor != value)
                m_Canvas.scaleFactor = value;
        }

        protected void SetReferencePixelsPerUnit(float value)
        {
            if (m_Canvas != null)
                m_Canvas.referencePixelsPerUnit = value;
        }
    }
}
