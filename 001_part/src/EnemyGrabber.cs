/*
 * Runs an enemy that grabs a target, pins itself to the grab pivot and can be knocked loose by
 * damage. Start wires its callbacks into the grabber behaviour and installs a damage filter on the
 * damageable behaviour. It also starts a real-time delay, and until that delay ends both damage
 * and strikes are ignored. While grabbing, the flip state moves between velocity-driven flipping
 * and explicit flipping, and each hand-off copies the facing across. Releasing unpins the enemy
 * and hands control back to random movement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(GrabberBehaviour))]
[RequireComponent(typeof(PinBehaviour))]
[RequireComponent(typeof(FlipBehaviour))]
[RequireComponent(typeof(FlipByVelocityBehaviour))]
[RequireComponent(typeof(CustomMoveBehaviour))]
public class EnemyGrabber : EnemyBase
{
    /// <summary>
    /// Stored in the grab info as the fraction by which the grabbed target's speed is reduced.
    /// </summary>
    [SerializeField] [Range(0, 1)] private float _decreasePlayerSpeedPercent;

    [SerializeField] private float _delayToCanBeKilledAfterSpawn = 0.2f;
    private bool _canBeKilled;

    [SerializeField] private float _constantForceToPlayer;
    [SerializeField] private Vector2 _constantForceDirectionToPlayer = Vector2.down;

    [SerializeField] private bool _dieWhenHurtAndIsGrabbed;
    [SerializeField] private bool _canInverseReleaseXMoveSpeed;

    /// <summary>
    /// Set on release and never cleared in this class, so after the first release CustomCanGrab
    /// refuses every later grab.
    /// </summary>
    private bool _isReleasing;

    private GrabberBehaviour _grabberBehaviour;
    private PinBehaviour _pinBehaviour;
    private FlipBehaviour _flipBehaviour;
    private FlipByVelocityBehaviour _flipByVelocityBehaviour;
    private CustomMoveBehaviour _customMoveBehaviour;

    public IntGameEvent OnGrabEvent;

    public OnStrikeGameEvent OnTakeStrikeWhenIsGrabbed;
    public OnStrikeGameEvent OnTakeStrikeWhenIsNotGrabbed;
    public OnStrikeGameEvent OnStrikeEvent;

    protected override void Start()
    {
        base.Start();
        _grabberBehaviour = GetComponent<GrabberBehaviour>();
        _pinBehaviour = GetComponent<PinBehaviour>();
        _flipBehaviour = GetComponent<FlipBehaviour>();
        _flipByVelocityBehaviour = GetComponent<FlipByVelocityBehaviour>();
        _customMoveBehaviour = GetComponent<CustomMoveBehaviour>();

        _grabberBehaviour.SetCustomSetupGrabInfo(CustomSetupGrabInfo);
        _grabberBehaviour.SetCustomCanGrab(CustomCanGrab);
        _grabberBehaviour.OnGrab.Register(OnGrab);
        _grabberBehaviour.OnRelease.Register(OnRelease);

        _damageableBehaviour.SetCustomCanTakeDamage(CustomCanTakeDamage);

        // The coroutine is started by name, and it waits in unscaled time, so a paused or slowed
        // timeScale does not stretch the invulnerable window.
        StartCoroutine("EnableCanBeKilledLogic");
    }

    private IEnumerator EnableCanBeKilledLogic()
    {
        yield return new WaitForSecondsRealtime(_delayToCanBeKilledAfterSpawn);
        _canBeKilled = true;
    }

    /// <summary>
    /// The grabber calls this to fill in the slow-down and the constant pull that the grabbed
    /// target will feel.
    /// </summary>
    public void CustomSetupGrabInfo(GrabInfo grabInfo)
    {
        grabInfo.SetGraspableDecreaseSpeedPercentInfo(_decreasePlayerSpeedPercent);
        grabInfo.SetGraspableConstantForceInfo(_constantForceToPlayer, _constantForceDirectionToPlayer);
    }

    public bool CustomCanGrab(GrabInfo grabInfo)
    {
        return !_isReleasing;
    }

    public void OnGrab(GrabInfo grabInfo)
    {
        // Without a pivot transform there is nothing to pin to, so no flip change and no grab
        // event happen.
        if (grabInfo.PivorInfo == null || grabInfo.PivorInfo.Transform == null)
        {
            return;
        }
        _pinBehaviour.PinTo(grabInfo.PivorInfo.Transform);
        _flipByVelocityBehaviour.enabled = false;
        // The velocity flipper's facing is copied in first. A Left pivot turns the enemy right, a
        // Right pivot turns it left, and any other value keeps the current facing. The result is
        // then written back so the velocity flipper later resumes from the same direction.
        _flipBehaviour.SetLookAtRight(_flipByVelocityBehaviour.FaceRight);

        if (grabInfo.PivorInfo.PivorPositionReference == GrabPivorPositionReference.Left)
        {
            _flipBehaviour.FlipToRight();
        }
        else if (grabInfo.PivorInfo.PivorPositionReference == GrabPivorPositionReference.Right)
        {
            _flipBehaviour.FlipToLeft();
        }
        _flipByVelocityBehaviour.SetFaceRight(_flipBehaviour.LookAtRight);

        // The pivot enum's GetHashCode is sent as the event value; for an int-backed enum this
        // equals its numeric value.
        OnGrabEvent.Setup(grabInfo.PivorInfo.PivorPositionReference.GetHashCode());
        OnGrabEvent.Trigger();
    }

    public void OnRelease()
    {
        _isReleasing = true;
        _pinBehaviour.UnPin();
        _flipByVelocityBehaviour.SetFaceRight(_flipBehaviour.LookAtRight);
        _flipByVelocityBehaviour.enabled = true;
        if (_canInverseReleaseXMoveSpeed)
        {
            // The X speed is negated only when facing right, and it multiplies the current value.
            // For example, 3 becomes -3, and a later release while facing right turns it back into
            // 3.
            _customMoveBehaviour.SetXModifySpeed(_customMoveBehaviour.XModifySpeed * (_flipBehaviour.LookAtRight ? -1 : 1));
        }
        _customMoveBehaviour.StartRandomMoveInList();
    }

    /// <summary>
    /// Returns false before the spawn delay ends. While grabbing, it also returns false for hits
    /// from the held object and when the held object refuses release. Other hits while grabbing
    /// trigger a release attempt, and they kill only if _dieWhenHurtAndIsGrabbed is set. When not
    /// grabbing, every hit after the delay is accepted.
    /// </summary>
    public bool CustomCanTakeDamage(DamageInfo damageInfo)
    {
        if (!_canBeKilled)
        {
            return false;
        }
        if (_grabberBehaviour.IsGrabing)
        {
            if (damageInfo.Attacker != null && damageInfo.Attacker.gameObject.Equals(_grabberBehaviour.GrabInfo.Graspable.gameObject))
            {
                return false;
            }
            // The attack type is stored before CanReleased so the graspable can decide based on
            // how it was hit.
            _grabberBehaviour.GrabInfo.SetAttackTypeInfo(damageInfo.AttackType);
            if (!_grabberBehaviour.GrabInfo.Graspable.CanReleased(_grabberBehaviour.GrabInfo))
            {
                return false;
            }
            // Release and look at damage origin
            if (_grabberBehaviour.TryRelease())
            {
                // Velocity flipping is turned off and its facing copied over, so the turn toward
                // the attacker is not overwritten by movement.
                _flipByVelocityBehaviour.enabled = false;
                _flipBehaviour.SetLookAtRight(_flipByVelocityBehaviour.FaceRight);

                if (damageInfo.Attacker != null)
                {
                    _flipBehaviour.FlipToPosition(damageInfo.Attacker.transform.position);
                }
            }
            if (!_dieWhenHurtAndIsGrabbed)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Strikes with no source, or strikes that arrive before the delay ends, are ignored. While
    /// grabbing, strikes from the held object are also dropped. Every other strike raises either
    /// the grabbed or the not-grabbed event, and then always raises OnStrikeEvent.
    /// </summary>
    public void OnStrike(IStrikeObject strikeObject, StrikeInfo strikeInfo)
    {
        if (strikeInfo.From == null)
        {
            return;
        }

        if (!_canBeKilled)
        {
            return;
        }

        if (_grabberBehaviour.IsGrabing)
        {
            if (strikeInfo.From.gameObject.Equals(_grabberBehaviour.GrabInfo.Graspable.gameObject))
            {
                return;
            }
            OnTakeStrikeWhenIsGrabbed.Setup(strikeObject, strikeInfo);
            OnTakeStrikeWhenIsGrabbed.Trigger();
        }
        else
        {
            OnTakeStrikeWhenIsNotGrabbed.Setup(strikeObject, strikeInfo);
            OnTakeStrikeWhenIsNotGrabbed.Trigger();
        }
        OnStrikeEvent.Setup(strikeObject, strikeInfo);
        OnStrikeEvent.Trigger();
    }
}
