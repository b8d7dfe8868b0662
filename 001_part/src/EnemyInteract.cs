/*
 * An enemy that can override incoming damage. When _forceCustomDamage is set, every hit is
 * rewritten to deal _customDamage, keeping the attacker and attack type. It then passes through
 * the DamageableBehaviour's default handling.
 */
using System;
using UnityEngine;

public class EnemyInteract : EnemyBase
{
    [SerializeField]
    protected bool _forceCustomDamage = true;
    [SerializeField]
    protected int _customDamage = 1;

    protected override void Awake()
    {
        base.Awake();
        _damageableBehaviour.SetCustomTakeDamage(CustomTakeDamage);
    }

    public bool CustomTakeDamage(DamageInfo damageInfo, Func<DamageInfo, bool> defaultTakeDamage)
    {
        if (_forceCustomDamage)
        {
            // The third attack argument is replaced by this enemy's gameObject.
            damageInfo.SetAttackInfo(_customDamage, damageInfo.Attacker, gameObject, damageInfo.AttackType);
        }

        // Whatever the default handling returns is returned unchanged.
        return defaultTakeDamage.Invoke(damageInfo);
    }
}
