// Stand-in for UnityEngine.UI.RawImage (Unity is not available here): the texture and uvRect it would draw, as data.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture
        {
            get => m_Texture;
            set
            {
                if (m_Texture == value)
                    return;
                m_Texture = value;
                SetVerticesDirty();
                SetMaterialDirty();
            }
        }

        public Rect uvRect
        {
            get => m_UVRect;
            set => m_UVRect = value;
        }

        public override Texture mainTexture
        {
            get
            {
                if (m_Texture != null)
                    return m_Texture;
                if (material != null && material.mainTexture != null)
                    return material.mainTexture;
                return base.mainTexture;
            }
        }

        /// <summary>Sizes the RectTransform to the shown part (uvRect) of the texture, in pixels.</summary>
        public override void SetNativeSize()
        {
            var rt = rectTransform;
            if (m_Texture == null || rt == null)
                return;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(Mathf.RoundToInt(m_Texture.width * m_UVRect.width), Mathf.RoundToInt(m_Texture.height * m_UVRect.height));
        }
    }
}
