/*
 * Tests how each ball type reacts to the hero's racket. BallPrefab builds a ball prefab on the
 * Ball layer and fills its speed table, Ball creates the hero once and places a ball 0.6 units in
 * front of the racket, and Swing attacks and runs 0.1 s so the strike lands. Most tests move the
 * ball back in front of the racket before each swing and compare speeds, angles, strike counts and
 * layers afterward.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static BulletsLayout;

public class BallStrikeTests : Host
{
    private HeroController _hero;

    /// <summary>A ball prefab on the Ball layer whose speed table gives the speeds for strikes 1, 2 ...</summary>
    private static T BallPrefab<T>(float speed, params float[] strikeSpeeds) where T : BulletBall
    {
        var prefab = Bullet<T>(speed);
        prefab.gameObject.layer = GameLayout.Ball;
        var config = (BallSpeedConfig)Get(prefab, "_speedConfig");
        // Entry i sets the speed for strike number i + 1, so the first value is the speed after
        // the first strike.
        for (int i = 0; i < strikeSpeeds.Length; i++)
            config.Relations.Add(new BallSpeedRelation { StrikeCount = i + 1, TargetSpeed = strikeSpeeds[i] });
        return prefab;
    }

    /// <summary>A ball flying in front of the hero's racket.</summary>
    private T Ball<T>(T prefab, Vector2 velocity) where T : BulletBall
    {
        // The hero is created on the first call only, and later balls reuse it.
        _hero = _hero ?? Hero();
        var ball = Object.Instantiate(prefab, new Vector3(0.6f, 0f, 0f), Quaternion.identity);
        ball.SetVelocity(velocity);
        return ball;
    }

    /// <summary>The racket swing its animation event starts.</summary>
    private void Swing()
    {
        // Running 0.1 s lets the swing reach the ball before the test reads its velocity.
        _hero.Attack();
        EngineLoop.Run(0.1f);
    }

    [Fact]
    public void StruckPelletTakesItsAfterStrikeSpeedsBackAtTheEnemies()
    {
        var prefab = BallPrefab<BulletPellet>(2f, 9f);
        var after = new BallSpeedConfig();
        after.Relations.Add(new BallSpeedRelation { StrikeCount = 1, TargetSpeed = 5f });
        after.Relations.Add(new BallSpeedRelation { StrikeCount = 2, TargetSpeed = 7f });
        // The after-strike table (5, then 7) should win over the prefab's table, which gives 9 for
        // strike 1.
        Set(prefab, "_speedAfterStrike", after);
        var pellet = Ball(prefab, new Vector2(-2f, 0f));

        Swing();
        // A positive x means the ball flies back toward the enemies at the table speed.
        Assert.Equal(5f, pellet.GetVelocity().x, 3);
        Assert.True(pellet.StrikeBehaviour.IsFromHero());

        EngineLoop.Run(0.3f);
        // Puts the pellet in front of the racket again for the second strike, which should reach
        // speed 7.
        pellet.transform.position = new Vector3(0.6f, 0f, 0f);
        Swing();
        Assert.Equal(7f, pellet.GetVelocity().magnitude, 3);
    }

    [Fact]
    public void SplitBallFansCopiesThatCannotBeStruckRightAway()
    {
        var prefab = BallPrefab<BulletSplit>(2f);
        prefab.spreadAngle = 20f;
        prefab.additionalShots = 2;
        // The seed flies at 180 degrees with 2 extra shots 20 degrees apart.
        var seed = Ball(prefab, new Vector2(-2f, 0f));
        EngineLoop.Run(0.05f);

        var balls = Alive<BulletSplit>();
        // 180 + 20 = 200 degrees is reported as -160, so the fan reads -160, 160 and 180.
        Assert.Equal(new[] { -160f, 160f, 180f }, balls.Select(b => Angle(b.GetVelocity())).OrderBy(a => a));
        Assert.All(balls, b => Assert.Equal(2f, b.GetVelocity().magnitude, 3));

        Swing();
        // Freshly split balls cannot be struck, so the first swing leaves the strike count at 0.
        Assert.Equal(0, seed.StrikeBehaviour.StrikeTimes);
        EngineLoop.Run(0.5f);
        seed.transform.position = new Vector3(0.6f, 0f, 0f);
        Swing();
        Assert.Equal(1, seed.StrikeBehaviour.StrikeTimes);
        // Striking the seed does not split it again, so three balls remain.
        Assert.Equal(3, Alive<BulletSplit>().Count);
    }

    [Fact]
    public void PiercingBallBurstsIntoHeroBallsWhenItsLifeEnds()
    {
        var prefab = BallPrefab<PercingBall>(2f);
        Set(prefab, "_lifeTime", 0.5f);
        Set(prefab, "_explosionBalls", BallPrefab<BulletPellet>(3f));
        Set(prefab, "_ballsLayer", (LayerMask)(1 << GameLayout.Pickup));
        var ball = Object.Instantiate(prefab);
        // Fires at angle 0; the 0.5 s lifetime ends within the 0.6 s run.
        ball.Shot(0f);

        EngineLoop.Run(0.6f);

        Assert.True(ball == null);
        var children = Alive<BulletPellet>();
        // The burst should yield pellets at 0 and 90 degrees, each counted as the hero's and
        // placed on the given Pickup layer.
        Assert.Equal(new[] { 0f, 90f }, children.Select(b => Angle(b.GetVelocity())).OrderBy(a => a));
        Assert.All(children, b => Assert.True(b.StrikeBehaviour.IsFromHero()));
        Assert.All(children, b => Assert.Equal(GameLayout.Pickup, b.gameObject.layer));
    }

    [Fact]
    public void CrescentBallStopsBeingDestroyedByItsHitsOnceStruck()
    {
        var prefab = BallPrefab<CrescentBulletBall>(2f);
        // With this flag off, the test expects only the unstruck ball to be destroyed by its own
        // hit.
        Set(prefab, "_destroyOnTryDoDamage", false);
        var hit = DamageInfo.CreateDamageInfo(1);
        // Placed at y = 3, away from the racket, so the swing misses it.
        var unstruck = Object.Instantiate(prefab, new Vector3(0f, 3f, 0f), Quaternion.identity);
        var ball = Ball(prefab, new Vector2(-2f, 0f));

        Swing();
        unstruck.OnDoDamage(hit);
        ball.OnDoDamage(hit);
        EngineLoop.Run(0.1f);

        Assert.True(unstruck == null);
        Assert.False(ball == null);
    }

    [Fact]
    public void PinballFallsBackwardAndEachStrikeSendsItForwardAtItsMinimumSpeed()
    {
        var prefab = BallPrefab<BulletPinball>(1f);
        Set(prefab, "_gravityConfig", new BulletPinball.PinBallGravityConfig
        {
            DefaultGravityValue = 5f,
            DefaultMinimumXStrikeForce = 3f,
            Relations = new List<BulletPinball.PinBallGravityRelation>
            {
                new BulletPinball.PinBallGravityRelation { StrikeCount = 1, GravityPull = 1f, MinimunXStrikeForce = 4f }
            }
        });
        var ball = Ball(prefab, new Vector2(-1f, 1f));
        EngineLoop.Run(0.2f);
        // Gravity 5 along -x adds 5 * 0.2 = 1 to the backward speed, turning -1 into -2, while y
        // stays at 1.
        Assert.Equal(-2f, ball.GetVelocity().x, 1);
        Assert.Equal(1f, ball.GetVelocity().y, 3);

        ball.transform.position = new Vector3(0.6f, 0f, 0f);
        Swing();
        // After one strike the ball leaves at its minimum x of 4, and gravity 1 over the 0.1 s
        // swing lowers it to about 3.9.
        Assert.InRange(ball.GetVelocity().x, 3.8f, 4f);
    }

    [Fact]
    public void EnemyBallFallsWithTheGravityOfItsStrikeCount()
    {
        var prefab = BallPrefab<EnemyBall>(1f);
        Set(prefab, "_gravityConfig", new EnemyBall.EnemyBallGravityConfig
        {
            DefaultGravityValue = 2f,
            Relations = new List<EnemyBall.EnemyBallGravityRelation>
            {
                new EnemyBall.EnemyBallGravityRelation { StrikeCount = 1, GravityPull = 0f, MinimunXStrikeForce = 3f }
            }
        });
        var ball = Ball(prefab, new Vector2(-1f, 0f));
        // This ball counts as the hero's even before any strike.
        Assert.True(ball.StrikeBehaviour.IsFromHero());
        EngineLoop.Run(0.5f);
        // Gravity 2 pulls along -y: 2 * 0.5 = 1, so vy reaches -1.
        Assert.Equal(-1f, ball.GetVelocity().y, 1);

        ball.transform.position = new Vector3(0.6f, 0f, 0f);
        Swing();
        var struck = ball.GetVelocity();
        Assert.True(struck.x >= 3f);
        EngineLoop.Run(0.5f);
        // The first-strike entry sets gravity to 0, so the struck velocity stays the same.
        Assert.Equal(struck, ball.GetVelocity());
    }
}
