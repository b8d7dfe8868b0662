/*
 * A ball that stops being destroyed by dealing damage once it has been struck. CleanUp turns that
 * destruction back on when the instance is reused.
 */
using UnityEngine;

public class CrescentBulletBall : BulletBall
{
    public override void CleanUp(GameObject reference)
    {
        base.CleanUp(reference);
        _destroyOnDoDamage = true;
    }

    protected override void OnStrike(IStrikeObject strikeObject, StrikeInfo strikeInfo)
    {
        base.OnStrike(strikeObject, strikeInfo);
        _destroyOnDoDamage = false;
    }
}
