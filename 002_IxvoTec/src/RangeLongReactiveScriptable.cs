/*
 * Long reactive asset clamped between two LongReactiveScriptable bounds; both increments go
 * through SetValue, so their results stay clamped.
 */
using UniRx;
using UnityEngine;


[CreateAssetMenu(fileName = "RangeLongRS", menuName = "CustomScriptables/ReactiveType/RangeLong")]
public class RangeLongReactiveScriptable : RangeDefaultReactiveScriptable<LongReactiveScriptable, LongReactiveProperty,long>
{
    protected override bool TryParse(string rawData, out long outer)
    {
        return long.TryParse(rawData, out outer);
    }

    public void IncrementValueFloat(float value)
    {
        // The float is truncated first, so 2.9 adds 2.
        SetValue(_observable.Value + (long) value);
    }

    public void IncrementValueInt(int value)
    {
        SetValue(_observable.Value + value);
    }
}
