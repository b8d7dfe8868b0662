// Stand-in for the DynamicLight component of the 2D Dynamic Lights (2DDL) Asset Store package (not on NuGet): no light mesh is built; while its events are started it reports colliders that come within LightRadius.
using System.Collections.Generic;
using UnityEngine;

namespace DynamicLight2D
{
    public delegate void OnEnterFieldOfViewDelegate(GameObject go, DynamicLight light);

    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
    public class DynamicLight : MonoBehaviour
    {
        [SerializeField] private float m_LightRadius = 20f;
        [SerializeField] private Material m_LightMaterial;
        private readonly HashSet<GameObject> _inView = new HashSet<GameObject>();
        private bool _eventsStarted;

        /// <summary>Raised once for each GameObject with a Collider2D that comes within LightRadius while events are started.</summary>
        public event OnEnterFieldOfViewDelegate OnEnterFieldOfView;

        public float LightRadius
        {
            get => m_LightRadius;
            set => m_LightRadius = value;
        }

        /// <summary>The material the light is drawn with; it is also given to this object's MeshRenderer.</summary>
        public Material LightMaterial
        {
            get => m_LightMaterial;
            set
            {
                m_LightMaterial = value;
                var meshRenderer = GetComponent<MeshRenderer>();
                if (meshRenderer != null)
                    meshRenderer.sharedMaterial = value;
            }
        }

        /// <summary>Whether StartEvents was called and StopEvents has not been since.</summary>
        public bool EventsStarted => _eventsStarted;

        /// <summary>The GameObjects currently within the light, as last seen by Update.</summary>
        public IReadOnlyCollection<GameObject> ObjectsInView => _inView;

        private void Awake()
        {
            // The light is drawn with its material, so one is made when the scene gave it none.
            var meshRenderer = GetComponent<MeshRenderer>();
            if (m_LightMaterial == null && meshRenderer != null && meshRenderer.sharedMaterial != null)
                m_LightMaterial = meshRenderer.sharedMaterial;
            if (m_LightMaterial == null)
                m_LightMaterial = new Material((Shader)null) { name = "DynamicLight Material" };
            LightMaterial = m_LightMaterial;
        }

        /// <summary>Starts reporting; objects already within the radius are reported on the next Update.</summary>
        public void StartEvents()
        {
            if (_eventsStarted)
                return;
            _eventsStarted = true;
            _inView.Clear();
        }

        /// <summary>Stops reporting and forgets what was in view.</summary>
        public void StopEvents()
        {
            _eventsStarted = false;
            _inView.Clear();
        }

        private void OnDisable()
        {
            _inView.Clear();
        }

        private void Update()
        {
            if (!_eventsStarted)
                return;
            var now = new HashSet<GameObject>();
            var entered = new List<GameObject>();
            foreach (var hit in Physics2D.OverlapCircleAll(transform.position, Mathf.Max(0f, m_LightRadius)))
            {
                var go = hit.gameObject;
                if (go == gameObject || !now.Add(go))
                    continue;
                if (!_inView.Contains(go))
                    entered.Add(go);
            }
            _inView.Clear();
            _inView.UnionWith(now);
            foreach (var go in entered)
            {
                // A handler may stop the events (the spotlight does once it sees the hero).
                if (!_eventsStarted)
                    break;
                if (go != null)
                    OnEnterFieldOfView?.Invoke(go, this);
            }
        }
    }
}
