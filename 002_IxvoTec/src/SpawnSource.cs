using UnityEngine;

/// <summary>
/// Asset that spawns game objects; the plain forms spawn at the prefab's place or at another
/// object's position and rotation.
/// </summary>
public abstract class SpawnSource : CustomScriptableObject
{
    public abstract GameObject Spawn(SpawnInfo info);

    public GameObject Spawn()
    {
        return Spawn(new SpawnInfo());
    }

    public GameObject Spawn(GameObject fromObj)
    {
        var info = new SpawnInfo();
        info.SetPosition(fromObj.transform.position);
        info.SetRotation(fromObj.transform.rotation);
        return Spawn(info);
    }

    public virtual bool ContaisType<T>()
    {
        return false;
    }

    public virtual bool TryGetComponent<T>(out T value)
    {
        value = default;
        return false;
    }

    public virtual bool CheckSpawnThisGameObject(GameObject obj)
    {
        return false;
    }
}
