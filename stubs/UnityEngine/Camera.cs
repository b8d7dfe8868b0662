// Stand-in for UnityEngine.Camera (Unity is not available here): orthographic and viewport math, data only, no drawing.
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public class Camera : Behaviour
    {
        [SerializeField] private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] private bool m_Orthographic = true;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private float m_Depth;
        [SerializeField] private int m_CullingMask = -1;
        [SerializeField] private Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        [SerializeField] private RenderTexture m_TargetTexture;
        private float? _aspect;
        private Matrix4x4? _projection;

        public static Camera main
            => Object.FindObjectsOfType<Camera>().Where(c => c.enabled && c.CompareTag("MainCamera")).OrderBy(c => c.depth).FirstOrDefault();

        /// <summary>
        /// Same as main here; in Unity, current is the camera that is rendering right now and null
        /// outside rendering.
        /// </summary>
        public static Camera current => main;

        public static Camera[] allCameras => Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();

        public static int allCamerasCount => allCameras.Length;

        public Rect rect
        {
            get => m_Rect;
            set => m_Rect = value;
        }

        public Rect pixelRect
        {
            get => new Rect(m_Rect.x * TargetWidth, m_Rect.y * TargetHeight, m_Rect.width * TargetWidth, m_Rect.height * TargetHeight);
            set => m_Rect = new Rect(value.x / TargetWidth, value.y / TargetHeight, value.width / TargetWidth, value.height / TargetHeight);
        }

        private float TargetWidth => m_TargetTexture != null ? m_TargetTexture.width : Screen.width;

        private float TargetHeight => m_TargetTexture != null ? m_TargetTexture.height : Screen.height;

        public int pixelWidth => Mathf.RoundToInt(m_Rect.width * TargetWidth);

        public int pixelHeight => Mathf.RoundToInt(m_Rect.height * TargetHeight);

        public float aspect
        {
            get => _aspect ?? (pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight);
            set => _aspect = value;
        }

        public void ResetAspect() => _aspect = null;

        public bool orthographic
        {
            get => m_Orthographic;
            set => m_Orthographic = value;
        }

        public float orthographicSize
        {
            get => m_OrthographicSize;
            set => m_OrthographicSize = value;
        }

        public float fieldOfView
        {
            get => m_FieldOfView;
            set => m_FieldOfView = value;
        }

        public float nearClipPlane { get; set; } = 0.3f;

        public float farClipPlane { get; set; } = 1000f;

        public float depth
        {
            get => m_Depth;
            set => m_Depth = value;
        }

        public int cullingMask
        {
            get => m_CullingMask;
            set => m_CullingMask = value;
        }

        public Color backgroundColor
        {
            get => m_BackgroundColor;
            set => m_BackgroundColor = value;
        }

        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        public RenderTexture targetTexture
        {
            get => m_TargetTexture;
            set => m_TargetTexture = value;
        }

        public bool allowHDR { get; set; }

        public bool allowMSAA { get; set; }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (_projection.HasValue)
                    return _projection.Value;
                if (m_Orthographic)
                    return Matrix4x4.Ortho(-m_OrthographicSize * aspect, m_OrthographicSize * aspect, -m_OrthographicSize, m_OrthographicSize, nearClipPlane, farClipPlane);
                return Matrix4x4.Perspective(m_FieldOfView, aspect, nearClipPlane, farClipPlane);
            }
            set => _projection = value;
        }

        public void ResetProjectionMatrix() => _projection = null;

        public Matrix4x4 worldToCameraMatrix
            => Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;

        public void CopyFrom(Camera other)
        {
            m_Rect = other.m_Rect;
            m_Orthographic = other.m_Orthographic;
            m_OrthographicSize = other.m_OrthographicSize;
            m_FieldOfView = other.m_FieldOfView;
            m_Depth = other.m_Depth;
            m_CullingMask = other.m_CullingMask;
            m_BackgroundColor = other.m_BackgroundColor;
            m_TargetTexture = other.m_TargetTexture;
            clearFlags = other.clearFlags;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            _aspect = other._aspect;
            _projection = other._projection;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        /// <summary>
        /// Draws nothing in this stub, whereas Unity renders the camera into its target on this
        /// call.
        /// </summary>
        public void Render()
        {
        }

        // Half extents of the view at the given distance in front of the camera.
        private Vector2 HalfExtents(float distance)
        {
            float h = m_Orthographic ? m_OrthographicSize : Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
            return new Vector2(h * aspect, h);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var half = HalfExtents(position.z);
            var local = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var half = HalfExtents(local.z);
            return new Vector3(half.x == 0f ? 0f : (local.x / half.x + 1f) / 2f, half.y == 0f ? 0f : (local.y / half.y + 1f) / 2f, local.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3(r.width == 0f ? 0f : (position.x - r.x) / r.width, r.height == 0f ? 0f : (position.y - r.y) / r.height, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
    }

    public static partial class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Camera camera)
            => CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix);
    }
}
