/*
 * Converts damage taken into a push. When the damage came from a strike, it is passed to the
 * required TakePushOnStrikeBehaviour, which uses its own settings. Otherwise a PushInfo is built
 * from the damage's collision or direction and sent to StopAndPush on the damaged object, with the
 * attacker recorded as the pusher. When no receiver or no direction is found, a warning is logged
 * instead.
 */
using UnityEngine;

/// <summary>
/// Behaviour to apply push in an attacker who damaged this object.
/// </summary>
[RequireComponent(typeof(TakePushOnStrikeBehaviour))]
public class TakePushOnDamageBehaviour : MonoBehaviour
{
    [SerializeField] private float _pushForce;
    [SerializeField] private float _decelerationTime = Mathf.NegativeInfinity;
    [SerializeField] private bool _useCustomDecelerationTime;
    [SerializeField] private bool _damageModifyPushForce;
    [SerializeField] private float _damageModifier;
    [SerializeField] private float _maxDamageModifier = Mathf.Infinity;

    private TakePushOnStrikeBehaviour _takePushOnStrike;
    private void Awake()
    {
        _takePushOnStrike = GetComponent<TakePushOnStrikeBehaviour>();
    }

    public void OnDamageTaken(DamageInfo damageInfo)
    {
        if (isActiveAndEnabled == false) { return; }

        if (damageInfo.HaveStrikeInfo)
        {
            _takePushOnStrike.OnStrike(damageInfo.StrikeInfo.To, damageInfo.StrikeInfo);
        }
        else if (TryCreatePushInfoByDamage(damageInfo, out var pushInfo))
        {
            TakePushBehaviour takePushBehaviour = damageInfo.Damaged.GetComponent<TakePushBehaviour>();
            if (takePushBehaviour != null)
            {
                takePushBehaviour.StopAndPush(pushInfo);
            }
            else
            {
                Debug.LogWarning("Don't was possible localize PushBehaviour on Damaged Object! DamagedObject : " + damageInfo.Damaged.name + " Attacker: " + damageInfo.Attacker.name);
            }
        }
        else
        {
            Debug.LogWarning("Don't was possible create a PushInfo by the DamageInfo! PushBehaviorObject: " + gameObject.name + " DamageFrom: " + damageInfo.Attacker.name);
        }
    }

    private bool TryCreatePushInfoByDamage(DamageInfo damageInfo, out PushInfo pushInfo)
    {
        pushInfo = null;
        float pushForce = _pushForce;
        // Damage adds to the base force up to the cap: base 1, modifier 0.2 and 20 damage give 4,
        // capped at 3, so 1 + 3 = 4.
        if (_damageModifyPushForce) { pushForce += Mathf.Min(_damageModifier * damageInfo.Damage, _maxDamageModifier); }
        // Negative infinity marks that no direction source was found. A collision takes priority
        // over speed info, and its normal is reversed.
        Vector2 pushDirection = Vector2.negativeInfinity;
        if (damageInfo.HaveCollisionInfo)
        {
            pushDirection = damageInfo.Collision.contacts[0].normal * -1f;
        }
        else if (damageInfo.HaveSpeedInfo)
        {
            pushDirection = damageInfo.Direction; 
        }

        if (pushDirection.Equals(Vector2.negativeInfinity)) { return false; }

        pushInfo = PushInfo.CreatePushInfo(damageInfo.Attacker, pushForce, pushDirection);
        if (_useCustomDecelerationTime) { pushInfo.SetDecelerationTimeInfo(_decelerationTime); }

        return true;
    }
}
