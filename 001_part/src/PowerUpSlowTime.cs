/*
 * Sets Time.timeScale to _timeScale and restores the scale seen on activation; copying that saved
 * value from an older instance keeps a stacked one from restoring the slowed scale.
 */
using UnityEngine;

public class PowerUpSlowTime : PowerUp
{
    [SerializeField] protected float _timeScale = 0.5f;
    protected float _tempScale;

    public override void DoEffect()
    {
        _tempScale = Time.timeScale;
        Time.timeScale = _timeScale;
    }

    public override void RemoveEffect()
    {
        Time.timeScale = _tempScale;
    }

    public override void ReplaceSettingWith(PowerUp powerup)
    {
        PowerUpSlowTime slowPup = powerup as PowerUpSlowTime;
        if(slowPup == null) return;
        
        _tempScale = slowPup._tempScale;
    }
}
