/*
 * Component that reacts to each bool pushed by its reactive asset. A true value invokes
 * CallWhenTrue and a false value invokes CallWhenFalse, each with the value itself.
 */
using UniRx;

public class BoolConditionalReader : RSComponentReader<BoolReactiveScriptable, BoolReactiveProperty, bool>
{
    public BoolUnityEvent CallWhenTrue = new BoolUnityEvent();
    public BoolUnityEvent CallWhenFalse = new BoolUnityEvent();

    protected override void SetupAfterStart(TypeReactiveScriptable<BoolReactiveProperty, bool> reactiveScriptable)
    {
        Subscribe(
            (b) =>
            {
                // Unity's overloaded null check catches a component that has been destroyed but is
                // still reached by the callback.
                if (this == null) return;

                if (b)
                {
                    CallWhenTrue.Invoke(true);
                }
                else
                {
                    CallWhenFalse.Invoke(false);
                }
            });
    }
}
