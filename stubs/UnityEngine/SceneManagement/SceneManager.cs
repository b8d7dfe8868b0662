// Stand-in for UnityEngine.SceneManagement (Unity is not available here): a load ends the frame, destroys what is not
// kept with DontDestroyOnLoad, then runs the layout the host registered for that scene name (EngineLoop.RegisterScene).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Loads wait in a first-in, first-out queue until ProcessPending runs them, and an async
    /// load's operation is marked done only then.
    /// </summary>
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }

        public int buildIndex { get; internal set; }

        public bool isLoaded => name != null;

        public bool IsValid() => name != null;

        public GameObject[] GetRootGameObjects()
            => EngineLoop.AllGameObjects().Where(g => g.transform.parent == null && !g._dontDestroyOnLoad).ToArray();

        public static bool operator ==(Scene a, Scene b) => a.name == b.name;

        public static bool operator !=(Scene a, Scene b) => a.name != b.name;

        public override bool Equals(object obj) => obj is Scene s && s == this;

        public override int GetHashCode() => name?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        private static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> _pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        private static Scene _active = new Scene { name = "", buildIndex = 0 };
        private static readonly List<string> _loadedNames = new List<string>();

        static SceneManager()
        {
            EngineLoop.Resetting += () =>
            {
                _pending.Clear();
                _loadedNames.Clear();
                _active = new Scene { name = "", buildIndex = 0 };
                sceneLoaded = null;
                sceneUnloaded = null;
                activeSceneChanged = null;
            };
        }

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static event Action<Scene> sceneUnloaded;

        public static event Action<Scene, Scene> activeSceneChanged;

        public static int sceneCount => Math.Max(1, _loadedNames.Count);

        public static Scene GetActiveScene() => _active;

        public static Scene GetSceneByName(string name) => _loadedNames.Contains(name) ? new Scene { name = name } : default;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode) => _pending.Add((sceneName, mode, null));

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            _pending.Add((sceneName, mode, op));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            // Only forgets the name and raises sceneUnloaded: the scene's objects stay and the
            // operation is done at once, unlike Unity, which destroys them over later frames.
            _loadedNames.Remove(sceneName);
            var op = new AsyncOperation();
            op.isDone = true;
            sceneUnloaded?.Invoke(new Scene { name = sceneName });
            return op;
        }

        internal static void ProcessPending()
        {
            while (_pending.Count > 0)
            {
                var (name, mode, op) = _pending[0];
                _pending.RemoveAt(0);
                LoadNow(name, mode);
                if (op != null)
                    op.isDone = true;
            }
        }

        internal static void LoadNow(string name, LoadSceneMode mode)
        {
            var layout = EngineLoop.SceneLayout(name);
            if (layout == null)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            var previous = _active;
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in EngineLoop.AllGameObjects().Where(g => g.transform.parent == null && !g._dontDestroyOnLoad))
                    EngineLoop.DestroyNow(go);
                foreach (var old in _loadedNames)
                    sceneUnloaded?.Invoke(new Scene { name = old });
                _loadedNames.Clear();
                _active = new Scene { name = name };
                Time._levelLoadTime = Time.time;
            }
            _loadedNames.Add(name);
            layout();
            var scene = new Scene { name = name };
            sceneLoaded?.Invoke(scene, mode);
            if (mode == LoadSceneMode.Single)
                activeSceneChanged?.Invoke(previous, _active);
        }
    }
}
