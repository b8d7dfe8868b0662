/*
 * Stores an int as reactive data in a ScriptableObject asset and offers setters meant for
 * UnityEvent wiring: plain set, increment, and raise-only or lower-only updates.
 */
using UniRx;
using UnityEngine;

[CreateAssetMenu(fileName = "IntRS", menuName = "CustomScriptables/ReactiveType/Int")]
public class IntReactiveScriptable : TypeReactiveScriptable<IntReactiveProperty, int>
{
    protected override bool TryParse(string rawData, out int outer)
    {
        return int.TryParse(rawData, out outer);
    }

    public void SetValueFromEditor(int value)
    {
        _observable.Value = value;
    }

    /// <summary>
    /// The cast truncates toward zero, so 2.7 becomes 2 and -2.7 becomes -2.
    /// </summary>
    public void SetValueFromEditor(float value)
    {
        _observable.Value = (int) value;
    }

    public void IncrementInt(int value)
    {
        _observable.Value += value;
    }

    /// <summary>
    /// Only raises the value: with 5 stored, 8 replaces it and 3 is ignored.
    /// </summary>
    public void SetValueIfMax(int value)
    {
        if (_observable.Value < value)
        {
            SetValueAndForceNotify(value);
        }
    }

    public void SetValueIfMin(int value)
    {
        if (_observable.Value > value)
        {
            SetValueAndForceNotify(value);
        }
    }
}
