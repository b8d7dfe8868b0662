// Stand-in for Unity's rendering types (Unity is not available here): data only, nothing is drawn. Renderers,
// materials keep their properties, textures their sizes, Graphics.Blit records what it was asked on its target.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

        /// <summary>
        /// Always gives a new shader with that name, while Unity returns null when no shader of
        /// that name exists.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };

        public static int PropertyToID(string name)
        {
            if (!_ids.TryGetValue(name, out var id))
                _ids[name] = id = _ids.Count + 1;
            return id;
        }

        internal static string NameOf(int id)
        {
            foreach (var kv in _ids)
            {
                if (kv.Value == id)
                    return kv.Key;
            }
            return id.ToString();
        }
    }

    public class Material : Object
    {
        [SerializeField] private Shader m_Shader;
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();
        private readonly HashSet<string> _keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            m_Shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            name = source.name;
            foreach (var kv in source._properties)
                _properties[kv.Key] = kv.Value;
            _keywords.UnionWith(source._keywords);
        }

        public Shader shader
        {
            get => m_Shader;
            set => m_Shader = value;
        }

        public int renderQueue { get; set; } = 2000;

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        public Vector2 mainTextureOffset
        {
            get => GetTextureOffset("_MainTex");
            set => SetTextureOffset("_MainTex", value);
        }

        /// <summary>
        /// True only for properties set on this material, unlike Unity, which asks whether the
        /// shader declares the property.
        /// </summary>
        public bool HasProperty(string propertyName) => _properties.ContainsKey(propertyName);

        public bool HasProperty(int nameID) => HasProperty(Shader.NameOf(nameID));

        private T Get<T>(string n, T fallback) => _properties.TryGetValue(n, out var v) && v is T t ? t : fallback;

        public void SetFloat(string n, float value) => _properties[n] = value;

        public void SetFloat(int id, float value) => SetFloat(Shader.NameOf(id), value);

        public float GetFloat(string n) => Get(n, 0f);

        public float GetFloat(int id) => GetFloat(Shader.NameOf(id));

        public void SetInt(string n, int value) => _properties[n] = (float)value;

        public void SetInt(int id, int value) => SetInt(Shader.NameOf(id), value);

        public int GetInt(string n) => (int)Get(n, 0f);

        public void SetColor(string n, Color value) => _properties[n] = value;

        public void SetColor(int id, Color value) => SetColor(Shader.NameOf(id), value);

        public Color GetColor(string n) => Get(n, Color.white);

        public Color GetColor(int id) => GetColor(Shader.NameOf(id));

        public void SetVector(string n, Vector4 value) => _properties[n] = value;

        public void SetVector(int id, Vector4 value) => SetVector(Shader.NameOf(id), value);

        public Vector4 GetVector(string n) => Get(n, Vector4.zero);

        public Vector4 GetVector(int id) => GetVector(Shader.NameOf(id));

        public void SetTexture(string n, Texture value) => _properties[n] = value;

        public void SetTexture(int id, Texture value) => SetTexture(Shader.NameOf(id), value);

        public Texture GetTexture(string n) => Get<Texture>(n, null);

        public Texture GetTexture(int id) => GetTexture(Shader.NameOf(id));

        public void SetTextureOffset(string n, Vector2 value) => _properties[n + "_ST_Offset"] = value;

        public Vector2 GetTextureOffset(string n) => Get(n + "_ST_Offset", Vector2.zero);

        public void SetTextureScale(string n, Vector2 value) => _properties[n + "_ST_Scale"] = value;

        public Vector2 GetTextureScale(string n) => Get(n + "_ST_Scale", Vector2.one);

        public void EnableKeyword(string keyword) => _keywords.Add(keyword);

        public void DisableKeyword(string keyword) => _keywords.Remove(keyword);

        public bool IsKeywordEnabled(string keyword) => _keywords.Contains(keyword);

        public void CopyPropertiesFromMaterial(Material mat)
        {
            foreach (var kv in mat._properties)
                _properties[kv.Key] = kv.Value;
        }
    }

    public class MaterialPropertyBlock
    {
        private readonly Material _values = new Material((Shader)null);

        public void SetFloat(string n, float value) => _values.SetFloat(n, value);

        public float GetFloat(string n) => _values.GetFloat(n);

        public void SetColor(string n, Color value) => _values.SetColor(n, value);

        public Color GetColor(string n) => _values.GetColor(n);

        /// <summary>
        /// Clear does nothing here, so earlier values stay, while Unity's Clear removes every value
        /// from the block.
        /// </summary>
        public void Clear()
        {
        }

        internal Material Values => _values;
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp,
        Mirror,
        MirrorOnce
    }

    public class Texture : Object
    {
        [SerializeField] private int m_Width;
        [SerializeField] private int m_Height;

        public virtual int width
        {
            get => m_Width;
            set => m_Width = value;
        }

        public virtual int height
        {
            get => m_Height;
            set => m_Height = value;
        }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        public TextureWrapMode wrapMode { get; set; }

        /// <summary>What the last Graphics.Blit into this texture read (data only: nothing is drawn).</summary>
        public Texture BlitSource { get; internal set; }

        /// <summary>The material of the last Graphics.Blit into this texture.</summary>
        public Material BlitMaterial { get; internal set; }
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture2D : Texture
    {
        private Color[] _pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
        {
        }

        /// <summary>
        /// A new texture on each read with its pixels left at their default value, while Unity's
        /// whiteTexture is white.
        /// </summary>
        public static Texture2D whiteTexture => new Texture2D(4, 4);

        /// <summary>
        /// SetPixel and GetPixel index the array directly, so an x past the width lands on the next
        /// row and other out-of-range coordinates throw, while Unity clamps or repeats them by wrap
        /// mode.
        /// </summary>
        public void SetPixel(int x, int y, Color color) => _pixels[y * width + x] = color;

        public Color GetPixel(int x, int y) => _pixels[y * width + x];

        public void Apply()
        {
        }

        /// <summary>
        /// Nothing is decoded: any non-empty data gives true and size and pixels stay as they were,
        /// whereas Unity decodes PNG or JPG data and resizes the texture to it.
        /// </summary>
        public bool LoadImage(byte[] data) => data != null && data.Length > 0;
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Default = 7,
        DefaultHDR = 9
    }

    public class RenderTexture : Texture
    {
        private bool _created;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth)
        {
            this.format = format;
        }

        public RenderTexture(RenderTexture source) : this(source.width, source.height, source.depth, source.format)
        {
        }

        public static RenderTexture active { get; set; }

        public int depth { get; set; }

        public RenderTextureFormat format { get; set; }

        public int antiAliasing { get; set; } = 1;

        public bool Create() => _created = true;

        public bool IsCreated() => _created;

        public void Release() => _created = false;

        public void DiscardContents()
        {
        }

        /// <summary>
        /// Each call makes a new texture and ReleaseTemporary does nothing, while Unity reuses
        /// textures from a pool.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) => new RenderTexture(width, height, depthBuffer);

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        /// <summary>
        /// Holds the pivot as passed to Create, while Unity's Sprite.pivot is in pixels within the
        /// rect.
        /// </summary>
        public Vector2 pivot { get; private set; }

        public float pixelsPerUnit { get; private set; } = 100f;

        /// <summary>
        /// Centred at the origin whatever the pivot, while in Unity the bounds are offset by the
        /// pivot.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
    }

    public class Font : Object
    {
        public int fontSize { get; set; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];

        public int[] triangles { get; set; } = new int[0];
    }

    public enum SpriteDrawMode
    {
        Simple,
        Sliced,
        Tiled
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        private bool _instanced;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public bool isVisible => m_Enabled && gameObject.activeInHierarchy;

        public string sortingLayerName { get; set; } = "Default";

        public int sortingLayerID { get; set; }

        public int sortingOrder { get; set; }

        /// <summary>
        /// Built from the transform's position and lossy scale, not from any mesh or sprite as in
        /// Unity.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                if (m_Materials.Length == 0)
                    m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => m_Materials;
            set => m_Materials = value ?? new Material[0];
        }

        // Like Unity, reading material gives this renderer its own copy of the shared one.
        public Material material
        {
            get
            {
                Instance();
                return sharedMaterial;
            }
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get
            {
                Instance();
                return m_Materials;
            }
            set => m_Materials = value ?? new Material[0];
        }

        private void Instance()
        {
            if (_instanced)
                return;
            _instanced = true;
            for (int i = 0; i < m_Materials.Length; i++)
            {
                if (m_Materials[i] != null)
                    m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
            }
        }

        private MaterialPropertyBlock _block;

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (_block != null)
                properties.Values.CopyPropertiesFromMaterial(_block.Values);
        }

        /// <summary>
        /// Keeps a reference to the block, so later changes to it show up here, while Unity copies
        /// the values at this call.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties) => _block = properties;
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_FlipX;
        [SerializeField] private bool m_FlipY;

        // Like Unity, a sprite renderer starts with the default sprite material.
        public SpriteRenderer()
        {
            sharedMaterial = new Material(Shader.Find("Sprites/Default"));
        }

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public bool flipX
        {
            get => m_FlipX;
            set => m_FlipX = value;
        }

        public bool flipY
        {
            get => m_FlipY;
            set => m_FlipY = value;
        }

        public Vector2 size { get; set; } = Vector2.one;

        public SpriteDrawMode drawMode { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }

        public Mesh sharedMesh { get; set; }
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public enum TextAlignment
    {
        Left,
        Center,
        Right
    }

    public class TextMesh : Component
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private int m_FontSize;

        public string text
        {
            get => m_Text;
            set => m_Text = value;
        }

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public int fontSize
        {
            get => m_FontSize;
            set => m_FontSize = value;
        }

        public float characterSize { get; set; } = 1f;

        public Font font { get; set; }

        public TextAnchor anchor { get; set; }

        public TextAlignment alignment { get; set; }

        public float lineSpacing { get; set; } = 1f;
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) => Blit(source, dest, null);

        public static void Blit(Texture source, RenderTexture dest, Material mat) => Blit(source, dest, mat, -1);

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
        {
            // A null dest records nothing here, while Unity then draws to the screen.
            if (dest == null)
                return;
            dest.BlitSource = source;
            dest.BlitMaterial = mat;
        }

        public static void Blit(Texture source, Material mat) => Blit(source, (RenderTexture)null, mat);
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawIcon(Vector3 center, string name)
        {
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public bool isStopped => !isPlaying;

        public int particleCount => 0;

        internal bool _emissionEnabled = true;

        /// <summary>A view on the system's emission, as in Unity: setting it on a copy changes the system.</summary>
        public EmissionModule emission => new EmissionModule(this);

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system)
            {
                _system = system;
            }

            public bool enabled
            {
                get => _system._emissionEnabled;
                set => _system._emissionEnabled = value;
            }
        }

        public void Play() => Play(true);

        public void Play(bool withChildren) => isPlaying = true;

        public void Stop() => Stop(true);

        public void Stop(bool withChildren) => isPlaying = false;

        /// <summary>
        /// Pause sets isPlaying false, so isStopped turns true, while in Unity a paused system is
        /// neither playing nor stopped.
        /// </summary>
        public void Pause() => isPlaying = false;

        public void Clear()
        {
        }

        public void Emit(int count)
        {
        }
    }
}
