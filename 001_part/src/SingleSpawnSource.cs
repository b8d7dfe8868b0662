/*
 * Spawn asks PoolManager for an instance of the one prefab and remembers each object it returns,
 * so CheckSpawnThisGameObject can later tell whether a given object came from this source; the
 * type queries look only at the prefab's own components.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns one prefab, through its pool when it has one.
/// </summary>
[CreateAssetMenu(menuName = "SpawnObject/Source/SingleSpawner", fileName = "SingleSpawner")]
public class SingleSpawnSource : SpawnSource
{
    [SerializeField] private GameObject _prefab;

    private readonly HashSet<GameObject> _spawned = new HashSet<GameObject>();

    public void SetPrefab(GameObject prefab)
    {
        _prefab = prefab;
    }

    public override GameObject Spawn(SpawnInfo info)
    {
        var obj = PoolManager.CreatePooledOrDefault(_prefab, info);
        // A null result is not recorded.
        if (obj != null)
            _spawned.Add(obj);
        return obj;
    }

    public override bool ContaisType<T>()
    {
        return _prefab != null && _prefab.GetComponent<T>() != null;
    }

    public override bool TryGetComponent<T>(out T value)
    {
        value = _prefab != null ? _prefab.GetComponent<T>() : default;
        return value != null;
    }

    public override bool CheckSpawnThisGameObject(GameObject obj)
    {
        return _spawned.Contains(obj);
    }
}
