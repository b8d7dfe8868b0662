using UnityEngine;

/// <summary>
/// The level's limits: four colliders around the play area, plus where the heroes start. The
/// corrected limits are the area between the colliders, the plain ones the camera view; without
/// colliders both are the camera view.
/// </summary>
public class AutoCorrectLevelLimits : Singleton<AutoCorrectLevelLimits>
{
    public Collider2D TopCollier2D;
    public Collider2D RightCollier2D;
    public Collider2D LeftCollier2D;
    public Collider2D BotCollier2D;

    public Transform P1InitialPosition;
    public Transform P2InitialPosition;

    /// <summary>
    /// True when any part of the renderer lies inside the limits.
    /// </summary>
    public static bool InsideLimits(Renderer render, bool mustCorrectLimits = true)
    {
        if (render == null) return false;

        var bounds = render.bounds;
        return GetLimits(mustCorrectLimits).Overlaps(Rect.MinMaxRect(bounds.min.x, bounds.min.y, bounds.max.x, bounds.max.y));
    }

    public static bool InsideLimits(GameObject obj, bool mustCorrectLimits = true)
    {
        return GetLimits(mustCorrectLimits).Contains(obj.transform.position);
    }

    /// <summary>
    /// Clamps the position into the camera view.
    /// </summary>
    public static void NormalizePositionInsideScreen(ref Vector3 position)
    {
        var limits = GetLimits(false);
        position.x = Mathf.Clamp(position.x, limits.xMin, limits.xMax);
        position.y = Mathf.Clamp(position.y, limits.yMin, limits.yMax);
    }

    private static Rect GetLimits(bool mustCorrectLimits)
    {
        var limits = Instance;
        if (mustCorrectLimits && limits.TopCollier2D != null && limits.RightCollier2D != null &&
            limits.LeftCollier2D != null && limits.BotCollier2D != null)
        {
            return Rect.MinMaxRect(limits.LeftCollier2D.bounds.max.x, limits.BotCollier2D.bounds.max.y,
                limits.RightCollier2D.bounds.min.x, limits.TopCollier2D.bounds.min.y);
        }

        // Bottom left and upper right corners of the view.
        var corners = CameraTool.GetCameraLimitsInWorld();
        return Rect.MinMaxRect(corners[0].x, corners[0].y, corners[2].x, corners[2].y);
    }
}
