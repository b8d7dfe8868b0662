using UnityEngine;

/// <summary>
/// Layer tests against masks, and the layer a one-layer mask names.
/// </summary>
public static class LayerMaskExtensions
{
    public static bool Contains(this LayerMask mask, int layer)
    {
        return (mask.value & (1 << layer)) != 0;
    }

    /// <summary>
    /// True when the layer is in the mask.
    /// </summary>
    public static bool CompareToLayer(this int layer, LayerMask mask)
    {
        return mask.Contains(layer);
    }

    /// <summary>
    /// The lowest layer in the mask, 0 for an empty mask.
    /// </summary>
    public static int ToSingleLayer(this LayerMask mask)
    {
        for (int layer = 0; layer < 32; layer++)
        {
            if (mask.Contains(layer)) return layer;
        }

        return 0;
    }
}
