/*
 * Stores a long as reactive data in a ScriptableObject asset, with int and long increments, plus a
 * component that relays each received value to a UnityEvent and skips it once the component is
 * destroyed.
 */
using UniRx;

using UnityEngine;

public class LongReactiveReader : RSComponentReader<LongReactiveScriptable, LongReactiveProperty, long>
{
    public LongUnityEvent OnChangeValue = new LongUnityEvent();

    protected override void SetupAfterStart(TypeReactiveScriptable<LongReactiveProperty, long> reactiveScriptable)
    {
        this.Subscribe(b =>
        {
            if (this == null)
            {
                return;
            }
            OnChangeValue.Invoke(b);
        });
    }
}


[CreateAssetMenu(fileName = "LongRS", menuName = "CustomScriptables/ReactiveType/Long")]
public class LongReactiveScriptable : TypeReactiveScriptable<LongReactiveProperty, long>
{
    protected override bool TryParse(string rawData, out long outer)
    {
        return long.TryParse(rawData, out outer);
    }

    /// <summary>
    /// The int argument widens to long before the addition, so it is never truncated.
    /// </summary>
    public void IncrementInt(int value)
    {
        _observable.Value += value;
    }

    public void IncrementLong(long value)
    {
        _observable.Value += value;
    }


}
