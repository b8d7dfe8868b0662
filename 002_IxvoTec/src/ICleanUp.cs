using UnityEngine;

/// <summary>
/// A component that resets itself from its prefab when a pooled object is reused.
/// </summary>
public interface ICleanUp
{
    void CleanUp(GameObject reference);
}
