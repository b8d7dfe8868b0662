using UnityEngine;

/// <summary>
/// Se encarga de lanzar balas hacia una dirección.
/// </summary>
public class BulletPatternDirection : BulletPatternBase
{
    [SerializeField] protected Vector3 _direction;

    public void SetDirection(Vector3 direction) => _direction = direction;

    protected override bool ShotLogicRoutine(IBullet bullet, BulletConfig config)
    {
        bullet.gameObject.SetActive(true);
        // _direction is passed as it stands; its length is not normalized here.
        bullet.Shot(_direction, float.MinValue);
        bullet.ModifySpeed(config.SpeedModifier);
        return true;
    }
}
