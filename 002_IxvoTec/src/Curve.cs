/*
 * Maps a normalized time through an AnimationCurve and interpolates between two stored endpoint
 * values. The generic base holds the endpoints and the curve, and each subclass supplies the
 * interpolation.
 */
using System;
using UnityEngine;

[Serializable]
public class CurvedFloatValue : CurvedValue<float>
{
    public CurvedFloatValue(float initialValue, float finalValue) : base(initialValue, finalValue) { }
    public CurvedFloatValue(float initialValue, float finalValue, AnimationCurve curve) : base(initialValue, finalValue, curve) { }
    public override float Evaluate(float t)
    {
        // The curve reshapes t first, then Mathf.Lerp clamps it to 0..1. For example, with
        // endpoints 10 and 20 and the default linear curve, t = 0.25 gives 12.5.
        t = Curve.Evaluate(t);
        return Mathf.Lerp(InitialValue, FinalValue, t);
    }
}

[Serializable]
public abstract class CurvedValue<T>
{
    public T InitialValue;
    public T FinalValue;
    public AnimationCurve Curve;

    public CurvedValue()
    {
        // An identity curve from (0,0) to (1,1), so t passes through unchanged.
        Curve = AnimationCurve.Linear(0, 0, 1, 1);
    }
    public CurvedValue(T initialValue, T finalValue)
    {
        InitialValue = initialValue;
        FinalValue = finalValue;
        Curve = AnimationCurve.Linear(0, 0, 1, 1);
    }
    public CurvedValue(T initialValue, T finalValue, AnimationCurve curve)
    {
        InitialValue = initialValue;
        FinalValue = finalValue;
        Curve = curve;
    }

    public abstract T Evaluate(float t);
}
