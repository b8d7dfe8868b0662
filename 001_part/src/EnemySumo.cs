/*
 * Runs a looping attack cycle as chained coroutines. After the entry path it walks toward an aimed
 * target until OnEnterViewEvent is called, orbits pinned at view distance for _orbitTime,
 * telegraphs, then charges at the target's last position with a push. During the charge, hitting
 * the hero shoves it and restarts the cycle, while hitting anything else bounces the enemy off and
 * stuns it until it dies. Each phase starts the next, so any StopAllCoroutines call breaks the
 * chain. SetState announces each state change through _onStateChange.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class EnemySumo : EnemyBase
{
    [SerializeField]
    private GameTargetAimRegister _gameTargetAim;
    private Transform _target;
    [SerializeField]
    private MoveToTargetBehaviour _moveToTargetBehaviour;
    [SerializeField]
    private ViewTargetBehaviour _viewTargetBehaviour;
    [SerializeField]
    private RotateBehaviour _rotateBehaviour;
    [SerializeField]
    private PinBehaviour _pinBehaviour;
    [SerializeField]
    private FlipBehaviour _flipBehaviour;
    [SerializeField]
    private TakePushBehaviour _takePushBehaviour;
    [SerializeField]
    private BulletSpawnerOnDie _bulletSpawnerOnDie;
    [SerializeField]
    private OnDestroyCreateGameObject _destroyEffect;

    [SerializeField]
    private float _orbitTime = 2;
    [SerializeField]
    private float _telegraphTime = 1;
    [SerializeField]
    private float _pushForce = 200;
    [SerializeField]
    private float _attackForce = 200;
    [SerializeField]
    private float _attackTime = 1;
    [SerializeField]
    private float _delayAfterMissAttack = 1;
    [SerializeField]
    private float _delayAfterHitPlayer = 1;
    [SerializeField]
    private float _stunTime = 1;
    [SerializeField]
    private float _recoveryTimeAfterStrike = 1;
    [SerializeField]
    private bool _hurtPlayerBuddy = true;

    private float _currentOrbitTime;

    /// <summary>
    /// Starts at Walk, the enum's first value, so the first SetState(Walk) returns early and raises
    /// no state event.
    /// </summary>
    private EnemySumoState _currentEnemySumoState;
    [SerializeField]
    private StringGameEvent _onStateChange;

    private void SetState(EnemySumoState state)
    {
        // Repeated states are dropped, so _onStateChange fires only on real changes, with the
        // state's name as payload.
        if (_currentEnemySumoState == state)
            return;

        _currentEnemySumoState = state;
        _onStateChange.Setup(_currentEnemySumoState.ToString());
        _onStateChange.Trigger();
    }

    public void OnEntryPathFinish()
    {
        StartEnemyRoutine();
    }

    public void OnEndPathStart()
    {
        StopAllBehaviourAndCoroutines();
    }

    /// <summary>
    /// Every cycle restarts here, after a missed charge, a hit on the hero or recovery from a push,
    /// and aims anew because TelegraphRoutine releases the previous target.
    /// </summary>
    [InspectorButton]
    private void StartEnemyRoutine()
    {
        _motor.UnFreeze();
        _target = _gameTargetAim.AimTarget();
        _flipBehaviour.enabled = true;
        _flipBehaviour.SetTarget(_target);
        WalkRoutine();
    }

    private void WalkRoutine()
    {
        SetState(EnemySumoState.Walk);
        _viewTargetBehaviour.AddTarget(_target);
        _viewTargetBehaviour.StartView();
        _moveToTargetBehaviour.SetTarget(_target);
        _moveToTargetBehaviour.Move();
    }

    public void OnEnterViewEvent()
    {
        _moveToTargetBehaviour.Stop();
        _moveToTargetBehaviour.RemoveTarget();
        _viewTargetBehaviour.RemoveTarget(_target);
        StartCoroutine(OrbitRoutine());
    }

    IEnumerator OrbitRoutine()
    {
        SetState(EnemySumoState.Orbit);
        _pinBehaviour.PinTo(_target);
        // Example: a target 3 units to the right with ViewRadius 2 gives an anchor offset of (2,
        // 0); z is dropped by the Vector2 conversion.
        Vector2 offsetWithDistance = (_target.transform.position - transform.position).normalized;
        _pinBehaviour.SetAnchorOffset(offsetWithDistance * _viewTargetBehaviour.ViewRadius);
        _rotateBehaviour.SetPivor(_target);
        _rotateBehaviour.StartRotate();
        while (true)
        {
            // Adds the frame's deltaTime once per rendered frame, so the orbit lasts _orbitTime
            // seconds. The counter is reset to 0 on exit so the next orbit starts fresh.
            _currentOrbitTime += Time.deltaTime;
            if (_currentOrbitTime >= _orbitTime)
            {
                _currentOrbitTime = 0;
                break;
            }
            yield return new WaitForEndOfFrame();
        }
        _pinBehaviour.UnPin();
        _rotateBehaviour.StopRotate();
        StartCoroutine(TelegraphRoutine());
    }

    IEnumerator TelegraphRoutine()
    {
        SetState(EnemySumoState.Telegraph);
        // Captured before the target is released and cleared, so the charge heads to where the
        // target stood when the telegraph began, not where it moves during _telegraphTime.
        Vector3 targetPosition = _target.position;
        _gameTargetAim.ReleaseAimTarget(_target);
        _target = null;
        _flipBehaviour.enabled = false;
        yield return new WaitForSeconds(_telegraphTime);
        StartCoroutine(AttackRoutine(targetPosition));
    }

    IEnumerator AttackRoutine(Vector3 targetPosition)
    {
        SetState(EnemySumoState.Attack);

        Vector2 forceDirection = (targetPosition - transform.position).normalized;
        PushInfo pushInfo = PushInfo.CreatePushInfo(gameObject, _attackForce, forceDirection);
        // The push keeps decelerating through the miss delay as well; with the defaults that is 1
        // + 1 = 2 seconds.
        pushInfo.SetDecelerationTimeInfo(_attackTime + _delayAfterMissAttack);
        _takePushBehaviour.Push(pushInfo);
        yield return new WaitForSeconds(_attackTime);
        // A collision stops this coroutine outright; this check covers other changes, such as
        // OnPush switching to Hurt, so a stale coroutine does not restart the cycle.
        if (_currentEnemySumoState == EnemySumoState.Attack)
        {
            SetState(EnemySumoState.Wait);
            yield return new WaitForSeconds(_delayAfterMissAttack);
            StartEnemyRoutine();
        }
    }

    public void OnTriggerCollider(Collider2D other)
    {
        var hero = other.GetComponentInParent<HeroController>();

        // Only Attack, Hurt and Stun react to contacts; every other state ignores them.
        switch (_currentEnemySumoState)
        {
            case EnemySumoState.Walk:
            case EnemySumoState.Orbit:
            case EnemySumoState.Telegraph:
            case EnemySumoState.Wait:
            case EnemySumoState.Die:
            default:
                break;
            case EnemySumoState.Attack:
                // Stops the charge coroutine first, so its miss branch cannot later restart the
                // cycle on top of the collision handling.
                StopAllCoroutines();
                if (hero != null)
                    StartCoroutine(OnColliderWithPlayer(hero));
                else
                    OnColliderWithWalls(other.transform);
                break;
            case EnemySumoState.Hurt:
                // While hurt, touching the hero does nothing, but touching a wall still stuns.
                if (hero == null)
                {
                    StopAllCoroutines();
                    OnColliderWithWalls(other.transform);
                }
                break;
            case EnemySumoState.Stun:
                OnColliderWithWalls(other.transform);
                break;
        }
    }

    IEnumerator OnColliderWithPlayer(HeroController hero)
    {
        SetState(EnemySumoState.Wait);
        _motor.Stop();

        // The hero is pushed away along the line from this enemy, with _hurtPlayerBuddy passed
        // into the push, and the cycle restarts after _delayAfterHitPlayer.
        Vector2 forceDirection = (hero.transform.position - transform.position).normalized;
        PushInfo pushInfo = PushInfo.CreatePushInfo(gameObject, _pushForce, forceDirection);
        pushInfo.SetDecelerationTimeInfo(_delayAfterHitPlayer);
        pushInfo.SetHurtPlayerBuddy(_hurtPlayerBuddy);

        hero.TakePushBehaviour.StopAndPush(pushInfo);
        yield return new WaitForSeconds(_delayAfterHitPlayer);
        StartEnemyRoutine();
    }

    void OnColliderWithWalls(Transform otherTransform)
    {
        // Negating the vector makes it point from the wall's pivot back toward this enemy, so
        // Reflect gets the away-from-wall direction; the wall's transform position is used, not
        // the contact point.
        var direction = (otherTransform.position - transform.position).normalized;
        direction = direction * -1;
        _motor.Reflect(direction);
        // An enemy that is already stunned bounces again without restarting the stun timer.
        if (_currentEnemySumoState != EnemySumoState.Stun)
            StartCoroutine(StunBehaviour());
    }

    IEnumerator StunBehaviour()
    {
        SetState(EnemySumoState.Stun);
        yield return new WaitForSeconds(_stunTime);

        Kill(false);
    }

    /// <summary>
    /// Exactly one of the bullet spawner and the destroy effect is enabled: a stun timeout dies
    /// with the effect, and a push while stunned dies with bullets.
    /// </summary>
    private void Kill(bool spawnBullet)
    {
        SetState(EnemySumoState.Die);
        _bulletSpawnerOnDie.SetSpawnEnabled(spawnBullet);
        _destroyEffect.SetCreateEnabled(!spawnBullet);
        _damageableBehaviour.ForceDie();
    }

    /// <summary>
    /// Halts movement and all routines without restarting any; nothing in this method resumes the
    /// cycle.
    /// </summary>
    public void OnTryDamage(DamageInfo damage)
    {
        StopAllBehaviourAndCoroutines();
    }

    public void OnStrike(IStrikeObject strikeObject, StrikeInfo info)
    {
        StopAllBehaviourAndCoroutines();
    }

    public void OnPush(PushInfo pushInfo)
    {
        // Ignores pushes whose source is this enemy, such as the charge push that AttackRoutine
        // builds with gameObject.
        if (pushInfo.From.Equals(gameObject))
            return;

        StartCoroutine(OnHurtRoutine(pushInfo));
    }

    private void StopAllBehaviourAndCoroutines()
    {
        StopAllCoroutines();
        _motor.Stop();
        _moveToTargetBehaviour.Stop();
        _rotateBehaviour.StopRotate();
        _pinBehaviour.UnPin();
    }

    IEnumerator OnHurtRoutine(PushInfo pushInfo)
    {
        // A push while stunned is the only path that kills with bullets; otherwise the enemy
        // enters Hurt and restarts after _recoveryTimeAfterStrike.
        if (_currentEnemySumoState == EnemySumoState.Stun)
        {
            SetState(EnemySumoState.Die);
            Kill(true);
            yield break;
        }
        SetState(EnemySumoState.Hurt);
        yield return new WaitForSeconds(_recoveryTimeAfterStrike);
        StartEnemyRoutine();
    }
}

public enum EnemySumoState
{
    Walk,
    Orbit,
    Telegraph,
    Attack,
    Wait,
    Stun,
    Hurt,
    Die
}
