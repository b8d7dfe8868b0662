// Stand-in for UnityEngine.UI.Image (Unity is not available here): sprite, fill and type settings as data; nothing is
// drawn. fillAmount is kept within 0..1 and SetNativeSize sizes the RectTransform to the sprite, as in Unity.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple = 0,
            Sliced = 1,
            Tiled = 2,
            Filled = 3
        }

        public enum FillMethod
        {
            Horizontal = 0,
            Vertical = 1,
            Radial90 = 2,
            Radial180 = 3,
            Radial360 = 4
        }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private bool m_PreserveAspect;
        [SerializeField] private bool m_FillCenter = true;
        [SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] private float m_FillAmount = 1f;
        [SerializeField] private bool m_FillClockwise = true;
        [SerializeField] private int m_FillOrigin;
        [SerializeField] private float m_PixelsPerUnitMultiplier = 1f;
        private Sprite m_OverrideSprite;

        public Sprite sprite
        {
            get => m_Sprite;
            set
            {
                if (m_Sprite == value)
                    return;
                m_Sprite = value;
                SetAllDirty();
            }
        }

        /// <summary>Shown in place of sprite while set; reads back as the sprite actually shown.</summary>
        public Sprite overrideSprite
        {
            get => activeSprite;
            set
            {
                m_OverrideSprite = value;
                SetAllDirty();
            }
        }

        private Sprite activeSprite => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite;

        public Type type
        {
            get => m_Type;
            // Stores the value without marking the graphic dirty, unlike Unity, which calls
            // SetVerticesDirty when the type changes.
            set => m_Type = value;
        }

        public bool preserveAspect
        {
            get => m_PreserveAspect;
            set => m_PreserveAspect = value;
        }

        public bool fillCenter
        {
            get => m_FillCenter;
            set => m_FillCenter = value;
        }

        public FillMethod fillMethod
        {
            get => m_FillMethod;
            set => m_FillMethod = value;
        }

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }

        public bool fillClockwise
        {
            get => m_FillClockwise;
            set => m_FillClockwise = value;
        }

        public int fillOrigin
        {
            get => m_FillOrigin;
            set => m_FillOrigin = value;
        }

        public float pixelsPerUnitMultiplier
        {
            get => m_PixelsPerUnitMultiplier;
            set => m_PixelsPerUnitMultiplier = Mathf.Max(0.01f, value);
        }

        /// <summary>Sprite pixels per canvas unit: the sprite's pixelsPerUnit over the canvas's referencePixelsPerUnit.</summary>
        public float pixelsPerUnit
        {
            get
            {
                float spritePixelsPerUnit = activeSprite != null ? activeSprite.pixelsPerUnit : 100f;
                var c = canvas;
                float reference = c != null ? c.referencePixelsPerUnit : 100f;
                // Includes pixelsPerUnitMultiplier in this stub, unlike Unity, whose pixelsPerUnit
                // leaves the multiplier out, so SetNativeSize here also scales with it.
                return spritePixelsPerUnit / reference * m_PixelsPerUnitMultiplier;
            }
        }

        public override Texture mainTexture
        {
            get
            {
                if (activeSprite != null && activeSprite.texture != null)
                    return activeSprite.texture;
                if (material != null && material.mainTexture != null)
                    return material.mainTexture;
                return base.mainTexture;
            }
        }

        /// <summary>
        /// Always false in this stub, unlike Unity, where it is true when the active sprite has a
        /// non-zero border.
        /// </summary>
        public bool hasBorder => false;

        public override void SetNativeSize()
        {
            var s = activeSprite;
            var rt = rectTransform;
            if (s == null || rt == null)
                return;
            float ppu = pixelsPerUnit;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(s.rect.width / ppu, s.rect.height / ppu);
            SetAllDirty();
        }
    }
}
