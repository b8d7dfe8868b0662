/*
 * Component that forwards each bool from its reactive asset to two events. OnChangeBool receives
 * the value and OnChangeBoolInverse receives its negation, so opposite listeners can be wired
 * without converters.
 */
using UniRx;

public class BoolReactiveReader : RSComponentReader<BoolReactiveScriptable, BoolReactiveProperty, bool>
{
    public BoolUnityEvent OnChangeBool = new BoolUnityEvent();
    public BoolUnityEvent OnChangeBoolInverse = new BoolUnityEvent();

    protected override void SetupAfterStart(TypeReactiveScriptable<BoolReactiveProperty, bool> reactiveScriptable)
    {
        Subscribe(
            (b) =>
            {
                if (this == null) return;
                OnChangeBool.Invoke(b);
                OnChangeBoolInverse.Invoke(!b);
            });
    }
}
