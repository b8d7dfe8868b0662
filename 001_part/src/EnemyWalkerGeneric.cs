/*
 * Drives a falling enemy whose target velocity depends on its remaining health. Each hit picks the
 * speed entry matching the current HP, and FixedUpdate keeps easing the body's velocity toward
 * that entry's Speed. CleanUp restores the starting entry and stops the body.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnemyWalkerGeneric : EnemyBase
{
    [SerializeField] protected Rigidbody2D _body;

    [SerializeField] protected List<FallSpeed> _speeds = new List<FallSpeed>();
    [System.Serializable] public class FallSpeed
    {
        public int Life;
        public Vector2 Speed;
    }

    protected FallSpeed _currentSpeed;

    protected FallSpeed _initialFallSpeed;
    bool _canFall = true;

    private System.Action _removeFunc;

    /// <summary>
    /// Looks up the body; the base hooks damage to OnDamageTaken, so the speed is re-picked from
    /// _speeds on every hit. The starting speed is kept so CleanUp can restore it.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        _body = GetComponent<Rigidbody2D>();
        _initialFallSpeed = _currentSpeed;
    }

    protected override void OnDamageTaken(DamageInfo damageInfo)
    {
        base.OnDamageTaken(damageInfo);
        // The entry whose Life equals the current HP wins; for example, HP 2 selects the Life 2
        // entry. With no match, the first entry is used, and with an empty list the result is
        // null, so steering stops.
        FallSpeed nextSpeed = _speeds.FirstOrDefault(x => x.Life == _damageableBehaviour.Hp);
        if (nextSpeed == null)
        {
            nextSpeed = _speeds.FirstOrDefault();
        }
        _currentSpeed = nextSpeed;
    }

    public void OnStrike(IStrikeObject strikeObject, StrikeInfo strikeInfo)
    {
        // Every strike counts as 1 damage of player attack type, with the striker as the source.
        var damageInfo = DamageInfo.CreateDamageInfo(1, strikeInfo.From, gameObject, AttackType.Player);
        damageInfo.SetStrikeInfo(strikeInfo);
        _damageableBehaviour.ProcessDamageLogic(damageInfo);
    }

    void FixedUpdate()
    {
        CheckBodyState();
    }

    void CheckBodyState()
    {
        // With no speed entry, the body's velocity is left to physics.
        if(_currentSpeed == null)
        {
            return;
        }
        _body.velocity = _body.velocity.MoveTo(2 * Time.deltaTime, _currentSpeed.Speed);
    }

    public override void CleanUp(GameObject reference)
    {
        // The speed and velocity are reset before the base cleanup so the object starts fresh when
        // reused.
        _currentSpeed = _initialFallSpeed;
        _body.velocity = Vector2.zero;
        base.CleanUp(reference);
    }
}
