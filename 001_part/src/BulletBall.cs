using UnityEngine;

/// <summary>
/// Bullet the hero can strike back. Each strike sets its speed from the strike-count table, and
/// while enabled it is tracked by the BulletManager as a ball.
/// </summary>
[RequireComponent(typeof(StrikeBehaviour))]
public class BulletBall : BulletBasic
{
    [SerializeField]
    protected BallSpeedConfig _speedConfig = new BallSpeedConfig();

    protected StrikeBehaviour _strikeBehaviour;

    public StrikeBehaviour StrikeBehaviour => _strikeBehaviour;

    public Rigidbody2D Body => _body;

    protected override void Awake()
    {
        base.Awake();
        _strikeBehaviour = GetComponent<StrikeBehaviour>();
        _strikeBehaviour.OnStrike.Register(OnStrike);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        BulletManager.OnBallBulletEnable(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (!_isApplicationQuitting)
        {
            BulletManager.OnBallBulletDisable(this);
        }
    }

    protected virtual void OnStrike(IStrikeObject strikeObject, StrikeInfo strikeInfo)
    {
        _speed.Value = _speedConfig.GetRightSpeed(_strikeBehaviour.StrikeTimes);
    }

    public Vector2 GetSpeed()
    {
        return _body.velocity;
    }

    protected override void CopyValueFrom(BulletBasic refe)
    {
        base.CopyValueFrom(refe);
        BulletBall ball = refe.GetComponent<BulletBall>();

        if (ball != null)
        {
            _speedConfig = ball._speedConfig;
        }
    }
}
