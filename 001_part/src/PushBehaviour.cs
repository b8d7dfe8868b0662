/*
 * Turns triggers, collisions and strikes into pushes. Each public entry point finds a
 * TakePushBehaviour on the object to be pushed, builds a PushInfo with this component's force and
 * optional deceleration, and hands it to StopAndPush. If no receiver is found, it logs a warning.
 * The builders differ in who is recorded as the pusher and how the direction is derived, and all
 * entry points do nothing while the component is inactive or disabled.
 */
using UnityEngine;

public class PushBehaviour : MonoBehaviour
{
    [SerializeField] private float _pushForce;
    /// <summary>
    /// Negative infinity is the value PushInfo and TakePushBehaviour read as not set. It is sent
    /// only when _useCustomDecelerationTime is on; otherwise the receiver's default applies.
    /// </summary>
    [SerializeField] private float _decelerationTime = Mathf.NegativeInfinity;
    [SerializeField] private bool _hurtPlayerBuddy;
    [SerializeField] private bool _useCustomDecelerationTime;
    [SerializeField] private bool _strikeForceModifyPushForce;

    [SerializeField] private float _strikeForceModifier;
    [SerializeField] private float _maxStrikeForceModifier = Mathf.Infinity;

    public void OnTriggerCollision(Collider2D otherCollider)
    {
        if (isActiveAndEnabled == false) { return; }

        TakePushBehaviour takePushBehaviour = otherCollider.GetComponent<TakePushBehaviour>();
        if (takePushBehaviour != null)
        {
            takePushBehaviour.StopAndPush(CreatePushInfoByCollider(otherCollider));
        }
        else
        {
            Debug.LogWarning("Don't was possible localize PushBehaviour on Collider Object! ColliderObject: " + otherCollider.name + " Collider With: " + gameObject.name);
        }
    }

    private PushInfo CreatePushInfoByCollider(Collider2D otherCollider)
    {
        // Points from this object to the other, so the other is pushed away from the pusher.
        Vector2 pushDirection = (otherCollider.transform.position - transform.position).normalized;
        PushInfo pushInfo = PushInfo.CreatePushInfo(gameObject, _pushForce, pushDirection);
        pushInfo.SetHurtPlayerBuddy(_hurtPlayerBuddy);

        if (_useCustomDecelerationTime) { pushInfo.SetDecelerationTimeInfo(_decelerationTime); }

        return pushInfo;
    }

    public void OnCollision(Collision2D collision)
    {
        if (isActiveAndEnabled == false) { return; }

        TakePushBehaviour takePushBehaviour = collision.collider.GetComponent<TakePushBehaviour>();
        if (takePushBehaviour != null)
        {
            takePushBehaviour.StopAndPush(CreatePushInfoByCollision(collision));
        }
        else
        {
            Debug.LogWarning("Don't was possible localize PushBehaviour on Collision Object! CollisionObject: " + collision.collider.name + " Collision With: " + collision.otherCollider.name);
        }
    }

    private PushInfo CreatePushInfoByCollision(Collision2D collision)
    {
        // The first contact normal is used as is, and the pusher is recorded as
        // collision.otherCollider's object.
        Vector2 pushDirection = collision.contacts[0].normal;
        PushInfo pushInfo = PushInfo.CreatePushInfo(collision.otherCollider.gameObject, _pushForce, pushDirection);
        pushInfo.SetHurtPlayerBuddy(_hurtPlayerBuddy);

        if (_useCustomDecelerationTime) { pushInfo.SetDecelerationTimeInfo(_decelerationTime); }

        return pushInfo;
    }

    public void OnStrike(IStrikeObject strikeObject, StrikeInfo strikeInfo)
    {
        OnStrike(strikeInfo);
    }

    public void OnStrike(StrikeInfo strikeInfo)
    {
        if (isActiveAndEnabled == false) { return; }

        // On a strike the striker (From) is the one pushed, away from the struck body, and the
        // struck body is recorded as the pusher.
        TakePushBehaviour takePushBehaviour = strikeInfo.From.GetComponent<TakePushBehaviour>();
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
        // Extra force is capped by _maxStrikeForceModifier: base 2, modifier 0.5, Force 6 and
        // extra force 2 give 0.5 × 8 = 4, capped at 3, so 5 in total. The infinite default leaves
        // it uncapped. This path does not set HurtPlayerBuddy.
        if (_strikeForceModifyPushForce) { pushForce += Mathf.Min((_strikeForceModifier * (strikeInfo.Force + strikeInfo.StrikeAdicionalForce)), _maxStrikeForceModifier); }
        Vector2 pushDirection = (strikeInfo.From.transform.position - strikeInfo.To.Body.transform.position).normalized;
        PushInfo pushInfo = PushInfo.CreatePushInfo(strikeInfo.To.Body.gameObject, pushForce, pushDirection);

        if (_useCustomDecelerationTime) { pushInfo.SetDecelerationTimeInfo(_decelerationTime); }

        return pushInfo;
    }
}
