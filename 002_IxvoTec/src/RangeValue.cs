using System;
using UnityEngine;

/// <summary>
/// A float range, for random picks and range checks.
/// </summary>
[Serializable]
public class RangeValue
{
    public float Min;
    public float Max;

    public RangeValue()
    {
    }

    public RangeValue(float min, float max)
    {
        Min = min;
        Max = max;
    }

    public float GetRandomValue()
    {
        return UnityEngine.Random.Range(Min, Max);
    }

    /// <summary>
    /// A whole number from Min to Max, both included.
    /// </summary>
    public int GetRandomIntInclusives()
    {
        return UnityEngine.Random.Range(Mathf.RoundToInt(Min), Mathf.RoundToInt(Max) + 1);
    }

    /// <summary>
    /// Min included, Max excluded.
    /// </summary>
    public bool Inside(float value)
    {
        return value >= Min && value < Max;
    }

    public bool InsideMaxInclude(float value)
    {
        return value >= Min && value <= Max;
    }
}
