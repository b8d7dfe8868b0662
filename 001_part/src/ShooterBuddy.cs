/*
 * Fires a fan of _bulletAmount bullets from _shotPivot each time RoutineLogic runs, one every
 * _deltaAngle degrees starting at _startAngle. Each bullet is placed, optionally has its strike
 * data set, and gets its damage and layer settings before being shot. The base then restarts the
 * cooldown.
 */
using UnityEngine;

public class ShooterBuddy : BuddyBase
{
    [SerializeField]
    private BulletSpawner _bullet;
    [SerializeField]
    private Transform _shotPivot;

    [SerializeField]
    private bool _tryUpdateStrikeOnShot;
    [SerializeField]
    private bool _isStrikeFromHeroOnShot;
    [SerializeField]
    private LayerMask _bulletLayerOnShot;

    [SerializeField]
    private int _bulletAmount;
    [SerializeField]
    private float _startAngle;
    [SerializeField]
    private float _deltaAngle;

    public override void RoutineLogic()
    {
        for (int i = 0; i < _bulletAmount; i++)
        {
            IBullet newBullet = CreateAndSetupBullet();
            if (newBullet == null)
            {
                // A failed spawn ends the volley at that bullet.
                return;
            }

            // E.g. start 0, delta 45 and 3 bullets give angles 0°, 45° and 90°, that is directions
            // (1,0), (0.707,0.707) and (0,1).
            var direction = new Vector2(Mathf.Cos(Mathf.Deg2Rad * (_startAngle + _deltaAngle * i)), Mathf.Sin(Mathf.Deg2Rad * (_startAngle + _deltaAngle * i))).normalized;
            newBullet.Shot(direction, float.MinValue);
            // Any StrikeBehaviour on the bullet is disabled for 0.5 s right after the shot.
            newBullet.gameObject.GetComponent<StrikeBehaviour>()?.DisableBehaviour(0.5f);
        }

        base.RoutineLogic();
    }

    private IBullet CreateAndSetupBullet()
    {
        var newBullet = _bullet.Spawn(Target.gameObject);
        if (newBullet == null)
        {
            return null;
        }

        newBullet.gameObject.transform.position = _shotPivot.position;

        // Strike data is only changed when the flag is set and the bullet has a StrikeBehaviour.
        if (_tryUpdateStrikeOnShot)
        {
            StrikeBehaviour strikeBehaviour = newBullet.gameObject.GetComponent<StrikeBehaviour>();

            if (strikeBehaviour != null)
            {
                strikeBehaviour.SetFromHero(_isStrikeFromHeroOnShot, Target.gameObject, true, _bulletLayerOnShot);
            }
        }

        // Only bullets that carry a BulletPellet are destroyed on damage.
        newBullet.DestroyOnDamage = newBullet.gameObject.GetComponent<BulletPellet>() != null;
        // The bullet's layer is taken from the mask through ToSingleLayer.
        newBullet.gameObject.layer = _bulletLayerOnShot.ToSingleLayer();

        return newBullet;
    }
}
