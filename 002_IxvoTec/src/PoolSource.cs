using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pools behind PoolManager: per UID, an inactive reference copy of the prefab and the
/// objects put to sleep. A reused object is cleaned up from the reference before it wakes. An
/// object without a UID is not pooled: it is copied as it is.
/// </summary>
public class PoolSource
{
    private class Pool
    {
        public GameObject Reference;
        public readonly Queue<GameObject> Sleeping = new Queue<GameObject>();
    }

    private readonly Dictionary<string, Pool> _pools = new Dictionary<string, Pool>();

    public bool ContainReferenceFor(string uid)
    {
        // A null uid gives false, because a Dictionary lookup with a null key throws.
        return uid != null && _pools.TryGetValue(uid, out var pool) && pool.Reference != null;
    }

    public void GenerateReference(IPoolComponent poolComponent)
    {
        if (string.IsNullOrEmpty(poolComponent.UID))
            return;
        // The reference copies the object as it is at this moment. Reused objects are cleaned up
        // back to this state.
        var reference = Object.Instantiate(poolComponent.gameObject, PoolManager.Root.transform);
        // Instantiate adds "(Clone)" to the name; the original name is restored here.
        reference.name = poolComponent.gameObject.name;
        // A new reference replaces the whole pool, including its queue of sleeping objects.
        _pools[poolComponent.UID] = new Pool { Reference = reference };
    }

    public GameObject GetOrCreate(IPoolComponent poolComponent, SpawnInfo info)
    {
        var prefab = poolComponent.gameObject;
        if (string.IsNullOrEmpty(poolComponent.UID))
            return Object.Instantiate(prefab, info.GetPosition(prefab.transform.position), info.GetRotation(prefab.transform.rotation), info.GetRootTransform());

        // There must already be a reference for this UID, or this throws KeyNotFoundException.
        var pool = _pools[poolComponent.UID];
        var reference = pool.Reference;
        GameObject obj = null;
        // Queued objects destroyed since they were put to sleep compare equal to null and are
        // skipped.
        while (obj == null && pool.Sleeping.Count > 0)
            obj = pool.Sleeping.Dequeue();

        if (obj == null)
        {
            obj = Object.Instantiate(reference, PoolManager.Root.transform);
            obj.name = reference.name;
        }
        else
        {
            foreach (var cleanUp in obj.GetComponentsInChildren<ICleanUp>(true))
                cleanUp.CleanUp(reference);
        }

        // The object is parented without keeping its world position; position and rotation are
        // then set in world space.
        obj.transform.SetParent(info.GetRootTransform(), false);
        obj.transform.position = info.GetPosition(reference.transform.position);
        obj.transform.rotation = info.GetRotation(reference.transform.rotation);
        return obj;
    }

    public void OnDestroyPooled(IPoolComponent poolComponent)
    {
        // The first object put to sleep for an unknown UID becomes its reference.
        if (!ContainReferenceFor(poolComponent.UID))
            GenerateReference(poolComponent);
        _pools[poolComponent.UID].Sleeping.Enqueue(poolComponent.gameObject);
    }

    public void Clear()
    {
        // Only the references are destroyed here. Sleeping objects are just dropped from the
        // pools.
        foreach (var pool in _pools.Values)
        {
            if (pool.Reference != null)
                Object.Destroy(pool.Reference);
        }
        _pools.Clear();
    }
}
