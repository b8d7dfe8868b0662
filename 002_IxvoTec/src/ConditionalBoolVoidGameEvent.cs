/// <summary>
/// Fires WhenTrue for a true argument and WhenFalse otherwise, letting a bool event branch.
/// </summary>
public class ConditionalBoolVoidGameEvent : UnityEngine.MonoBehaviour
{
    public VoidGameEvent WhenTrue;
    public VoidGameEvent WhenFalse;

    public void TriggerConditionalEvent(bool value)
    {
        if(value) WhenTrue.Trigger();
        else WhenFalse.Trigger();
    }
}
