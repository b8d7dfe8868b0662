// Stand-in for UnityEngine.Resources (Unity is not available here): serves the assets the host registered with EngineLoop.AddResource.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Serves every load from the assets registered in EngineLoop, synchronously.
    /// </summary>
    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!EngineLoop._resources.TryGetValue(path, out var asset) || Object.IsNull(asset))
                return null;
            return As(asset, systemTypeInstance);
        }

        private static Object As(Object asset, Type type)
        {
            if (type.IsInstanceOfType(asset))
                return asset;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type))
                return go.GetComponent(type);
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var prefix = path.TrimEnd('/');
            return EngineLoop._resources
                .Where(kv => prefix.Length == 0 || kv.Key == prefix || kv.Key.StartsWith(prefix + "/"))
                .Select(kv => As(kv.Value, systemTypeInstance))
                .Where(o => o != null)
                .ToArray();
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest { asset = Load(path, type) };
            // The request is finished before it returns, unlike Unity, where it completes on a
            // later frame.
            request.isDone = true;
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.isDone = true;
            return op;
        }

        /// <summary>
        /// Does nothing, unlike Unity, which unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }
    }
}
