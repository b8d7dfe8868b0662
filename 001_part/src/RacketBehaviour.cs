/*
 * A swing happens in one call to Racket: it restarts the timing coroutine, raises OnRacket, then
 * goes through the colliders the strike region holds at that moment, striking each StrikeBehaviour
 * found on them or their parents and collecting the rest. OnStrike and OnStrikeNonStrike are
 * raised only after the loop, and only when their lists are not empty. The _attacking and
 * _inCooldown flags set by the coroutine feed CanAttack; Racket does not read CanAttack itself, so
 * a caller that wants the cooldown respected checks it first.
 */
using System.Collections;
using System.Collections.Generic;
using IxvoTec;
using UnityEngine;

/// <summary>
/// A racket swing: every strikeable body inside the strike collider at that moment is struck with
/// the swing's force, and whatever else is inside is reported as non-strikeable. The racket counts
/// as attacking for the swing's duration and can swing again after the cooldown.
/// </summary>
public class RacketBehaviour : MonoBehaviour
{
    [SerializeField] private TriggerColliderRegion _strikeCollider;
    [SerializeField] private GameObject _owner;
    [SerializeField] private Transform _pivot;
    [SerializeField] private float _attackDuration = 0.2f;
    [SerializeField] private float _cooldown = 0.1f;

    [Header("Strike")]
    [SerializeField] private AttackType _attackType = AttackType.Player;
    [SerializeField] private bool _destroyNonStrikeableShots;
    [SerializeField] private float _strikeAdicionalForce;
    [SerializeField] private RacketDirectionForce _racketDirectionForce;
    [SerializeField] private StrikeBehaviour.LayerOverride _layerOverride = new StrikeBehaviour.LayerOverride();
    [SerializeField] private bool _forceMinXVelocity;
    [SerializeField] private float _minXVelocity;
    [SerializeField] private bool _ignoreStrikePhysics;

    private bool _attacking;
    private bool _inCooldown;

    private EventSlot<RacketBehaviour> _onRacket = new EventSlot<RacketBehaviour>();
    private EventSlot<RacketBehaviour, IStrikeObject[]> _onStrike = new EventSlot<RacketBehaviour, IStrikeObject[]>();
    private EventSlot<RacketBehaviour, List<GameObject>> _onStrikeNonStrike = new EventSlot<RacketBehaviour, List<GameObject>>();

    public IEventRegister<RacketBehaviour> OnRacket => _onRacket;
    public IEventRegister<RacketBehaviour, IStrikeObject[]> OnStrike => _onStrike;
    public IEventRegister<RacketBehaviour, List<GameObject>> OnStrikeNonStrike => _onStrikeNonStrike;

    public TriggerColliderRegion RacketStrikeCollider => _strikeCollider;
    public bool Attacking => _attacking;
    /// <summary>
    /// Stays false for the attack duration plus the cooldown after a swing starts (0.2 + 0.1 = 0.3
    /// seconds with the defaults), and while the component is disabled.
    /// </summary>
    public bool CanAttack => !_attacking && !_inCooldown && isActiveAndEnabled;
    public Vector3 PivotPosition => (_pivot != null ? _pivot : transform).position;

    /// <summary>
    /// Without an owner set, the racket belongs to the root of its hierarchy.
    /// </summary>
    public GameObject GetOwner()
    {
        return _owner != null ? _owner : transform.root.gameObject;
    }

    public void Racket(int force)
    {
        // The string form is needed here, because a coroutine started by name can only be stopped
        // by name. Swinging again mid-swing restarts the full duration and cooldown from zero.
        StopCoroutine("AttackRoutine");
        StartCoroutine("AttackRoutine");

        _onRacket.Trigger(this);

        var struck = new List<IStrikeObject>();
        var nonStrikeables = new List<GameObject>();
        foreach (var other in _strikeCollider.GetObjectsInColliderRegion())
        {
            // The lookup goes up through the parents, so a collider on a child of the struck body
            // still finds it.
            var strikeBehaviour = other.GetComponentInParent<StrikeBehaviour>();
            if (strikeBehaviour == null)
            {
                nonStrikeables.Add(other.gameObject);
                continue;
            }

            // A body with several colliders is struck once.
            if (struck.Contains(strikeBehaviour)) continue;

            // Only a strike that returns true is recorded, so a body that refused the strike
            // through its first collider is tried again through its next one.
            if (strikeBehaviour.Strike(CreateStrikeInfo(strikeBehaviour, force)))
                struck.Add(strikeBehaviour);
        }

        if (struck.Count > 0)
            _onStrike.Trigger(this, struck.ToArray());

        if (nonStrikeables.Count > 0)
            _onStrikeNonStrike.Trigger(this, nonStrikeables);
    }

    private StrikeInfo CreateStrikeInfo(IStrikeObject to, int force)
    {
        return new StrikeInfo(GetOwner(), PivotPosition, _attackType, force, to, _destroyNonStrikeableShots,
            _strikeAdicionalForce, _racketDirectionForce, _layerOverride, _forceMinXVelocity, _minXVelocity,
            _ignoreStrikePhysics);
    }

    private IEnumerator AttackRoutine()
    {
        _attacking = true;
        _inCooldown = true;
        yield return new WaitForSeconds(_attackDuration);
        _attacking = false;
        yield return new WaitForSeconds(_cooldown);
        _inCooldown = false;
    }

    private void OnDisable()
    {
        _attacking = false;
        _inCooldown = false;
    }
}
