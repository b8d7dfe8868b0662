/*
 * An enemy that chases a player target, then transforms and charges. StartEnemyRoutine claims an
 * aim target and moves toward it at _normalSpeed. While chasing, LateUpdate turns viewing on only
 * while the sprite is fully on screen. OnEnterViewEvent stops the chase, switches to Transforming
 * and schedules self-destruction after _deathTime seconds. OnTransformationEnd then charges in a
 * straight line toward where the target stood and releases the aim target. OnStrike converts a
 * strike into one point of Player damage carrying the strike info.
 */
using System.Collections;
using UnityEngine;

public class EnemyChaser : EnemyBase
{
    [SerializeField]
    private MoveToTargetBehaviour _moveToTargetBehaviour;
    [SerializeField]
    private ViewTargetBehaviour _viewTargetBehaviour;
    [SerializeField]
    private StrikeBehaviour _strikeBehaviour;
    [SerializeField]
    private GameTargetAimRegister _gameTargetAim;
    [SerializeField]
    private SpriteRenderer _spriteRenderer;
    private bool _isOnScreen;

    [SerializeField]
    private float _normalSpeed;
    [SerializeField]
    private float _chargeSpeed;
    [SerializeField]
    private float _deathTime = 2;

    private Transform _targetPlayer;
    private Vector3 _targetDirection;

    /// <summary>
    /// Starts as Chasing, the enum's first value.
    /// </summary>
    private ChaserState _currentState;

    public enum ChaserState
    {
        Chasing,
        Transforming,
        Attacking,
    }

    public void OnStrike(IStrikeObject strikeObject, StrikeInfo strikeInfo)
    {
        StartCoroutine(OnStrikeRoutine(strikeObject, strikeInfo));
    }

    private IEnumerator OnStrikeRoutine(IStrikeObject strikeObject, StrikeInfo strikeInfo)
    {
        // Damage is applied at the end of the frame, not inside the strike call.
        yield return new WaitForEndOfFrame();
        DamageInfo damageInfo = DamageInfo.CreateDamageInfo(1, strikeInfo.From, gameObject, AttackType.Player);
        damageInfo.SetStrikeInfo(strikeInfo);
        _damageableBehaviour.ProcessDamageLogic(damageInfo);
    }

    [InspectorButton]
    public void StartEnemyRoutine()
    {
        _targetPlayer = _gameTargetAim.AimTarget();
        _moveToTargetBehaviour.SetTarget(_targetPlayer);
        _moveToTargetBehaviour.SetMoveSpeed(_normalSpeed);
        _moveToTargetBehaviour.Move();
        _viewTargetBehaviour.AddTarget(_targetPlayer);
    }

    private void LateUpdate()
    {
        // Once transforming or attacking, viewing is no longer toggled.
        if (_currentState != ChaserState.Chasing)
        {
            return;
        }

        UpdateIsOnScreen();

        // Viewing is started or stopped only when it disagrees with the on-screen state, so each
        // frame makes at most one transition.
        if (_isOnScreen && _viewTargetBehaviour.IsStoped())
        {
            _viewTargetBehaviour.StartView();
        }
        else if(!_isOnScreen && !_viewTargetBehaviour.IsStoped())
        {
            _viewTargetBehaviour.StopView();
        }
    }

    private void UpdateIsOnScreen()
    {
        _isOnScreen = CameraTool.IsFullyOnScreen(_spriteRenderer);
    }

    public void OnEnterViewEvent()
    {
        _moveToTargetBehaviour.Stop();
        _moveToTargetBehaviour.RemoveTarget();
        _viewTargetBehaviour.RemoveTarget(_targetPlayer);
        _currentState = ChaserState.Transforming;
        // The destroy timer starts here, so the enemy is destroyed _deathTime seconds after
        // entering view whether or not it charges.
        StartCoroutine(AttackRoutine());
    }

    private IEnumerator AttackRoutine()
    {
        yield return new WaitForSeconds(_deathTime);
        DestroyThis();
    }

    public void OnTransformationEnd()
    {
        // Skips the charge if the target has already been destroyed.
        if(_targetPlayer == null)
        {
            return;
        }
        _currentState = ChaserState.Attacking;
        // The direction is taken once, so the charge does not follow the target. It is not
        // normalized before being passed to the motor.
        _targetDirection = _targetPlayer.position - transform.position;
        _motor.SetSpeed(new Vector2(_chargeSpeed, _chargeSpeed));
        _motor.Move(_targetDirection);
        _gameTargetAim.ReleaseAimTarget(_targetPlayer);
    }
}
