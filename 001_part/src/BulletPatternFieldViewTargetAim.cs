/*
 * Fires toward a hero only when the view field reports one inside it and the aim register grants
 * it, adding a random vertical offset that is kept inside the field. Otherwise it fires in a
 * random direction within the field. Each shot queues _target for a timed release, one release per
 * shot.
 */
using UnityEngine;

/// <summary>
/// Se encarga de lanzar una bala si un personaje cae dentro de su cono de visión.
/// </summary>
public class BulletPatternFieldViewTargetAim : BulletPatternHeroAim
{
    [SerializeField] protected ViewFieldBehaviour _viewFieldBehaviour;
    [SerializeField] protected RangeValue _targetYOffset;
    

    public override void GetTarget()
    {
        var targets = _gameTargetAim.GetAllRegisteredTargets();
        // Cleared first, so a failed check leaves no target from the previous shot.
        _target = null;

        if (_viewFieldBehaviour.CheckIsInsideViewField(targets, out var insideTargetPosition) 
            && _gameTargetAim.TryAimTargetInList(insideTargetPosition, out var target))
        {
            _target = target;
        }
    }

    /// <summary>
    /// Dispara según lo definido.
    /// 
    /// Si no existe una config para el objetivo, se disparará con uno aleatorio.
    /// </summary>
    protected override bool ShotLogicRoutine(IBullet bullet, BulletConfig config)
    {
        Vector3 telegraphPosition = Vector3.negativeInfinity;
        
        // Without an aim register, no target is looked up and the direction is random.
        if (_gameTargetAim == null)
        {
            telegraphPosition = TelegraphWithoutTarget();
        }
        else
        {
            GetTarget();

            if (_target != null)
            {
                telegraphPosition = TelegraphWithTarget();
            }
            else
            {
                telegraphPosition = TelegraphWithoutTarget();
            }
        }

        bullet.gameObject.SetActive(true);
        bullet.Shot(telegraphPosition, float.MinValue);
        bullet.ModifySpeed(config.SpeedModifier);

        // The queued entry is null when no target was found.
        _pendingReleases.Enqueue(_target);
        Invoke(nameof(ReleaseQueuedTarget), _releaseTargetTime);
        return true;
    }

    private Vector3 TelegraphWithTarget()
    {
        Vector3 telegraphPosition = Vector3.negativeInfinity;
        
        // A random magnitude from _targetYOffset gets a random sign. For example, 0.5 with sign -1
        // aims 0.5 below the target, and if that point leaves the field it tries 0.5 above.
        float randomPosition = _targetYOffset.GetRandomValue() * (Random.value < 0.5f ? 1 : -1);

        var targetTransformPosition = _target.position.WithY(_target.position.y + randomPosition);

        if (!_viewFieldBehaviour.CheckIsInsideViewField(targetTransformPosition))
        {
            targetTransformPosition = 
                _target.position.WithY(_target.position.y + randomPosition * -1);

            if (_viewFieldBehaviour.CheckIsInsideViewField(targetTransformPosition))
            {
                // Directions are normalized from this pattern's position, not the bullet's.
                telegraphPosition = (targetTransformPosition - transform.position).normalized;
            }
            else
            {
                telegraphPosition = TelegraphWithoutTarget();
            }
        }
        else
        {
            telegraphPosition = (targetTransformPosition - transform.position).normalized;
        }

        return telegraphPosition;
    }
    
    private Vector3 TelegraphWithoutTarget()
    {
        float randomAngle = 0;

        if (_viewFieldBehaviour.UseViewAngle)
        {
            // For example, a ViewAngle of 90 gives an angle between -45 and 45.
            randomAngle = Random.Range(-_viewFieldBehaviour.ViewAngle / 2, _viewFieldBehaviour.ViewAngle / 2);
        }
        else
        {
            // Both arguments are int, so this picks a whole number from 0 to 359.
            randomAngle = Random.Range(0, 360);
        }
        
        return _viewFieldBehaviour.GetDirectionFromAngle(randomAngle);
    }
}
