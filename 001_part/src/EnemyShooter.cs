/*
 * An enemy that shoots through a child EnemyShotSpawner. TryAttack checks that no attack is in
 * progress, that the loop cooldown has passed, that the sprite is on screen if required, and that
 * the spawner can shoot. It then raises OnTryAttack. The handler marks the attack as started and
 * either fires at once or waits for SpawnAttack and FinishAttack to be called from outside when
 * _attackByAnimation is set. In loop mode FixedUpdate keeps trying to attack. FinishAttack
 * restarts a cooldown coroutine that counts fixed steps up to _minDelayBetweenAttack.
 */
using System.Collections;
using UnityEngine;

public class EnemyShooter : EnemyBase
{
    [SerializeField]
    private bool _atkOnlyOnScreen = true;
    [SerializeField]
    private bool _attackByAnimation = true;

    public VoidGameEvent OnTryAttack;
    public IntGameEvent OnMove;

    private EnemyShotSpawner _spawner;

    [SerializeField]
    private bool _attackInLoop;
    [SerializeField]
    private float _minDelayBetweenAttack;
    private float _delaySinceLastAttack;
    private bool _isAttacking;

    protected SpriteRenderer _render;

    protected override void Awake()
    {
        base.Awake();
        _spawner = GetComponentInChildren<EnemyShotSpawner>();
        _render = GetComponentInChildren<SpriteRenderer>();
        // Replaces the base _motor with one found in children. Move notifications are only
        // registered when one exists.
        _motor = GetComponentInChildren<IMotor>();
        _motor?.OnMove.Register(OnMotorMove);
        OnTryAttack.Register(OnTryAttackEvent);

        // Starting the delay at the minimum means the first looped attack is not held back.
        _delaySinceLastAttack = _minDelayBetweenAttack;
    }

    public void SetAttackInLoop(bool attackInLoop)
    {
        _attackInLoop = attackInLoop;
        _delaySinceLastAttack = _minDelayBetweenAttack;
    }

    [InspectorButton]
    public void TryAttack()
    {
        var validAttack = _atkOnlyOnScreen ? CameraTool.IsOnScreen(_render) : true ;
        // The cooldown only applies in loop mode. Manual calls outside the loop ignore it.
        if (_isAttacking ||
            (_delaySinceLastAttack < _minDelayBetweenAttack && _attackInLoop) ||
            (!validAttack) ||
            !_spawner.CanShoot())
        {
            return;
        }

        OnTryAttack.Trigger();
    }

    private void OnTryAttackEvent()
    {
        _isAttacking = true; 
        // In animation mode _isAttacking stays true until FinishAttack is called, and TryAttack
        // returns early until then.
        if (_attackByAnimation)
        {
            return;
        }
        SpawnAttack();
        FinishAttack();
    }

    private void OnMotorMove(IMotor motor)
    {
        // Speed is scaled by 10 and truncated. A velocity magnitude of 1.25 sends 12.
        OnMove.Setup((int)(_motor.GetVelocity().magnitude * 10));
        OnMove.Trigger();
    }

    public void FinishAttack()
    {
        _isAttacking = false;
        // A zero delay leaves the cooldown untouched, so the next fixed step can attack again.
        if (_attackInLoop && _minDelayBetweenAttack > 0)
        {
            _delaySinceLastAttack = 0;
            // Stopping first prevents two counters from adding to the same delay.
            StopCoroutine("CalcDelaySinceLastAttack");
            StartCoroutine("CalcDelaySinceLastAttack");
        }
    }

    protected virtual void FixedUpdate()
    {
        if (_attackInLoop)
        {
            AtkInLoopRoutine();
        }
    }

    private void AtkInLoopRoutine()
    {
        if (_isAttacking)
        {
            return;
        }

        TryAttack();
    }

    public override bool GiveBalls()
    {
        if (!_spawner)
        {
            return false;
        }
        return _spawner.ShootBall();
    }

    public void SpawnAttack()
    {
        // A null spawn name is passed on to the spawner's StartLogic.
        SpawnAttack(null);
    }

    public void SpawnAttack(string spawnName)
    {
        _spawner.StartLogic(spawnName);
    }

    private IEnumerator CalcDelaySinceLastAttack()
    {
        while (_delaySinceLastAttack < _minDelayBetweenAttack)
        {
            _delaySinceLastAttack += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
    }
}
