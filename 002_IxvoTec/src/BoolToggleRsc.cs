/*
 * Turns the bool into a 1-based toggle index. True selects position 1 and false selects position
 * 0; when invert is set these are swapped.
 */
using UniRx;

public class BoolToggleRSC : ToggleRsc<BoolReactiveScriptable, BoolReactiveProperty, bool>
{
    protected override int CurrentIndex()
    {
        if (invert)
        {
            if (_reactiveScriptable.Value)
            {
                return 0;
            }
            return 1;
            }
        
        if (_reactiveScriptable.Value)
        {
            return 1;
        }
        return 0;
    }
}
