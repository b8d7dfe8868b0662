using UnityEngine;

/// <summary>
/// A component whose object can be pooled; objects spawned from the same prefab share its UID.
/// </summary>
public interface IPoolComponent
{
    string UID { get; }
    GameObject gameObject { get; }
}
