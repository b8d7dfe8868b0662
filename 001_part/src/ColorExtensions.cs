using UnityEngine;

/// <summary>
/// Copies of a colour with one channel replaced.
/// </summary>
public static class ColorExtensions
{
    public static Color WithAlpha(this Color color, float alpha)
    {
        return new Color(color.r, color.g, color.b, alpha);
    }
}
