/*
 * Heals the hero by _restoreAmount each time DoEffect runs and has nothing to undo or copy.
 */
using UnityEngine;

public class PowerUpExtraLife : PowerUp
{
    [SerializeField] protected int _restoreAmount;

    public override void DoEffect()
    {
        if (_hero == null) return;
        _hero.GetDamageableBehaviour().Heal(_restoreAmount);
    }

    public override void RemoveEffect()
    {
    }

    public override void ReplaceSettingWith(PowerUp powerup)
    {
        //No need for this powerup
    }
}
