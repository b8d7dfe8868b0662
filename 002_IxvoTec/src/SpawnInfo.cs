using UnityEngine;

/// <summary>
/// Where a spawned object goes; what is not set falls back to the prefab's own values.
/// </summary>
public class SpawnInfo
{
    private Vector3? _position;
    private Quaternion? _rotation;
    private Transform _root;

    public void SetPosition(Vector3 position)
    {
        _position = position;
    }

    public void SetRotation(Quaternion rotation)
    {
        _rotation = rotation;
    }

    public void SetRootTransform(Transform root)
    {
        _root = root;
    }

    public Vector3 GetPosition(Vector3 defaultPosition)
    {
        return _position ?? defaultPosition;
    }

    public Quaternion GetRotation(Quaternion defaultRotation)
    {
        return _rotation ?? defaultRotation;
    }

    public Transform GetRootTransform()
    {
        return _root;
    }
}
