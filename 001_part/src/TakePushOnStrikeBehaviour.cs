/*
 * Pushes the struck body when a strike lands, using this component's force settings. The body
 * named by the strike's To gets StopAndPush with the striker recorded as the pusher. A warning is
 * logged instead when it has no TakePushBehaviour.
 */
using UnityEngine;

/// <summary>
/// Behaviour to apply push in the attacker on Strike.
/// </summary>
public class TakePushOnStrikeBehaviour : MonoBehaviour
{
    [SerializeField] private float _pushForce;
    [SerializeField] private float _decelerationTime = Mathf.NegativeInfinity;
    [SerializeField] private bool _useCustomDecelerationTime;
    [SerializeField] private bool _strikeForceModifyPushForce;

    [SerializeField] private float _strikeForceModifier;
    [SerializeField] private float _maxStrikeForceModifier = Mathf.Infinity;

    public void OnStrike(IStrikeObject strikeObject, StrikeInfo strikeInfo)
    {
        OnStrike(strikeInfo);
    }

    public void OnStrike(StrikeInfo strikeInfo)
    {
        if (isActiveAndEnabled == false) { return; }

        TakePushBehaviour takePushBehaviour = strikeInfo.To.Body.GetComponent<TakePushBehaviour>();
        if (takePushBehaviour != null)
        {
            takePushBehaviour.StopAndPush(CreatePushInfoByStrike(strikeInfo));
        }
        else
        {
            Debug.LogWarning("Don't was possible localize PushBehaviour on Strike Object! StrikeObject: " + strikeInfo.To.Body.name + " StrikeFrom: " + strikeInfo.From.name);
        }
    }

    private PushInfo CreatePushInfoByStrike(StrikeInfo strikeInfo)
    {
        float pushForce = _pushForce;
        // The extra force is the smaller of modifier × (Force + extra force) and the cap, added to
        // the base force.
        if (_strikeForceModifyPushForce) { pushForce += Mathf.Min((_strikeForceModifier * (strikeInfo.Force + strikeInfo.StrikeAdicionalForce)), _maxStrikeForceModifier); }
        // Points from the striker toward this component's transform, not toward To.Body: a striker
        // at (0, 0) and this object at (3, 4) give (0.6, 0.8).
        Vector2 pushDirection = (strikeInfo.From.transform.position - transform.position).normalized * -1;
        PushInfo pushInfo = PushInfo.CreatePushInfo(strikeInfo.From, pushForce, pushDirection);

        if (_useCustomDecelerationTime) { pushInfo.SetDecelerationTimeInfo(_decelerationTime); }

        return pushInfo;
    }
}
