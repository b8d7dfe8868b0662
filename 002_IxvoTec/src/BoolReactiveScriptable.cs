/*
 * Bool reactive asset that adds toggling, inverted setting and numeric setters. In the numeric
 * setters any nonzero int or float counts as true, so 0.0f is false and 2 is true.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BoolRS", menuName = "CustomScriptables/ReactiveType/Bool")]
public class BoolReactiveScriptable : TypeReactiveScriptable<UniRx.BoolReactiveProperty, bool>
{
    public void ToogleValue()
    {
        SetValue(!_observable.Value);
    }

    public void SetValueInverted(bool value)
    {
        SetValue(!value);
    }

    public void SetValue(int value)
    {
        SetValue(value != 0);
    }

    public void SetValue(float value)
    {
        SetValue(value != 0.0f);
    }

    protected override bool TryParse(string rawData, out bool outer)
    {
        // bool.TryParse ignores letter case, so "True" and "false" are both accepted; any other
        // text fails.
        return bool.TryParse(rawData, out outer);
    }
}
