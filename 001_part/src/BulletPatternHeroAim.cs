using UnityEngine;

/// <summary>
/// Se encarga de lanzar balas hacia un personaje.
/// </summary>
public class BulletPatternHeroAim : BulletPatternBase
{
    [SerializeField] protected GameTargetAimRegister _gameTargetAim;
    [SerializeField] protected float _releaseTargetTime = 0.3f;

    /// <summary>
    /// Stays held after a shot until ReleaseTarget runs, _releaseTargetTime seconds later.
    /// </summary>
    protected Transform _target;

    public virtual void GetTarget()
    {
        _target = _gameTargetAim == null ? null : _gameTargetAim.AimTarget();
    }
    
    protected override bool ShotLogicRoutine(IBullet bullet, BulletConfig config)
    {
        GetTarget();
        
        bullet.gameObject.SetActive(true);
        // No null check: with no registry or no target found, _target.position throws.
        bullet.AimShot(_target.position, float.MinValue);
        bullet.ModifySpeed(config.SpeedModifier);

        Invoke(nameof(ReleaseTarget), _releaseTargetTime);

        return true;
    }
    
    /// <summary>
    /// Called through Invoke; it releases whatever _target holds at that moment, which may have
    /// changed by then.
    /// </summary>
    public void ReleaseTarget() => _gameTargetAim.ReleaseAimTarget(_target);
}
