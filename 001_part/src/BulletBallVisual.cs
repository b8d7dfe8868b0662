/*
 * Drives a bullet ball's animator and tint from its strike events. Awake records which animator
 * parameters exist. It then subscribes OnStrike to both strike events of the ball's strike
 * behaviour. Enabling and each strike set the "Strike" trigger and copy the strike count into
 * "Strikes".
 */
using UnityEngine;

[RequireComponent(typeof(BulletBall))]
public class BulletBallVisual : BulletBaseVisual
{
    protected BulletBall _ball;
    [SerializeField]
    protected Color _p1Color = Color.white;
    [SerializeField]
    protected Color _p2Color = Color.white;

    protected bool _useStrikes;

    protected bool _useStrikeTrigger;

    protected override void Awake()
    {
        base.Awake();

        // Checked once, so each later update skips parameters the controller lacks.
        _useStrikes = _animator.ContainsParam("Strikes");
        _useStrikeTrigger = _animator.ContainsParam("Strike");

        _ball = GetComponent<BulletBall>();

        // Without a BulletBall no handlers are registered, so strikes never change the visual.
        if (!_ball)
            return;

        _ball.StrikeBehaviour.OnStrike.Register(OnStrike);
        _ball.StrikeBehaviour.OnSetFromHeroStrike.Register(OnStrike);
        _ball.OnReset.Register(OnReset);
    }

    protected void OnEnable()
    {
        if (_useStrikeTrigger)
            _animator.SetTrigger("Strike");

        if (!_useStrikes)
            return;

        int strikeTimes = _ball.StrikeBehaviour.StrikeTimes;
        _animator.SetInteger("Strikes", strikeTimes);

    }

    

    private void OnReset(IBullet bullet)
    {
    }

    private void OnStrike(IStrikeObject strikeObject, StrikeInfo strikeInfo)
    {
        if (GameEnvironment.Multiplayer && strikeInfo.From != null)
        {
            HeroController hero = strikeInfo.From.GetComponent<HeroController>();

            if (hero != null)
            {
                // Any player value other than "P1" gets the second colour. The tint only changes
                // in multiplayer when the striker carries a HeroController.
                _render.color = hero.Player == "P1" ? _p1Color : _p2Color;
            }
        }

        if (_useStrikeTrigger)
            _animator.SetTrigger("Strike");

        if (!_useStrikes)
            return;
        
        int strikeTimes = _ball.StrikeBehaviour.StrikeTimes;
        _animator.SetInteger("Strikes", strikeTimes);
    }
}
