using System;
using UnityEngine;

/// <summary>
/// Spawns from a source at the caller's place and hands back the spawned object's T, after
/// Setup lets subclasses prepare it.
/// </summary>
[Serializable]
public class SpawnerObject<T>
{
    public SpawnSource Source;

    public T Spawn(GameObject fromObj)
    {
        var spawned = Source.Spawn(fromObj).GetComponent<T>();
        Setup(spawned, fromObj);
        return spawned;
    }

    /// <summary>
    /// Nothing to prepare unless a subclass says so.
    /// </summary>
    protected virtual void Setup(T obj, GameObject fromObj)
    {
    }

    /// <summary>
    /// Takes the reference spawner's settings, for a pooled copy.
    /// </summary>
    public virtual void CleanUp(SpawnerObject<T> reference)
    {
        Source = reference.Source;
    }
}
