// The frame driver of the Unity stand-in (not a Unity API): Boot runs the [RuntimeInitializeOnLoadMethod] methods,
// Step runs one frame (Start, FixedUpdate and physics, Update, Invoke, coroutines, LateUpdate, end of frame,
// destroys, scene loads), Run runs frames. It also holds what the host lays out: scenes, prefabs and Resources.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal interface IFrameTick
    {
        void Tick();
    }

    public static class EngineLoop
    {
        private static readonly List<GameObject> _gameObjects = new List<GameObject>();
        private static readonly HashSet<GameObject> _gameObjectSet = new HashSet<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<IFrameTick> _tickers = new List<IFrameTick>();
        private static readonly List<ScriptableObject> _scriptableObjects = new List<ScriptableObject>();
        private static readonly List<(Object obj, float at)> _destroyQueue = new List<(Object, float)>();
        private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> _resources = new Dictionary<string, Object>();
        private static float _fixedAccumulator;
        internal static event Action Resetting;

        /// <summary>Unscaled length of one frame (60 frames a second by default).</summary>
        public static float FrameTime { get; set; } = 1f / 60f;

        public static bool Booted { get; private set; }

        /// <summary>Runs the [RuntimeInitializeOnLoadMethod] methods of the loaded assemblies, loading the first scene in between.</summary>
        public static void Boot(string firstScene = null)
        {
            Booted = true;
            Application.isPlaying = true;
            try
            {
                Assembly.Load("Assembly-CSharp");
            }
            catch (Exception)
            {
            }
            var methods = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a => SafeTypes(a))
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Select(m => (m, attr: SafeAttribute(m)))
                .Where(x => x.attr != null)
                .ToList();
            // Every method whose load type is not AfterSceneLoad runs in this one pass, in the
            // order the reflection scan finds them, whereas Unity runs SubsystemRegistration,
            // AfterAssembliesLoaded, BeforeSplashScreen and BeforeSceneLoad as separate stages in
            // that order.
            foreach (var (m, attr) in methods.Where(x => x.attr.loadType != RuntimeInitializeLoadType.AfterSceneLoad))
                m.Invoke(null, null);
            if (firstScene != null)
                SceneManager.LoadNow(firstScene, LoadSceneMode.Single);
            foreach (var (m, attr) in methods.Where(x => x.attr.loadType == RuntimeInitializeLoadType.AfterSceneLoad))
                m.Invoke(null, null);
        }

        // Test hosts load assemblies whose attributes name types this runtime lacks; those methods are skipped.
        private static RuntimeInitializeOnLoadMethodAttribute SafeAttribute(MethodInfo m)
        {
            try
            {
                return m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
            }
            catch (TypeLoadException)
            {
                return null;
            }
        }

        private static IEnumerable<Type> SafeTypes(Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameTime;
            Time.unscaledTime += FrameTime;
            // realtimeSinceStartup advances by the simulated frame length, not by wall-clock time
            // as in Unity, so realtime waits follow Step calls rather than the real clock.
            Time.realtimeSinceStartup += FrameTime;
            Time._deltaTime = Mathf.Min(FrameTime, Time.maximumDeltaTime) * Time.timeScale;
            Time.time += Time._deltaTime;
            RunPendingStarts();

            _fixedAccumulator += Time._deltaTime;
            while (Time.fixedDeltaTime > 0f && _fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                Time.fixedUnscaledTime += Time.fixedDeltaTime;
                Time._inFixedStep = true;
                try
                {
                    Dispatch("FixedUpdate");
                    Physics2D.Step(Time.fixedDeltaTime);
                    Coroutines.Resume(Coroutines.Phase.FixedUpdate);
                }
                finally
                {
                    Time._inFixedStep = false;
                }
                RunPendingStarts();
            }

            RunPendingStarts();
            Dispatch("Update");
            Invoker.Run();
            Coroutines.Resume(Coroutines.Phase.Update);
            foreach (var t in _tickers.ToArray())
                t.Tick();
            Dispatch("LateUpdate");
            // There is no rendering here, so WaitForEndOfFrame coroutines resume straight after
            // LateUpdate, where Unity resumes them only after cameras and GUI have rendered.
            Coroutines.Resume(Coroutines.Phase.EndOfFrame);
            // Queued destroys are carried out only after end-of-frame coroutines have run, whereas
            // Unity finishes them before rendering, and so before WaitForEndOfFrame resumes.
            ProcessDestroyQueue();
            SceneManager.ProcessPending();
            Input.EndFrame();
        }

        /// <summary>Runs frames for the given simulated (unscaled) seconds.</summary>
        public static void Run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.CeilToInt(seconds / FrameTime - 1e-4f));
            for (int i = 0; i < frames; i++)
                Step();
        }

        /// <summary>Runs frames until the condition holds or the time is up; tells whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!condition())
            {
                if (Time.unscaledTime >= end)
                    return false;
                Step();
            }
            return true;
        }

        /// <summary>Registers the layout that builds a scene (scenes are not files here).</summary>
        public static void RegisterScene(string name, Action layout) => _scenes[name] = layout;

        internal static Action SceneLayout(string name) => _scenes.TryGetValue(name, out var a) ? a : null;

        /// <summary>Names one of the project's layers (its settings are not here), for LayerMask.NameToLayer.</summary>
        public static void SetLayerName(int layer, string name) => LayerMask.SetName(layer, name);

        /// <summary>Serves an asset through Resources.Load under the given path.</summary>
        public static void AddResource(string path, Object asset) => _resources[path] = asset;

        /// <summary>A prefab: an asset GameObject outside the scene that Instantiate copies; no message runs on it.</summary>
        public static GameObject NewPrefab(string name, params Type[] components)
        {
            var go = new GameObject(name, true, components);
            return go;
        }

        /// <summary>An asset as Unity loads it: its serialized fields are set (by setup) before Awake and OnEnable run.</summary>
        public static T NewAsset<T>(Action<T> setup = null) where T : ScriptableObject
        {
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = typeof(T).Name;
            Serializer.FillDefaults(asset);
            setup?.Invoke(asset);
            RegisterScriptableObject(asset);
            asset.Load();
            return asset;
        }

        /// <summary>Destroys everything and resets the clocks, for a fresh run in the same process.</summary>
        public static void Reset()
        {
            foreach (var go in _gameObjects.Where(g => g.transform.parent == null).ToList())
                DestroyNow(go);
            foreach (var so in _scriptableObjects.ToList())
                DestroyNow(so);
            _gameObjects.Clear();
            _gameObjectSet.Clear();
            _behaviours.Clear();
            _tickers.Clear();
            _scriptableObjects.Clear();
            _destroyQueue.Clear();
            _scenes.Clear();
            _resources.Clear();
            _fixedAccumulator = 0f;
            Coroutines.Clear();
            Invoker.Clear();
            Time.Reset();
            Application.ResetEvents();
            Resetting?.Invoke();
        }

        // ---- registry ----
        internal static IEnumerable<GameObject> AllGameObjects() => _gameObjects.Where(g => !g._destroyed).ToList();

        internal static void RegisterGameObject(GameObject go)
        {
            if (_gameObjectSet.Add(go))
                _gameObjects.Add(go);
        }

        internal static void RegisterScriptableObject(ScriptableObject so) => _scriptableObjects.Add(so);

        internal static void Track(Component c)
        {
            if (c._gameObject.IsAsset)
                return;
            if (c is MonoBehaviour mb && !_behaviours.Contains(mb))
                _behaviours.Add(mb);
            if (c is IFrameTick tick && !_tickers.Contains(tick))
                _tickers.Add(tick);
            Physics2D.Track(c);
        }

        private static void Untrack(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                _behaviours.Remove(mb);
                Coroutines.StopAll(mb);
                Invoker.Cancel(mb, null);
            }
            if (c is IFrameTick tick)
                _tickers.Remove(tick);
            Physics2D.Untrack(c);
        }

        internal static void OnComponentAdded(Component c)
        {
            if (c._gameObject.IsAsset)
                return;
            Track(c);
            if (c is Behaviour b)
                RefreshBehaviour(b);
        }

        internal static void OnParentChanged(GameObject go, bool wasAsset)
        {
            bool isAsset = go.IsAsset;
            if (wasAsset && !isAsset)
            {
                foreach (var g in go.Descendants(true))
                {
                    RegisterGameObject(g);
                    foreach (var c in g._components)
                        Track(c);
                }
            }
            else if (!wasAsset && isAsset)
            {
                foreach (var g in go.Descendants(true))
                {
                    _gameObjects.Remove(g);
                    _gameObjectSet.Remove(g);
                    foreach (var c in g._components)
                        Untrack(c);
                }
            }
            RefreshActivation(go);
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            var result = new List<Object>();
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object))
                result.AddRange(_scriptableObjects.Where(s => !s._destroyed && type.IsInstanceOfType(s)));
            foreach (var go in _gameObjects)
            {
                if (go._destroyed || (!includeInactive && !go.activeInHierarchy))
                    continue;
                if (type.IsInstanceOfType(go))
                    result.Add(go);
                result.AddRange(go._components.Where(c => !c._destroyed && type.IsInstanceOfType(c)));
            }
            return result;
        }

        // ---- lifecycle ----
        internal static void RefreshActivation(GameObject go)
        {
            foreach (var g in go.Descendants(true).ToList())
            {
                foreach (var c in g._components.ToArray())
                {
                    if (c is Behaviour b)
                        RefreshBehaviour(b);
                    if (c is MonoBehaviour mb && !g.activeInHierarchy)
                        Coroutines.StopAll(mb);
                }
            }
        }

        internal static void RefreshBehaviour(Behaviour b)
        {
            if (b._destroyed || b._gameObject == null || b._gameObject.IsAsset)
                return;
            bool active = b._gameObject.activeInHierarchy;
            if (active && !b._awoken)
            {
                b._awoken = true;
                Messages.Invoke(b, "Awake", null);
                if (b._destroyed)
                    return;
                active = b._gameObject.activeInHierarchy;
            }
            bool should = active && b.enabled;
            if (should && !b._onEnableCalled)
            {
                b._onEnableCalled = true;
                Messages.Invoke(b, "OnEnable", null);
            }
            else if (!should && b._onEnableCalled)
            {
                b._onEnableCalled = false;
                Messages.Invoke(b, "OnDisable", null);
            }
        }

        private static void RunPendingStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var pending = _behaviours.Where(b => !b._started && b._onEnableCalled && !b._destroyed).ToList();
                if (pending.Count == 0)
                    return;
                foreach (var b in pending)
                {
                    if (b._started || !b._onEnableCalled || b._destroyed)
                        continue;
                    b._started = true;
                    Messages.Invoke(b, "Start", null);
                }
            }
        }

        private static void Dispatch(string message)
        {
            foreach (var b in _behaviours.ToArray())
            {
                if (b._destroyed || !b._started || !b._onEnableCalled)
                    continue;
                if (Messages.Find(b.GetType(), message) != null)
                    Messages.Invoke(b, message, null);
            }
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            obj._pendingDestroy = true;
            _destroyQueue.Add((obj, Time.time + delay));
        }

        private static void ProcessDestroyQueue()
        {
            var due = _destroyQueue.Where(e => e.at <= Time.time).ToList();
            foreach (var e in due)
            {
                _destroyQueue.Remove(e);
                DestroyNow(e.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
                return;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    c._gameObject._components.Remove(c);
                    break;
                case ScriptableObject so:
                    so.Unload();
                    Messages.Invoke(so, "OnDestroy", null);
                    so._destroyed = true;
                    _scriptableObjects.Remove(so);
                    break;
                default:
                    obj._destroyed = true;
                    break;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c._destroyed)
                return;
            if (c is Behaviour b)
            {
                if (b._onEnableCalled)
                {
                    b._onEnableCalled = false;
                    Messages.Invoke(b, "OnDisable", null);
                }
                if (b._awoken)
                    Messages.Invoke(b, "OnDestroy", null);
            }
            Untrack(c);
            c._destroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            var all = go.Descendants(true).ToList();
            foreach (var g in all)
                g._pendingDestroy = true;
            foreach (var g in all)
            {
                foreach (var c in g._components.ToArray())
                {
                    if (c is Behaviour b && b._onEnableCalled)
                    {
                        b._onEnableCalled = false;
                        Messages.Invoke(b, "OnDisable", null);
                    }
                }
            }
            foreach (var g in all)
            {
                foreach (var c in g._components.ToArray())
                    DestroyComponent(c);
            }
            go.transform._parent?._children.Remove(go.transform);
            foreach (var g in all)
            {
                g._destroyed = true;
                g.transform._destroyed = true;
                _gameObjects.Remove(g);
                _gameObjectSet.Remove(g);
            }
        }
    }
}
