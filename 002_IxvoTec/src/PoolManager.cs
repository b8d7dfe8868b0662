/*
 * Static front for object pooling over one shared PoolSource. CreatePooledOrDefault instantiates
 * normally when the prefab has no IPoolComponent or the game isn't playing. Otherwise it makes
 * sure a reference exists for the component's UID, then asks the source for an instance.
 * OnStartPooled registers a UID the first time it starts. OnDestroyPooled returns active objects
 * to the source and parks them under an inactive root. Clone deep-copies serializable values.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class PoolManager
{
    private static readonly PoolSource _data = new PoolSource();

    private static GameObject _root;

    public static GameObject Root
    {
        get
        {
            // The root is recreated whenever it is missing or destroyed, since Unity reports
            // destroyed objects as null. It stays inactive, so everything parked under it is
            // inactive in the hierarchy.
            if (_root == null)
            {
                _root = new GameObject("PooledTransform");
                _root.SetActive(false);
            }

            return _root;
        }
    }

    public static void OnDestroyPooled(IPoolComponent poolComponent)
    {
        // Objects already inactive in the hierarchy, such as those parked under Root, are skipped
        // and not handed back again.
        if (!poolComponent.gameObject.activeInHierarchy)
            return;

        _data.OnDestroyPooled(poolComponent);
        poolComponent.gameObject.transform.SetParent(Root.transform);
    }

    public static void OnStartPooled(IPoolComponent poolComponent)
    {
        var uid = poolComponent.UID;

        if (!_data.ContainReferenceFor(uid))
        {
            _data.GenerateReference(poolComponent);
            Debug.Log("Create PoolReference on Start for: " + poolComponent.UID);
        }
    }

    public static GameObject CreatePooledOrDefault(GameObject o, SpawnInfo info)
    {
        if (o == null)
            return null;

        var poolComponent = o.GetComponent<IPoolComponent>();
        // Outside play mode, pooling is bypassed even for pooled prefabs, and a plain copy is
        // placed using the spawn info.
        if (poolComponent == null || !Application.isPlaying)
        {
            var defaultReturn = Object.Instantiate(
                original: o,
                position: info.GetPosition(o.transform.position),
                rotation: info.GetRotation(o.transform.rotation),
                parent: info.GetRootTransform()
            );
            return defaultReturn;
        }

        var UID = poolComponent.UID;

        if (!_data.ContainReferenceFor(UID)) _data.GenerateReference(poolComponent);

        return _data.GetOrCreate(poolComponent, info);
    }

    public static T Clone<T>(T source)
    {
        // A type that is not serializable yields default instead of being cloned.
        if (!typeof(T).IsSerializable)
        {
            return default(T);
        }

        if (ReferenceEquals(source, null))
        {
            return default(T);
        }
        
        IFormatter formatter = new BinaryFormatter();
        Stream stream = new MemoryStream();
        using (stream)
        {
            formatter.Serialize(stream, source);
            // Rewinds the stream so Deserialize reads from the start of what was just written.
            stream.Seek(0, SeekOrigin.Begin);

            return (T)formatter.Deserialize(stream);
        }
    }

    public static void Clear()
    {
        _data.Clear();
    }
}
