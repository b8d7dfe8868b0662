/*
 * A ball with a lifetime that can burst, when destroyed, into _ballsCount copies of
 * _explosionBalls fanned through a half circle from its travel direction. It records its starting
 * layer and restores it after strikes from the hero and whenever values are copied.
 */
using UnityEngine;
using IxvoTec;

public class PercingBall : BulletBall
{
    [SerializeField]
    protected float _lifeTime;
    protected float _cTime;

    [SerializeField]
    protected int _ballsCount = 2;
    [SerializeField]
    protected BulletBall _explosionBalls;

    [SerializeField]
    protected LayerMask _ballsLayer;
    protected LayerMask _startLayer;

    protected override void Awake()
    {
        base.Awake();
        _startLayer = gameObject.layer;
    }
    protected override void Start()
    {
        base.Start();
        this.StrikeBehaviour.OnStrike.Register((o, info) =>
        {
            if (this.StrikeBehaviour.IsFromHero())
            {
                gameObject.layer = _startLayer;
            }
        });
    }
    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        // Inside FixedUpdate, Time.deltaTime reports the fixed step, so the lifetime counts
        // physics time.
        _cTime += Time.deltaTime;
        if (_cTime >= _lifeTime)
        {
            DestroyThis();
        }
    }

    protected override void DestroyLogic()
    {
        if(_explosionBalls != null)
        {
            CreateBallsWhenExplode();
        }

        base.DestroyLogic();
    }

    private void CreateBallsWhenExplode()
    {
        // Example: 4 balls are spaced 45 degrees apart at offsets 0, 45, 90 and 135, so the fan
        // starts at the travel direction.
        float angleVariation = 180f / _ballsCount;
        Vector2 dir = _body.velocity;
        for (int i = 0; i < _ballsCount; i++)
        {
            var ball = CreateBulletFromBullet(_explosionBalls).gameObject.GetComponent<BulletBall>();
            this.StrikeBehaviour.Clear(true);
            ball.StrikeBehaviour.SetFromHero(true, GetOwner(), true, _ballsLayer);
            ball.Shot(dir.Rotate(angleVariation * i));
            // Burst balls are not destroyed by dealing damage.
            ball.DestroyOnDamage = false;
        }
    }

    protected override void CopyValueFrom(BulletBasic other)
    {
        base.CopyValueFrom(other);
        gameObject.layer = _startLayer;
        // The lifetime timer restarts whenever values are copied into this ball.
        _cTime = 0;
    }
}
