using System;
using UnityEngine;

/// <summary>
/// A float kept between Min and Max. A value type, so a copy never changes the original.
/// </summary>
[Serializable]
public struct LimitedFloat
{
    [SerializeField] private float _min;
    [SerializeField] private float _max;
    [SerializeField] private float _value;

    public LimitedFloat(float min, float max, float value)
    {
        _min = min;
        _max = max;
        _value = Mathf.Clamp(value, min, max);
    }

    public float Min => _min;

    public float Max => _max;

    public float Value
    {
        get => _value;
        set => _value = Mathf.Clamp(value, _min, _max);
    }
}
