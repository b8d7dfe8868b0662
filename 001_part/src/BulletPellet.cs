/*
 * A ball that swaps its speed table for _speedAfterStrike on every strike, runs the base strike
 * handling, and then renormalizes speed. Copies carry that table over from a pellet reference.
 */
using IxvoTec;
using UnityEngine;
public class BulletPellet : BulletBall
{
    [SerializeField]
    protected BallSpeedConfig _speedAfterStrike;

    [SerializeField]
    protected GameObject _trailObject;

    protected override void OnStrike(IStrikeObject strikeObject, StrikeInfo strikeInfo)
    {
        // This assigns the same BallSpeedConfig object, so any ModifierSpeed call on it also
        // changes _speedAfterStrike.
        _speedConfig = _speedAfterStrike;
        base.OnStrike(strikeObject, strikeInfo);
        NormalizeSpeed();
    }

    protected override void CopyValueFrom(BulletBasic other)
    {
        base.CopyValueFrom(other);
        BulletPellet otherPellet = other.GetComponent<BulletPellet>();

        if (otherPellet == null)
        {
            return;
        }

        _speedAfterStrike = otherPellet._speedAfterStrike;
    }
}
