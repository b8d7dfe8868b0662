using UnityEngine;

/// <summary>
/// Transform shortcuts.
/// </summary>
public static class TransformExtensions
{
    /// <summary>
    /// Sets the world rotation around z, keeping x and y.
    /// </summary>
    public static void SetRotationZ(this Transform transform, float z)
    {
        var eulerAngles = transform.eulerAngles;
        transform.eulerAngles = new Vector3(eulerAngles.x, eulerAngles.y, z);
    }
}
