using UnityEngine;

/// <summary>
/// Layer changes and name checks over a whole hierarchy.
/// </summary>
public static class GameObjectExtensions
{
    /// <summary>
    /// Puts the object and all its children, inactive ones too, on the layer.
    /// </summary>
    public static void ChangeCurrentAndChildrenLayers(this GameObject gameObject, int layer)
    {
        foreach (var child in gameObject.GetComponentsInChildren<Transform>(true))
        {
            child.gameObject.layer = layer;
        }
    }

    /// <summary>
    /// Like ChangeCurrentAndChildrenLayers, but only objects now on sameLayer move.
    /// </summary>
    public static void ChangeCurrentAndChildrenLayersWithSameLayer(this GameObject gameObject, int layer, int sameLayer)
    {
        foreach (var child in gameObject.GetComponentsInChildren<Transform>(true))
        {
            if (child.gameObject.layer == sameLayer)
                child.gameObject.layer = layer;
        }
    }

    /// <summary>
    /// True when the object or any of its children, inactive ones too, has the name.
    /// </summary>
    public static bool CheckCurrentAndChildrenName(this GameObject gameObject, string name)
    {
        foreach (var child in gameObject.GetComponentsInChildren<Transform>(true))
        {
            if (child.name == name) return true;
        }

        return false;
    }
}
