/*
 * Stores a string as reactive data in a ScriptableObject asset and adds a component that pushes
 * each received string into a StringGameEvent, loading the payload with Setup before calling
 * Trigger.
 */
using UniRx;

using UnityEngine;

public class StringReactiveReader : RSComponentReader<StringReactiveScriptable, StringReactiveProperty, string>
{
    public StringGameEvent OnStringChange = new StringGameEvent();

    protected override void SetupAfterStart(TypeReactiveScriptable<StringReactiveProperty, string> reactiveScriptable)
    {

        this.Subscribe(s =>
        {
            if (this == null)
            {
                return;
            }

            OnStringChange.Setup(s);
            OnStringChange.Trigger();
        });
    }
}

[CreateAssetMenu(fileName = "StringRS", menuName = "CustomScriptables/ReactiveType/String")]
public class StringReactiveScriptable : TypeReactiveScriptable<StringReactiveProperty, string>
{
    protected override bool TryParse(string rawData,out string outer)
    {
        // Null is rejected, while any other string, including an empty one, is taken as-is.
        if (rawData == null)
        {
            outer = null;
            return false;
        }
        outer = rawData;
        return true;
    }
}
