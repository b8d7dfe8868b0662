/*
 * Checks how particular enemy types react to hits and contact. One walker's fall speed follows its
 * remaining hp, and another leaves its wave when damaged. One enemy replaces incoming damage with
 * its own amount, and a grabber latches onto the hero's pivot and lets go when hit. Each test
 * builds its enemy through Enemy with a setup callback that adds or configures components, then
 * drives either engine steps or direct damage calls before asserting hp, velocity, positions or
 * event counts.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static BulletsLayout;

public class EnemyContactTests : Host
{
    /// <summary>
    /// Every test here starts with a fresh kill counter from the constructor.
    /// </summary>
    public EnemyContactTests() => Kills();

    [Fact]
    public void WalkerTakesTheSpeedOfItsHpAfterEachRacketStrike()
    {
        var hero = Hero();
        var walker = Enemy<EnemyWalkerGeneric>(new Vector3(0.6f, 0f, 0f), 3, e =>
        {
            e.gameObject.layer = GameLayout.Ball;
            e.gameObject.AddComponent<Rigidbody2D>().gravityScale = 0f;
            e.gameObject.AddComponent<CircleCollider2D>().radius = 0.2f;
            // StrikeBehaviour's OnStrike goes straight to the walker's OnStrike, so a racket
            // strike from hero.Attack reaches EnemyWalkerGeneric.
            e.gameObject.AddComponent<StrikeBehaviour>().OnStrike.Register(e.OnStrike);
            // The speed table is keyed by life: with hp 3, the first strike leaves 2 and a
            // velocity of (0, −1); the second leaves 1 and a velocity of (0, −2).
            Set(e, "_speeds", new List<EnemyWalkerGeneric.FallSpeed>
            {
                new EnemyWalkerGeneric.FallSpeed { Life = 2, Speed = new Vector2(0f, -1f) },
                new EnemyWalkerGeneric.FallSpeed { Life = 1, Speed = new Vector2(0f, -2f) }
            });
        });
        var body = walker.GetComponent<Rigidbody2D>();

        hero.Attack();
        // The velocity and position are reset after the swing, so the velocity asserted after the
        // run comes from the strike handling, not from earlier motion.
        body.velocity = Vector2.zero;
        walker.transform.position = new Vector3(0.6f, 0f, 0f);
        EngineLoop.Run(0.75f);
        Assert.Equal(2, walker.GetDamageableBehaviour().Hp);
        Assert.Equal(new Vector2(0f, -1f), body.velocity);

        walker.transform.position = new Vector3(0.6f, 0f, 0f);
        hero.Attack();
        body.velocity = Vector2.zero;
        EngineLoop.Run(1.1f);
        Assert.Equal(1, walker.GetDamageableBehaviour().Hp);
        Assert.Equal(new Vector2(0f, -2f), body.velocity);
    }

    [Fact]
    public void WalkerHitOnItsWaveLeavesTheWaveOnce()
    {
        var walker = Enemy<EnemyWalkerGeneric>(hp: 3, setup: e =>
        {
            e.gameObject.AddComponent<WaveObject>();
            // With _disableMoveOnHit set, a hit is expected to end the wave movement exactly once,
            // which the OnFinishMove counter checks.
            Set(e, "_disableMoveOnHit", true);
        });
        walker.WaveObject.Setup(new WaveObjectSetup());
        int left = 0;
        walker.WaveObject.OnFinishMove.Register(() => left++);

        walker.GetDamageableBehaviour().ForceDamageTaken();

        Assert.Equal(1, left);
    }

    [Fact]
    public void InteractEnemyTakesItsOwnDamageFromEveryHit()
    {
        // With _customDamage 2 and hp 5, a hit of 4 leaves 5 − 2 = 3, and a hit of 1 leaves 3 − 2
        // = 1, so the hit's own amount is ignored.
        var enemy = Enemy<EnemyInteract>(hp: 5, setup: e => Set(e, "_customDamage", 2));
        var ball = new GameObject("Ball");

        enemy.GetDamageableBehaviour().ProcessDamageLogic(DamageInfo.CreateDamageInfo(4, ball, ball, AttackType.Player));
        Assert.Equal(3, enemy.GetDamageableBehaviour().Hp);
        enemy.GetDamageableBehaviour().ProcessDamageLogic(DamageInfo.CreateDamageInfo(1, ball, ball, AttackType.Player));
        Assert.Equal(1, enemy.GetDamageableBehaviour().Hp);
    }

    [Fact]
    public void GrabberHoldsTheHeroByItsPivotUntilHitThenMovesAway()
    {
        var hero = Hero();
        var hand = new GameObject("LeftHand").transform;
        hand.SetParent(hero.transform, false);
        hand.localPosition = new Vector3(-0.4f, 0.2f, 0f);
        var graspable = hero.GetComponent<GraspableBehaviour>();
        // The hero's only grab pivot is the LeftHand child at (−0.4, 0.2) from the hero.
        Set(graspable, "_pivors", new List<GraspableBehaviour.GrabPivor> { new GraspableBehaviour.GrabPivor { Transform = hand } });
        // The Away move runs at a constant x speed of −3 for 1 s.
        var away = Loader.Asset<CustomMoveInfo>(("ConfigSpeedX", new CustomMoveSpeedConfig { StartCurveValue = -3f, FinalCurveValue = -3f }), ("Duration", 1f));
        var grabber = Enemy<EnemyGrabber>(new Vector3(-2f, 0f, 0f), 3, e =>
        {
            e.gameObject.AddComponent<Rigidbody2D>().gravityScale = 0f;
            // A lerp time of 0 pins the grabber straight onto the pivot, which is what lets the
            // position be compared exactly below.
            Set(e.GetComponent<PinBehaviour>(), "_pinPositionLerpTime", 0f);
            Set(e.GetComponent<FlipBehaviour>(), "_flipObj", e.transform);
            Set(e.GetComponent<FlipByVelocityBehaviour>(), "_transformToFlip", e.transform);
            Set(e.GetComponent<FlipByVelocityBehaviour>(), "_rigidbody2D", e.GetComponent<Rigidbody2D>());
            Set(e.GetComponent<CustomMoveBehaviour>(), "_customMoveConfigs", new List<CustomMoveConfig> { new CustomMoveConfig { Key = "Away", MoveInfos = new List<CustomMoveInfo> { away } } });
            Set(e, "_decreasePlayerSpeedPercent", 0.5f);
        });
        var grabs = new List<int>();
        grabber.OnGrabEvent.Register(grabs.Add);
        EngineLoop.Run(0.3f);

        grabber.GetComponent<GrabberBehaviour>().TryGrab(hero.GetComponent<Collider2D>());
        EngineLoop.Step();
        // The grab reports the Left pivot reference once, the grabber sits on the hand, and the
        // hero's speed is reduced by the configured 0.5.
        Assert.Equal(new[] { (int)GrabPivorPositionReference.Left }, grabs);
        Assert.Equal(hand.position, grabber.transform.position);
        Assert.Equal(0.5f, graspable.DecreaseSpeedPercent);

        var ball = new GameObject("Ball");
        grabber.GetDamageableBehaviour().ProcessDamageLogic(DamageInfo.CreateDamageInfo(1, ball, ball, AttackType.Player));
        EngineLoop.Run(0.5f);
        Assert.False(graspable.IsGrabbed());
        // After the hit the hero is released, yet the grabber's hp stays at 3, and it has moved
        // back to between −2.1 and −1.7.
        Assert.Equal(3, grabber.GetDamageableBehaviour().Hp);
        Assert.InRange(grabber.transform.position.x, -2.1f, -1.7f);
    }
}
