/*
 * UI Text binding that passes the reactive string to the Localize component as its term, not as
 * display text; a null or empty value keeps the previous term.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using I2.Loc;

[RequireComponent(typeof(I2.Loc.Localize))]
public class LocalizeTextRSC : TextStringRSC
{
    Localize _localize;

    protected override void SetupAfterStart(TypeReactiveScriptable<StringReactiveProperty, string> rScriptable)
    {
        // Fetched only when not yet cached, then handed to base setup.
        if(_localize == null)
            _localize = GetComponent<Localize>();
        base.SetupAfterStart(rScriptable);
    }

    protected override void UpdateTextLogic()
    {
        if (_localize && !string.IsNullOrEmpty(_reactiveScriptable.Value))
            _localize.SetTerm(_reactiveScriptable.Value);
    }
}
