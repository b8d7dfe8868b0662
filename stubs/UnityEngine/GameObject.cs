// Stand-in for UnityEngine.GameObject (Unity is not available here): components, activation, hierarchy, lifecycle hooks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _dontDestroyOnLoad;
        internal bool _isAsset;
        private Transform _transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false, components)
        {
        }

        internal GameObject(string name, bool isAsset, params Type[] components)
        {
            this.name = name;
            _isAsset = isAsset;
            _transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            if (!isAsset)
                EngineLoop.RegisterGameObject(this);
            foreach (var type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                    AddComponent(type);
            }
        }

        public Transform transform => _transform;

        public GameObject gameObject => this;

        /// <summary>
        /// Any int is kept here, whereas Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted here, whereas Unity throws for a tag that is not defined in the
        /// tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (_destroyed || IsAsset)
                    return false;
                for (var t = _transform; t != null; t = t._parent)
                {
                    if (!t._gameObject._activeSelf)
                        return false;
                }
                return true;
            }
        }

        internal bool IsAsset => _transform.root._gameObject._isAsset;

        public bool isStatic { get; set; }

        /// <summary>
        /// Always the active scene here, even for assets or objects kept across loads, whereas
        /// Unity gives the scene that the object itself belongs to.
        /// </summary>
        public Scene scene => SceneManager.GetActiveScene();

        public bool CompareTag(string value) => tag == value;

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
                return;
            _activeSelf = value;
            EngineLoop.RefreshActivation(this);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(_transform is RectTransform))
                    return ReplaceTransform(new RectTransform());
                return _transform;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (needed != null && GetComponent(needed) == null && !needed.IsAbstract)
                        AddComponent(needed);
                }
            }
            // Nothing checks DisallowMultipleComponent here, so a second copy is added, whereas
            // Unity refuses and returns null.
            var component = (Component)Activator.CreateInstance(componentType, true);
            component._gameObject = this;
            Serializer.FillDefaults(component);
            _components.Add(component);
            EngineLoop.OnComponentAdded(component);
            return component;
        }

        private Transform ReplaceTransform(Transform replacement)
        {
            var old = _transform;
            replacement._gameObject = this;
            replacement.CopyFrom(old);
            _components[_components.IndexOf(old)] = replacement;
            _transform = replacement;
            old._destroyed = true;
            return replacement;
        }

        internal void AddClonedComponent(Component component)
        {
            component._gameObject = this;
            if (component is Transform t)
            {
                _components[0] = t;
                _transform = t;
            }
            else
            {
                _components.Add(component);
            }
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in _components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        public Component GetComponent(string type) => _components.FirstOrDefault(c => !c._destroyed && c.GetType().Name == type);

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => _components.Where(c => !c._destroyed).OfType<T>().ToArray();

        public Component[] GetComponents(Type type) => _components.Where(c => !c._destroyed && type.IsInstanceOfType(c)).ToArray();

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            foreach (var go in Descendants(includeInactive))
            {
                var c = go.GetComponent(type);
                if (c != null)
                    return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
            => Descendants(includeInactive).SelectMany(go => go.GetComponents<T>()).ToArray();

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (var t = _transform; t != null; t = t._parent)
            {
                if (!includeInactive && !t._gameObject.activeInHierarchy && !IsAsset)
                    continue;
                var c = t._gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = _transform; t != null; t = t._parent)
            {
                if (includeInactive || t._gameObject.activeInHierarchy || IsAsset)
                    list.AddRange(t._gameObject.GetComponents<T>());
            }
            return list.ToArray();
        }

        // Depth first, self included; inactive branches are skipped unless asked (assets count as active here).
        internal IEnumerable<GameObject> Descendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy && !IsAsset)
                yield break;
            if (_destroyed)
                yield break;
            yield return this;
            foreach (var child in _transform._children.ToArray())
            {
                foreach (var go in child._gameObject.Descendants(includeInactive))
                    yield return go;
            }
        }

        /// <summary>
        /// options is ignored, so nothing is logged when no component receives the message, whereas
        /// Unity logs an error under RequireReceiver.
        /// </summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var c in _components.OfType<MonoBehaviour>().ToArray())
                Messages.Invoke(c, methodName, value);
        }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var go in Descendants(false).ToArray())
                go.SendMessage(methodName, value, options);
        }

        // ---- static ----
        public static GameObject Find(string name)
            => EngineLoop.AllGameObjects().FirstOrDefault(g => g.activeInHierarchy && (g.name == name || PathOf(g) == name.TrimStart('/')));

        private static string PathOf(GameObject g)
            => g.transform.parent == null ? g.name : PathOf(g.transform.parent.gameObject) + "/" + g.name;

        /// <summary>
        /// A tag that is not defined gives null here, whereas Unity throws; FindGameObjectsWithTag
        /// likewise gives an empty array where Unity throws.
        /// </summary>
        public static GameObject FindWithTag(string tag) => EngineLoop.AllGameObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);

        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);

        public static GameObject[] FindGameObjectsWithTag(string tag)
            => EngineLoop.AllGameObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

        /// <summary>
        /// This stub creates only a named empty object, whereas Unity's primitive also gets a mesh
        /// filter, a mesh renderer and a matching collider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type) => new GameObject(type.ToString());
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public enum PrimitiveType
    {
        Sphere,
        Capsule,
        Cylinder,
        Cube,
        Plane,
        Quad
    }
}
