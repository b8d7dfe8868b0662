/*
 * Tests the rules that gate the hero's actions on its state: a cinematic that must outlast a
 * pending push, freeze, grab and death blocking walking, swinging and dashing, a hit freeing a
 * grab, god mode, and the racket's swing and cooldown limits. NewHero builds the camera, level
 * limits and hero, then steps once. Press sends one player-one action value and steps a frame so
 * the hero reads it.
 */
using Rewired;
using UnityEngine;
using Xunit;
using static HeroLayout;

public class HeroRuleTests : Host
{
    private HeroController _hero;

    private void NewHero()
    {
        GameLayout.MainCamera();
        LevelLimits();
        _hero = GameLayout.HeroObject();
        EngineLoop.Step();
    }

    private static void Press(string action, float value = 1f)
    {
        HostDevice.PressAction(GameInput.Instance.InputP1, action, value);
        EngineLoop.Step();
    }

    [Fact]
    public void APushTakenJustBeforeACinematicDoesNotEndTheCinematic()
    {
        NewHero();
        // The push decelerates over 0.3 s and so ends inside the 0.5 s run; its end must not
        // switch the state or layer back from Cinematic.
        var push = PushInfo.CreatePushInfo(null, 2f, Vector2.left);
        push.SetDecelerationTimeInfo(0.3f);
        _hero.TakePushBehaviour.StopAndPush(push);
        _hero.SetState(HeroController.HeroState.Cinematic);

        EngineLoop.Run(0.5f);
        Assert.Equal(HeroController.HeroState.Cinematic, _hero.State);
        Assert.Equal(GameLayout.Cinematic, _hero.gameObject.layer);
    }

    [Fact]
    public void AFrozenHeroDoesNotWalkAndADeadOrGrabbedHeroNeitherSwingsNorDashes()
    {
        NewHero();
        int dashes = 0;
        _hero.Dash.OnDash.Register(d => dashes++);
        var animator = _hero.Visual.GetComponent<Animator>();

        _hero.SetState(HeroController.HeroState.Freeze);
        Press("MoveHorizontal");
        EngineLoop.Run(0.3f);
        Assert.Equal(Vector3.zero, _hero.transform.position);
        Press("Dash");
        Assert.Equal(0, dashes);
        // Dash is released between tries, so each later Press is a fresh press.
        Press("Dash", 0f);
        _hero.SetState(HeroController.HeroState.Normal);

        var grabber = new GameObject("Grabber").AddComponent<GrabberBehaviour>();
        grabber.TryGrab(_hero.GetComponent<Collider2D>());
        Press("Dash");
        Assert.Equal(0, dashes);
        Press("Dash", 0f);
        grabber.TryRelease();

        // After ForceDie, an attack press sets no Attack flag, a dash press adds no dash, and the
        // input component is off.
        _hero.GetDamageableBehaviour().ForceDie();
        Press("Attack");
        Assert.False(animator.GetBool("Attack"));
        Press("Dash");
        Assert.Equal(0, dashes);
        Assert.False(_hero.UserInput.enabled);
    }

    [Fact]
    public void AHitFreesAGrabbedHeroAndInGodModeHitsLandWithoutCostingHp()
    {
        NewHero();
        var grabber = new GameObject("Grabber").AddComponent<GrabberBehaviour>();
        grabber.TryGrab(_hero.GetComponent<Collider2D>());
        Assert.True(grabber.IsGrabing);
        _hero.GetDamageableBehaviour().ProcessDamageLogic(DamageInfo.CreateDamageInfo(1));
        Assert.False(grabber.IsGrabing);
        // One point of damage frees the grab and leaves 2 HP.
        Assert.Equal(2, _hero.GetDamageableBehaviour().Hp);

        // 1.1 s lets the protection after the last hit run out, so the next hit is not refused for
        // that reason.
        EngineLoop.Run(1.1f);
        ((BoolReactiveScriptable)Get(_hero, "_p1GodModeEnabled")).SetValue(true);
        // In god mode the hit still counts as landed and moves the hero to HeroHurt, but HP stays
        // 2.
        Assert.True(_hero.GetDamageableBehaviour().ProcessDamageLogic(DamageInfo.CreateDamageInfo(1)));
        Assert.Equal(2, _hero.GetDamageableBehaviour().Hp);
        Assert.Equal(GameLayout.HeroHurt, _hero.gameObject.layer);
    }

    [Fact]
    public void ARacketStrikesOnlyOutsideItsSwingAndCooldownAndSkipsBallsWithStrikesOff()
    {
        NewHero();
        // The override puts a struck ball on the Hero layer, as checked below.
        Set(_hero.Racket, "_layerOverride", new StrikeBehaviour.LayerOverride { Override = true, Layer = Mask(GameLayout.Hero) });
        var ball = GameLayout.StrikeableBall(new Vector3(0.5f, 0f, 0f), Vector2.zero);
        var resting = GameLayout.StrikeableBall(new Vector3(0.5f, -0.3f, 0f), Vector2.zero);
        // This ball's behaviour is off for 1 s, so the swing passes it by.
        resting.DisableBehaviour(1f);
        EngineLoop.Step();

        _hero.Attack();
        Assert.Equal(1, ball.StrikeTimes);
        Assert.Equal(GameLayout.Hero, ball.gameObject.layer);
        Assert.Equal(0, resting.StrikeTimes);
        // Zero velocity keeps the ball in reach; attacks during the swing and 0.2 s later, in the
        // cooldown, add no strike.
        ball.Body.velocity = Vector2.zero;
        _hero.Attack();
        EngineLoop.Run(0.2f);
        _hero.Attack();
        Assert.Equal(1, ball.StrikeTimes);

        EngineLoop.Run(0.2f);
        ball.transform.position = new Vector3(0.5f, 0f, 0f);
        // After Clear(true) the ball is back on the Ball layer and no longer from the hero, and
        // the next attack is expected to leave StrikeTimes at 1.
        ball.Clear(true);
        Assert.Equal(GameLayout.Ball, ball.gameObject.layer);
        Assert.False(ball.IsFromHero());
        _hero.Attack();
        Assert.Equal(1, ball.StrikeTimes);
    }
}
