using UnityEngine;

/// <summary>
/// Small conversions shared by the HUD.
/// </summary>
public static class ToolBox
{
    /// <summary>
    /// Returns the world position in the main camera's viewport (0 to 1), ready to be used as
    /// canvas anchors.
    /// </summary>
    public static Vector2 ConvertWorlPositionToCanvasPosition(Vector2 worldPosition)
    {
        return Camera.main.WorldToViewportPoint(worldPosition);
    }
}
