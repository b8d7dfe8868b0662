// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic (Unity is not available here): the data of a UI element
// that would be drawn (color, material, raycastTarget); nothing is drawn, so the Set...Dirty calls do nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public abstract class Graphic : UIBehaviour
    {
        private static Texture2D s_WhiteTexture;

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public static Material defaultGraphicMaterial => Canvas.GetDefaultCanvasMaterial();

        public virtual Material defaultMaterial => defaultGraphicMaterial;

        public virtual Color color
        {
            get => m_Color;
            set
            {
                if (m_Color == value)
                    return;
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual bool raycastTarget
        {
            get => m_RaycastTarget;
            set => m_RaycastTarget = value;
        }

        /// <summary>The assigned material, or the default UI material when none is.</summary>
        public virtual Material material
        {
            get => m_Material != null ? m_Material : defaultMaterial;
            set
            {
                if (m_Material == value)
                    return;
                m_Material = value;
                SetMaterialDirty();
            }
        }

        public virtual Material materialForRendering => material;

        public virtual Texture mainTexture => s_WhiteTexture ??= new Texture2D(4, 4);

        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>The nearest enabled Canvas on this object or above it.</summary>
        public Canvas canvas
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null && c.isActiveAndEnabled)
                        return c;
                }
                return null;
            }
        }

        public int depth => -1;

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetLayoutDirty()
        {
        }

        public virtual void SetVerticesDirty()
        {
        }

        public virtual void SetMaterialDirty()
        {
        }

        /// <summary>Resizes the element to its content's pixel size; a plain Graphic has none.</summary>
        public virtual void SetNativeSize()
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] private bool m_Maskable = true;

        public bool maskable
        {
            get => m_Maskable;
            set => m_Maskable = value;
        }
    }
}
