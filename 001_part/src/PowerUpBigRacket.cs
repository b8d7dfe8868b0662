/*
 * Sets the hero's racket to the absolute _sizeScale and later restores the scale recorded in
 * DoEffect; copying that record from an older instance keeps a stacked one, which would record the
 * enlarged scale, restoring the pre-powerup scale.
 */
using UnityEngine;

public class PowerUpBigRacket : PowerUp
{
    [SerializeField] protected Vector3 _sizeScale = new Vector3(1.5f, 1.5f, 1);
    protected Vector3 _originalScale;

    public override void DoEffect()
    {
        if (_hero == null) return;

        _originalScale = _hero.Racket.transform.localScale;

        _hero.Racket.transform.localScale = _sizeScale;
    }

    public override void RemoveEffect()
    {
        _hero.Racket.transform.localScale = _originalScale;
    }

    public override void ReplaceSettingWith(PowerUp powerup)
    {
        PowerUpBigRacket bigRacketPup = powerup as PowerUpBigRacket;
        if(bigRacketPup == null) return;

        _originalScale = bigRacketPup._originalScale;
    }
}
