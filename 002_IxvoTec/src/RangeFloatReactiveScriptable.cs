/*
 * Float reactive asset whose value is clamped between two FloatReactiveScriptable bounds, parsed
 * from text with float.TryParse.
 */
using UniRx;
using UnityEngine;


[CreateAssetMenu(fileName = "RangeFloatRS", menuName = "CustomScriptables/ReactiveType/RangeFloat")]
public class RangeFloatReactiveScriptable : RangeDefaultReactiveScriptable<FloatReactiveScriptable, FloatReactiveProperty, float>
{
    protected override bool TryParse(string rawData, out float outer)
    {
        return float.TryParse(rawData, out outer);
    }
}
