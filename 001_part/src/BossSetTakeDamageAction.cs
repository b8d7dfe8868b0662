/*
 * Boss action that turns damage on or off for the boss through its shared damageable, setting
 * immortality to the inverse of _damageEnable, then finishes; skipping before start applies the
 * same setting.
 */
using System.Collections;
using UnityEngine;

[CreateAssetMenu(fileName = "BossSetTakeDamageAction", menuName = "BossAction/Util/SetTakeDamage")]
public class BossSetTakeDamageAction : BossAction
{
    [SerializeField]
    protected bool _damageEnable;

    protected override IEnumerator ExecuteAction(BossEnemy boss)
    {
        boss.SharedDamageable.SetImmortality(!_damageEnable);
        FinishAction();
        yield return null;
    }

    protected override bool SkipAction(BossEnemy boss)
    {
        if (!IsStarted)
        {
            boss.SharedDamageable.SetImmortality(!_damageEnable);
        }
        
        FinishAction();
        return true;
    }
}
