using System;
using UnityEngine;

/// <summary>
/// How a PathWalker runs one curve. A value type, so a walker or a duration estimate can change its
/// copy without touching the stored config.
/// </summary>
[Serializable]
public struct MoveWalkerParameter
{
    public PathCurve Curve;
    public int LoopCount;
    public CurveDelay Delay;

    /// <summary>
    /// Curve units per second, and its change per second.
    /// </summary>
    public float CurrentSpeed;
    public float Acceleration;

    public bool IgnoreAccumalitiveDelay;
    public bool IgnoreDefaultDelay;

    /// <summary>
    /// Walks the curve from its end back to its start.
    /// </summary>
    public bool Swaped;

    public float NormalizedSpeed => CurrentSpeed * Time.fixedDeltaTime;
    public float NormalizedAcceleration => Acceleration * Time.fixedDeltaTime;
}
