using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Se encarga de lanzar balas hacia un personaje.
/// </summary>
public class BulletPatternHeroAim : BulletPatternBase
{
    [SerializeField] protected GameTargetAimRegister _gameTargetAim;
    [SerializeField] protected float _releaseTargetTime = 0.3f;

    /// <summary>
    /// Stays held after a shot until its release runs, _releaseTargetTime seconds later.
    /// </summary>
    protected Transform _target;

    protected readonly Queue<Transform> _pendingReleases = new Queue<Transform>();

    public virtual void GetTarget()
    {
        _target = _gameTargetAim == null ? null : _gameTargetAim.AimTarget();
    }
    
    protected override bool ShotLogicRoutine(IBullet bullet, BulletConfig config)
    {
        GetTarget();
        if (_target == null)
            return false;
        
        bullet.gameObject.SetActive(true);
        // _target is known to be non-null here.
        bullet.AimShot(_target.position, float.MinValue);
        bullet.ModifySpeed(config.SpeedModifier);

        _pendingReleases.Enqueue(_target);
        Invoke(nameof(ReleaseQueuedTarget), _releaseTargetTime);

        return true;
    }
    
    /// <summary>
    /// Releases whatever _target holds at that moment.
    /// </summary>
    public void ReleaseTarget() => _gameTargetAim.ReleaseAimTarget(_target);

    protected void ReleaseQueuedTarget()
    {
        if (_pendingReleases.Count > 0)
            _gameTargetAim.ReleaseAimTarget(_pendingReleases.Dequeue());
    }
}
