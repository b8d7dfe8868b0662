/*
 * Plays a whole hero through input and world objects: walking to the level limit, striking balls
 * with plain and charged swings, dashing and its cooldown, taking hits, dying and being healed,
 * being grabbed or pushed, cinematic control, power-up pickup and level statistics. Each test
 * builds a fresh hero through NewHero, with 3 HP unless given, after the camera and level limits.
 * Press and Release send one player-one action value and step a frame, so each assertion after
 * them sees the hero's response. Trigger regions are placed with a layer mask, so they react only
 * to the hero on that layer.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using Xunit;
using static HeroLayout;

public class HeroTests : Host
{
    private HeroController _hero;
    /// <summary>
    /// Shortcut to the hero's damage component, used for its HP, death event and direct hits.
    /// </summary>
    private DamageableBehaviour Hp => _hero.GetDamageableBehaviour();

    private void NewHero(int hp = 3)
    {
        GameLayout.MainCamera();
        LevelLimits();
        _hero = GameLayout.HeroObject(hp: hp);
        EngineLoop.Step();
    }

    private static void Press(string action, float value = 1f)
    {
        HostDevice.PressAction(GameInput.Instance.InputP1, action, value);
        EngineLoop.Step();
    }

    /// <summary>
    /// A release is a press with value 0, and it also steps a frame.
    /// </summary>
    private static void Release(string action) => Press(action, 0f);

    [Fact]
    public void MoveHeldRightWalksTheHeroUpToTheLevelLimit()
    {
        NewHero();

        Press("MoveHorizontal");
        EngineLoop.Run(1f);
        // One second of walking covers about 2 units, in line with the (2, 2) motor speed read in
        // later tests.
        Assert.InRange(_hero.transform.position.x, 1.8f, 2.1f);
        EngineLoop.Run(5f);
        Assert.True(AutoCorrectLevelLimits.InsideLimits(_hero.gameObject));
        // After 5 more seconds the hero rests against the right limit collider's inner edge,
        // compared to 2 decimals.
        Assert.Equal(AutoCorrectLevelLimits.Instance.RightCollier2D.bounds.min.x, _hero.transform.position.x, 2);

        Release("MoveHorizontal");
        var stopped = _hero.transform.position;
        EngineLoop.Run(0.5f);
        // With the stick released the hero must not drift.
        Assert.Equal(stopped, _hero.transform.position);
    }

    [Fact]
    public void AttackNextToABallStrikesItAndAChargedSwingUsesTheLevelModifier()
    {
        NewHero();
        var animator = _hero.Visual.GetComponent<Animator>();
        // The ball flies toward the hero at -3 on x.
        var ball = GameLayout.StrikeableBall(new Vector3(0.5f, 0f, 0f), new Vector2(-3f, 0f));

        Press("Attack");
        Assert.True(animator.GetBool("Attack"));
        _hero.Visual.DoAttack(); // the attack clip's event
        Release("Attack");
        Assert.Equal(1, ball.StrikeTimes);
        Assert.True(ball.IsFromHero());
        // The strike sends the ball back at the same speed, reversed to +3.
        Assert.Equal(new Vector2(3f, 0f), ball.Body.velocity);

        var charge = (ChargeConfig)Get(_hero.ChargeBehaviour, "_config");
        // The charge levels start at 0 s and 0.5 s; while charging, the expected motor speed
        // equals the current level's SpeedModifier on both axes, (0.5, 0.5) then (0.25, 0.25).
        charge.Levels.Add(new ChargeConfig.ChargeLevel { Time = 0f, Modifier = 2, SpeedModifier = 0.5f });
        charge.Levels.Add(new ChargeConfig.ChargeLevel { Time = 0.5f, Modifier = 4, SpeedModifier = 0.25f });
        var second = GameLayout.StrikeableBall(new Vector3(0.5f, 0.2f, 0f), Vector2.zero);
        EngineLoop.Run(0.5f);
        Press("Attack");
        Assert.True(animator.GetBool("Charging"));
        Assert.Equal(new Vector2(0.5f, 0.5f), _hero.GetMotor().GetSpeed());
        EngineLoop.Run(0.6f);
        Assert.Equal(new Vector2(0.25f, 0.25f), _hero.GetMotor().GetSpeed());
        Release("Attack");
        Assert.False(animator.GetBool("Charging"));
        // Four strikes from one release equal the Modifier of the level reached after 0.6 s of
        // holding.
        Assert.Equal(4, second.StrikeTimes);
        // Releasing the charge restores the hero's normal (2, 2) speed.
        Assert.Equal(new Vector2(2f, 2f), _hero.GetMotor().GetSpeed());
    }

    [Fact]
    public void DashMovesTheHeroFasterForItsTimeThenTheCooldownHolds()
    {
        NewHero();
        int dashes = 0;
        _hero.Dash.OnDash.Register(d => dashes++);
        Press("MoveHorizontal");
        EngineLoop.Run(0.2f);
        var start = _hero.transform.position.x;
        EngineLoop.Run(0.2f);
        // Distance walked in 0.2 s, the baseline the dash must beat.
        var walked = _hero.transform.position.x - start;

        // The dash starts on the frame before one without a physics step (one in six at 60 fps);
        // its force still counts at the next step.
        for (var fixedTime = -1f; fixedTime != Time.fixedTime; EngineLoop.Step())
            fixedTime = Time.fixedTime;
        // The loop stops on a frame that had no physics step; at six frames per cycle, four more
        // frames plus the frame that Press steps put the dash on the frame before the next such
        // frame.
        EngineLoop.Run(4 * EngineLoop.FrameTime);
        start = _hero.transform.position.x;
        Press("Dash");
        Assert.True(_hero.Dash.IsDashing());
        EngineLoop.Run(0.2f);
        Assert.False(_hero.Dash.IsDashing());
        // The dash must cover at least 0.1 units more than walking did in the same 0.2 s.
        Assert.True(_hero.transform.position.x - start > walked + 0.1f);

        Release("Dash");
        // Pressing again at once falls in the cooldown and adds no dash; after 0.5 s a new press
        // dashes.
        Press("Dash");
        Assert.Equal(1, dashes);
        EngineLoop.Run(0.5f);
        Release("Dash");
        Press("Dash");
        Assert.Equal(2, dashes);
    }

    [Fact]
    public void AHitLowersHpThenProtectsTheHeroAndAtZeroItDiesUntilHealed()
    {
        NewHero(hp: 2);
        var animator = _hero.Visual.GetComponent<Animator>();
        int died = 0;
        Hp.OnDie.Register(i => died++);

        // The spikes sit on the hero at the origin and hit on the first frame, taking 2 HP down to
        // 1.
        Circle<DamageCircleTrigger>("Spikes", Vector3.zero, 0.5f, Mask(GameLayout.Hero));
        EngineLoop.Step();
        Assert.Equal(1, Hp.Hp);
        Assert.Equal(GameLayout.HeroHurt, _hero.gameObject.layer);
        Assert.False(_hero.UserInput.enabled);
        Assert.True(animator.GetBool("Hurt"));
        EngineLoop.Run(0.9f);
        // 0.9 s after the hit the hero is still protected, so a direct hit is refused and HP stays
        // 1.
        Assert.False(Hp.ProcessDamageLogic(DamageInfo.CreateDamageInfo(1)));
        Assert.Equal(1, Hp.Hp);

        // At about 1.1 s the protection is gone, and the spikes still under the hero take the last
        // point.
        EngineLoop.Run(0.2f);
        Assert.Equal(0, Hp.Hp);
        Assert.Equal(1, died);
        Assert.True(animator.GetBool("Death"));
        Assert.False(_hero.UserInput.enabled);

        // The heart reacts only to the HeroHurt layer, the layer the hero took when hit, and
        // brings 1 HP back with the Death flag cleared.
        var extraLife = Circle<TriggerCircleRegion>("Heart", Vector3.zero, 0.3f, Mask(GameLayout.HeroHurt));
        extraLife.OnTrigger.Register(extraLife.gameObject.AddComponent<ExtraLifeObject>().OnCollision);
        EngineLoop.Run(0.5f);
        Assert.Equal(1, Hp.Hp);
        Assert.False(animator.GetBool("Death"));
    }

    [Fact]
    public void AGrabberSlowsAndPullsTheHeroUntilShakingLeftAndRightFreesIt()
    {
        NewHero();
        var region = Circle<TriggerCircleRegion>("Grabber", new Vector3(0.5f, 0f, 0f), 0.5f, Mask(GameLayout.Hero));
        var grab = region.gameObject.AddComponent<GrabberBehaviour>();
        region.OnTrigger.Register(grab.TryGrab);
        int released = 0;
        grab.OnRelease.Register(() => released++);
        // Grabbing is allowed only until the first release, so the hero is not caught again at
        // once.
        grab.SetCustomCanGrab(info => released == 0);
        grab.SetCustomSetupGrabInfo(info =>
        {
            // A 50% decrease halves only the x speed, giving (1, 2) from (2, 2).
            info.SetGraspableDecreaseSpeedPercentInfo(0.5f);
            // The downward force drags the hero to between -1.1 and -0.7 on y within one second.
            info.SetGraspableConstantForceInfo(50f, Vector2.down);
        });

        EngineLoop.Step();
        Assert.True(grab.IsGrabing);
        Assert.Equal(new Vector2(1f, 2f), _hero.GetMotor().GetSpeed());
        EngineLoop.Run(1f);
        Assert.InRange(_hero.transform.position.y, -1.1f, -0.7f);

        // Six alternating right and left presses are not enough; the seventh press frees the hero
        // and restores (2, 2).
        for (int i = 0; i < 6; i++)
            Press("MoveHorizontal", i % 2 == 0 ? 1f : -1f);
        Assert.Equal(0, released);
        Press("MoveHorizontal");
        Assert.Equal(1, released);
        Assert.Equal(new Vector2(2f, 2f), _hero.GetMotor().GetSpeed());
    }

    [Fact]
    public void APushMovesTheHeroWithAFadingVelocityThenItRecoversToNormal()
    {
        NewHero();
        // Freeze blocks input, but the push is expected to move the hero anyway and then recover
        // it to Normal.
        _hero.SetState(HeroController.HeroState.Freeze);
        int recovered = 0;
        _hero.OnRecovery.Register(() => recovered++);
        var bumper = Circle<TriggerCircleRegion>("Bumper", new Vector3(-0.5f, 0f, 0f), 0.4f, Mask(GameLayout.Hero));
        var push = bumper.gameObject.AddComponent<PushBehaviour>();
        Set(push, "_pushForce", 4f);
        Set(push, "_useCustomDecelerationTime", true);
        Set(push, "_decelerationTime", 0.5f);
        bumper.OnTrigger.Register(push.OnTriggerCollision);

        EngineLoop.Run(0.2f);
        var first = _hero.transform.position.x;
        EngineLoop.Run(0.2f);
        var second = _hero.transform.position.x - first;
        // The bumper sits left of the hero and pushes it right; the first 0.2 s must cover more
        // than 1.5 times the next 0.2 s, showing the velocity fades.
        Assert.True(first > 1.5f * second && second > 0f);
        // At 0.55 s the 0.5 s deceleration is over, the state is Normal again and one recovery
        // event has fired.
        EngineLoop.Run(0.15f);
        Assert.Equal(HeroController.HeroState.Normal, _hero.State);
        Assert.Equal(1, recovered);
        var rest = _hero.transform.position;
        EngineLoop.Run(0.2f);
        Assert.Equal(rest, _hero.transform.position);
    }

    [Fact]
    public void CinematicStateMakesTheHeroImmortalAndDeafToInputAndMoveToCinematicWalksIt()
    {
        NewHero();
        _hero.SetState(HeroController.HeroState.Cinematic);
        Assert.Equal(GameLayout.Cinematic, _hero.gameObject.layer);
        // In the cinematic state damage is refused and movement input leaves the hero at the
        // origin.
        Assert.False(Hp.ProcessDamageLogic(DamageInfo.CreateDamageInfo(1)));
        Press("MoveHorizontal");
        EngineLoop.Run(0.5f);
        Release("MoveHorizontal");
        Assert.Equal(Vector3.zero, _hero.transform.position);

        bool arrived = false;
        _hero.MoveToCinematic(new Vector3(-1f, 1f, 0f), () => arrived = true);
        // MoveToCinematic walks the hero to within 0.1 of (-1, 1) and calls back within 2 s.
        Assert.True(EngineLoop.RunUntil(() => arrived, 2f));
        Assert.InRange(Vector2.Distance(_hero.transform.position, new Vector2(-1f, 1f)), 0f, 0.1f);

        _hero.SetState(HeroController.HeroState.Normal);
        Assert.Equal(GameLayout.Hero, _hero.gameObject.layer);
        Assert.True(Hp.ProcessDamageLogic(DamageInfo.CreateDamageInfo(1)));
        // Back in Normal the hero is hittable again: 3 HP drops to 2.
        Assert.Equal(2, Hp.Hp);
    }

    [Fact]
    public void CollectingACapsuleFillsThePowerUpSlotAndUsingItActivatesThePowerUp()
    {
        NewHero();
        // The power-up manager's pivot is set to the hero so power-ups attach to it.
        Set(_hero.PupManager, "_pivot", _hero.transform);
        var bigRacket = EngineLoop.NewPrefab("BigRacket", typeof(PowerUpBigRacket)).GetComponent<PowerUpBigRacket>();
        Set(bigRacket, "_id", "BigRacket");
        Set(bigRacket, "_duration", 1f);
        var capsule = new GameObject("Capsule");
        // The capsule stays inactive while its components and fields are added, so it becomes
        // active with everything in place.
        capsule.SetActive(false);
        capsule.layer = GameLayout.Pickup;
        capsule.transform.position = new Vector3(0.2f, 0f, 0f);
        capsule.AddComponent<BoxCollider2D>();
        capsule.AddComponent<SpriteRenderer>();
        capsule.AddComponent<Animator>();
        var entry = new PowerUpCapsule.PowerUpCapsuleEntry { StateName = "Big", PowerUp = bigRacket };
        Set(Set(capsule.AddComponent<PowerUpCapsule>(), "_type", CollectableType.PowerUp), "_powerUps", new[] { entry });
        capsule.SetActive(true);
        var used = new List<PowerUp>();
        _hero.PupManager.OnPowerupUse.Register(used.Add);

        EngineLoop.Run(0.1f);
        Assert.Same(bigRacket, _hero.PupManager.CurrentPowerUp);
        // The capsule 0.2 units away is collected within 0.1 s, fills the slot and is destroyed.
        Assert.True(capsule == null);

        Press("PowerUp");
        Assert.Null(_hero.PupManager.CurrentPowerUp);
        Assert.Single(used);
        // Using the power-up empties the slot, fires one use event and enlarges the racket to 1.5.
        Assert.Equal(new Vector3(1.5f, 1.5f, 1f), _hero.Racket.transform.localScale);
        EngineLoop.Run(1.1f);
        // After the 1 s duration the racket returns to normal scale.
        Assert.Equal(Vector3.one, _hero.Racket.transform.localScale);
    }

    [Fact]
    public void LevelStatisticsCountTheHerosKillsAndTheDamageItTakes()
    {
        NewHero();
        Enemies();
        var enemy = new GameObject("Enemy");
        enemy.SetActive(false);
        enemy.layer = GameLayout.Ball;
        enemy.transform.position = new Vector3(0.5f, 0f, 0f);
        enemy.AddComponent<Rigidbody2D>().gravityScale = 0f;
        enemy.AddComponent<CircleCollider2D>().radius = 0.2f;
        // With 1 HP, a single strike from the hero kills the enemy.
        Set(enemy.AddComponent<DamageableBehaviour>(), "_maxHp", 1);
        enemy.AddComponent<StrikeBehaviour>().OnStrike.Register(enemy.AddComponent<TakeDamageOnStrikeBehaviour>().OnStrike);
        enemy.AddComponent<EnemyBase>();
        enemy.SetActive(true);

        EngineLoop.Step();
        _hero.Attack();
        EngineLoop.Step();
        // The kill destroys the enemy one frame after the attack and counts one kill with no
        // damage taken yet.
        Assert.True(enemy == null);
        Assert.Equal(1, _hero.LevelStatistics.EnemiesKilled);
        Assert.False(_hero.LevelStatistics.WasDamaged);

        Circle<DamageCircleTrigger>("Shot", Vector3.zero, 0.2f, Mask(GameLayout.Hero));
        EngineLoop.Step();
        Assert.True(_hero.LevelStatistics.WasDamaged);
        // The shot costs one of 3 HP; the statistics take the player id "P1".
        Assert.Equal(2, _hero.LevelStatistics.CurrentHp);
        Assert.Equal("P1", _hero.LevelStatistics.PlayerId);
    }
}
