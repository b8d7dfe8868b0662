/*
 * Text-mesh string binding that hands the reactive string to the required Localize component as a
 * term instead of writing it directly; null or empty values leave the current term untouched.
 */
using UnityEngine;
using I2.Loc;
using UniRx;

[RequireComponent(typeof(I2.Loc.Localize))]
public class LocalizeTextMeshRSC : TextMeshStringRSC
{
    Localize _localize;

    protected override void SetupAfterStart(TypeReactiveScriptable<StringReactiveProperty, string> rScriptable)
    {
        // Looked up once, before base setup runs, and reused afterwards.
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
