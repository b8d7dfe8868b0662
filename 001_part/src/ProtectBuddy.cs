/*
 * Buddy whose attack dashes to a fixed point beside its owner and spawns a shield pinned to the
 * owner. TryAttack starts MoveToTryAttackRoutine, which speeds up the motor, stops normal
 * following and holds the buddy at the owner's position minus _accelarateOffsetPosition. On
 * arrival it raises OnStartLogic. RoutineLogic then spawns the shield and restores the saved motor
 * settings. While _shieldIsSpawned, damage goes to the shield and the buddy cannot become ready.
 * When the shield is destroyed, a shockwave spawns where it was, unless the buddy has left.
 */
using UnityEngine;

public class ProtectBuddy : BuddyBase
{
    [SerializeField]
    private Vector2 _accelarateMotorSpeed = Vector2.positiveInfinity;
    [SerializeField]
    private Vector2 _accelarateOffsetPosition = new Vector2(0.32f, 0);

    [SerializeField]
    private SpawnSource _shieldSpawnSource;
    [SerializeField]
    private SpawnSource _shockWaveSpawnSource;

    /// <summary>
    /// Saved in Awake so RoutineLogic can undo the dash settings.
    /// </summary>
    private Vector2 _motorInitialSpeed;
    private float _motorInitialSmooth;

    protected DamageableBehaviour _shieldDamageableBehaviour;

    protected bool _shieldIsSpawned;
    public bool ShieldIsSpawned { get { return _shieldIsSpawned; } }
    /// <summary>
    /// Set by Leave so that OnShieldDestroy spawns no shockwave for a departing buddy.
    /// </summary>
    private bool _buddyLeave;

    protected override void Awake()
    {
        base.Awake();
        _motorInitialSmooth = _motor.GetMoveToSmooth();
        _motorInitialSpeed = _motor.GetSpeed();
    }

    public override void ProtectOwner(DamageInfo damageInfo)
    {
        if (_shieldIsSpawned)
        {
            // The shield takes the hit in place of the buddy, so the buddy's own damage and death
            // handling are skipped.
            _shieldDamageableBehaviour.ProcessDamageLogic(damageInfo);
            return;
        }

        base.ProtectOwner(damageInfo);
    }

    protected override void WaitTiredFinish()
    {
        // The cooldown is frozen for as long as the shield exists.
        if (_shieldIsSpawned)
        {
            return;
        }
        base.WaitTiredFinish();
    }

    public override void Leave()
    {
        if (_shieldIsSpawned)
        {
            _shieldDamageableBehaviour.ForceDie();
        }

        // Marks the buddy as leaving; OnShieldDestroy reads this flag.
        _buddyLeave = true;

        base.Leave();
    }

    public override void OnUpgrade(IBuddyOwner target, IBuddy previousBuddy)
    {
        var buddy = previousBuddy as ProtectBuddy;

        StartFollow(target);

        OnUpgrading.Setup(this);
        OnUpgrading.Trigger();

        _upgrading = true;
        _isTired = buddy._isTired;

        // A shielded predecessor passes its shield on: the old shield is destroyed, a new one is
        // spawned for this buddy and the cooldown restarts at 0.
        if (buddy._shieldIsSpawned)
        {
            _attackCooldown = 0;
            buddy._shieldDamageableBehaviour.GetComponent<WorldObject>().ForceDestroy();
            SpawnAndSetupShield();
        }
        else
        {
            _attackCooldown = buddy._attackCooldown;
            // Same carry-over rule as the base: a predecessor at or past its interval makes this
            // buddy ready at once.
            if (_attackCooldown >= buddy.Profile.IntervalLogic)
            {
                TurnReadForAttack();
            }
        }
    }

    protected override void TurnReadForAttack()
    {
        if(_shieldIsSpawned)
        {
            return;
        }

        base.TurnReadForAttack();
    }

    private void OnShieldDestroy(WorldObject worldObject)
    {
        if(_shockWaveSpawnSource != null && !_buddyLeave)
        {
            // The shockwave is placed at the shield's last position, and its strike is credited to
            // the owner.
            var shockWave = _shockWaveSpawnSource.Spawn(Target.gameObject);
            shockWave.transform.position = worldObject.transform.position;
            shockWave.GetComponent<StrikeOnTriggerBehaviour>().SetStrikeOwner(Target.gameObject);
        }
        _shieldIsSpawned = false;
        _shieldDamageableBehaviour = null;
    }

    public override void TryAttack()
    {
        if (!_isTired)
        {
            _isTired = true;
            _isTryAttacking = true;
            StartCoroutine(MoveToTryAttackRoutine());
        }
        else
        {
            OnBuddyAttackFail.Trigger();
        }
    }

    private System.Collections.IEnumerator MoveToTryAttackRoutine()
    {
        // By default the speed is Vector2.positiveInfinity and smoothing is 0, so the dash is as
        // fast as the motor allows.
        _motor.SetSpeed(_accelarateMotorSpeed);
        _motor.SetMoveToSmooth(0);
        _follow = false;
        // Started by name so RoutineLogic can stop it with StopCoroutine of the same string.
        StartCoroutine("MoveAndKeepFixedPosition");
        // Waits each fixed step until the position exactly equals the held point, e.g. owner at
        // (5,1) with offset (0.32,0) gives (4.68,1).
        while (transform.position.ToVector2() != Target.gameObject.transform.position.ToVector2() - _accelarateOffsetPosition)
        {
            yield return new WaitForFixedUpdate();
        }

        OnStartLogic.Setup(this);
        OnStartLogic.Trigger();
    }

    private System.Collections.IEnumerator MoveAndKeepFixedPosition()
    {
        while (true)
        {
            _motor.MoveToExactPoint((Vector2)Target.gameObject.transform.position - _accelarateOffsetPosition);
            yield return new WaitForFixedUpdate();
        }
    }

    public override void RoutineLogic()
    {
        // The shield spawns first. The dash coroutine is then stopped, following and the saved
        // motor settings are restored, and the base restarts the cooldown.
        SpawnAndSetupShield();

        StopCoroutine("MoveAndKeepFixedPosition");
        _follow = true;
        _motor.SetSpeed(_motorInitialSpeed);
        _motor.SetMoveToSmooth(_motorInitialSmooth);

        base.RoutineLogic();
    }

    private void SpawnAndSetupShield()
    {
        // Needs a Target, because the shield is spawned for, placed on and pinned to the owner.
        var shield = _shieldSpawnSource.Spawn(Target.gameObject);
        shield.transform.position = Target.gameObject.transform.position;
        // OnShieldDestroy clears the shield flag, which lets the cooldown and readiness resume.
        shield.GetComponent<WorldObject>().OnDestroy.Register(OnShieldDestroy);
        shield.GetComponent<PinBehaviour>().PinTo(Target.gameObject.transform);
        _shieldDamageableBehaviour = shield.GetComponent<DamageableBehaviour>();

        _shieldIsSpawned = true;
    }

    public override void ForceReadyToAtk()
    {
        if (_shieldIsSpawned)
        {
            return;
        }

        base.ForceReadyToAtk();
    }

    public override void ForceDestroy()
    {
        if (_shieldIsSpawned)
        {
            // A shield that still exists is destroyed along with the buddy.
            _shieldDamageableBehaviour.GetComponent<WorldObject>().ForceDestroy();
        }
        base.ForceDestroy();
    }
}
