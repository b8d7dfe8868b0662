/*
 * Adds one so that value 0 selects the first toggle, which sits at position 1.
 */
using UniRx;

public class IntToggleRSC : ToggleRsc<IntReactiveScriptable, IntReactiveProperty, int>
{
    protected override int CurrentIndex()
    {
        return _reactiveScriptable.Value + 1;
    }
}
