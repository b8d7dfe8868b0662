/*
 * Stores a float as reactive data in a ScriptableObject asset, parsed from text with
 * float.TryParse, plus a component that relays each value it gets through Subscribe to a
 * UnityEvent.
 */
using UniRx;
using UnityEngine;

public class FloatReactiveReader : RSComponentReader<FloatReactiveScriptable, FloatReactiveProperty, float>
{
    public FloatUnityEvent OnChangeValue = new FloatUnityEvent();

    protected override void SetupAfterStart(TypeReactiveScriptable<FloatReactiveProperty, float> reactiveScriptable)
    {
        this.Subscribe(b =>
        {
            // Destroyed components compare equal to null in Unity, so values arriving after
            // destruction are dropped.
            if (this == null)
            {
                return;
            }
            OnChangeValue.Invoke(b);
        });
    }
}

[CreateAssetMenu(fileName = "FloatRS", menuName = "CustomScriptables/ReactiveType/Float")]
public class FloatReactiveScriptable : TypeReactiveScriptable<FloatReactiveProperty, float>
{
    protected override bool TryParse(string rawData, out float outer)
    {
        return float.TryParse(rawData, out outer);
    }
}
