using UnityEngine;

/// <summary>
/// A path asset: points joined by straight segments, read by distance from its first point. Walkers
/// add the offset between samples to their position, so the path can start anywhere.
/// </summary>
[CreateAssetMenu(fileName = "PathCurve", menuName = "Waves/PathCurve")]
public class PathCurve : ScriptableObject
{
    [SerializeField]
    private Vector3[] _points = { Vector3.zero };

    /// <summary>
    /// Length of the whole path in world units.
    /// </summary>
    public float Size
    {
        get
        {
            float size = 0;
            for (int i = 1; i < _points.Length; i++)
                size += Vector3.Distance(_points[i - 1], _points[i]);
            return size;
        }
    }

    /// <summary>
    /// Start minus end: a walker placed at a target plus this delta ends the path on the target.
    /// </summary>
    public Vector3 DeltaEndPoint => _points[0] - _points[_points.Length - 1];

    /// <summary>
    /// Offset from lastSamplePosition to the point at the given distance (clamped to the path);
    /// lastSamplePosition then becomes that point. Both are relative to the first point.
    /// </summary>
    public Vector3 GetPointByDistance(float distance, ref Vector3 lastSamplePosition)
    {
        Vector3 point = GetPoint(distance);
        Vector3 delta = point - lastSamplePosition;
        lastSamplePosition = point;
        return delta;
    }

    private Vector3 GetPoint(float distance)
    {
        for (int i = 1; i < _points.Length; i++)
        {
            float length = Vector3.Distance(_points[i - 1], _points[i]);
            if (length > 0 && distance <= length)
                return Vector3.Lerp(_points[i - 1], _points[i], distance / length) - _points[0];
            distance -= length;
        }
        return _points[_points.Length - 1] - _points[0];
    }
}
