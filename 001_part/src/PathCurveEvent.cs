using System;
using UnityEngine;

/// <summary>
/// A path event placed at a share of the path, from 0 (start) to 1 (end).
/// </summary>
[Serializable]
public class PathCurveEvent
{
    public PathEvent Event;
    [Range(0f, 1f)]
    public float TargetPercent;

    public bool CurrentPercentIsBiggerThanTarget(float currentPercent)
    {
        return currentPercent >= TargetPercent;
    }
}
