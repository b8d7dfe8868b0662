/*
 * Fires each bullet at a random angle from _coneAngle. The cone is centred on the direction to the
 * aimed hero, or on _initAngle when _heroTarget is off. With _heroTarget on and no target, the
 * shot is refused.
 */
using UnityEngine;

/// <summary>
/// Se encarga de lanzar balas en un cono.
/// </summary>
public class BulletPatternCone : BulletPatternHeroAim
{
    [SerializeField] protected RangeValue _coneAngle;
    [SerializeField] protected float _initAngle = 180;
    [SerializeField] protected bool _heroTarget = true;

    public void SetConeAngle(RangeValue coneRangeValue) => _coneAngle = coneRangeValue;
    
    protected override bool ShotLogicRoutine(IBullet bullet, BulletConfig config)
    {
        GetTarget();
        if (_heroTarget && _target == null)
        {
            return false;
        }
        
        bullet.gameObject.SetActive(true);

        float randomAngle = _coneAngle.GetRandomValue();
        if (_heroTarget && _target != null)
        {
            Vector3 localTargetPos = bullet.gameObject.transform.InverseTransformPoint(_target.position);
            // The target's angle in the bullet's local frame is added in degrees. For example, a
            // target at local (0, 1) adds 90, so a cone roll of 10 gives 100.
            randomAngle += Mathf.Atan2(localTargetPos.y, localTargetPos.x) * Mathf.Rad2Deg;

            var targetDistance = Vector3.Distance(bullet.gameObject.transform.position, _target.position);

            Vector3 direction = Quaternion.AngleAxis(randomAngle, Vector3.forward) * Vector3.right;

            // The shot aims at a point at the real target's distance along the rotated direction,
            // not at the target itself.
            Vector3 fakeTargetPosition = bullet.gameObject.transform.position + direction * targetDistance;
            
            bullet.AimShot(fakeTargetPosition, float.MinValue);
        }
        else
        {
            randomAngle += _initAngle;
            bullet.Shot(randomAngle, float.MinValue);
        }
        
        bullet.ModifySpeed(config.SpeedModifier);
        if (_heroTarget)
        {
            // The target is queued and released _releaseTargetTime seconds later, one release per
            // shot.
            _pendingReleases.Enqueue(_target);
            Invoke(nameof(ReleaseQueuedTarget), _releaseTargetTime);
        }
        return true;
    }
}
