/*
 * Scales the float by the toggle count and rounds to an index. For example, 0.5 with 4 toggles
 * gives 2.
 */
using System;
using UniRx;

public class FloatToggleRSC : ToggleRsc<FloatReactiveScriptable, FloatReactiveProperty, float>
{
    protected override int CurrentIndex()
    {
        return (int)Math.Round(_reactiveScriptable.Value * childCount);
    }
}
