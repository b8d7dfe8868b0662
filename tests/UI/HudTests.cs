/*
 * Tests the in-game HUD by building the project's level layout, opening a normal or boss level,
 * then driving it with simulated Rewired input, direct damage and timed engine runs. Hero HP bars,
 * power-up slots, join and revive prompts, the boss versus screen and HP bar, the enemy HP bar and
 * the timeline info text are read back through private fields fetched by name or found in the
 * scene. Press and Hit are the shared ways of acting on the level, and Capsule builds a power-up
 * pickup prefab on the spot.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Loader;

public class HudTests : Host
{
    // The game's levels with the HUD as the project holds it; the level (or the boss level) is opened and runs 0.5 s.
    private T Level<T>(bool boss = false, System.Action<LevelLayout.Game> setup = null) where T : Component
    {
        var game = LevelLayout.Build();
        setup?.Invoke(game);
        LevelMediator.CreateLevel(boss ? game.BossLevel : game.Level);
        EngineLoop.Run(0.5f);
        return Object.FindObjectOfType<T>();
    }

    private static void Press(int player, string action)
    {
        // Holds the action down for one engine step so a frame sees the press, then releases it;
        // callers step again when the release has to be handled.
        HostDevice.PressAction(ReInput.players.GetPlayer(player), action);
        EngineLoop.Step();
        HostDevice.ReleaseAction(ReInput.players.GetPlayer(player), action);
    }

    /// <summary>
    /// Deals 1 damage straight through the target's DamageableBehaviour, with no collision
    /// involved.
    /// </summary>
    private static void Hit(Component target) => target.GetComponent<DamageableBehaviour>().ProcessDamageLogic(DamageInfo.CreateDamageInfo(1, target.gameObject));

    private static PowerUpCapsule Capsule(PowerUp powerUp)
    {
        // The capsule sits on the Pickup layer, and its animator holds a Big clip that matches the
        // StateName of its single power-up entry.
        var capsule = EngineLoop.NewPrefab("Capsule", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Animator));
        capsule.layer = GameLayout.Pickup;
        capsule.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "Big" } } };
        Set(capsule.AddComponent<PowerUpCapsule>(), "_type", CollectableType.PowerUp);
        Set(capsule.GetComponent<PowerUpCapsule>(), "_powerUps", new[] { new PowerUpCapsule.PowerUpCapsuleEntry { StateName = "Big", PowerUp = powerUp } });
        return capsule.GetComponent<PowerUpCapsule>();
    }

    [Fact]
    public void EachHeroGetsAFollowingHpBarAndAPowerUpSlotAndTheJoinAndRevivePromptsShow()
    {
        var prompt = Level<HUDPlayer>();
        var hero = Object.FindObjectOfType<PlayerManager>().GetHeroControllerByPlayer(0);
        var bar = Object.FindObjectOfType<HUDHpFollowBehaviour>();
        var hp = bar.GetComponentInChildren<Slider>();
        Assert.Equal(new[] { 3f, 3f }, new[] { hp.maxValue, hp.value });
        Assert.True(((GameObject)Get(prompt, "_dropInGameObject")).activeSelf);
        Assert.True(((AnimatorManager)Get(prompt, "_dropInAndReviveAnimator")).Animator.GetBool("Show"));

        var big = EngineLoop.NewPrefab("Big").AddComponent<PowerUpBigRacket>();
        Set(big, "_id", "Big");
        Set(big, "_duration", 1f);
        Set(big, "_hudSprite", Sprite.Create(null, default, default));
        Set(hero.PupManager, "_pivot", hero.transform);
        // Spawned on the hero, the capsule is collected within 0.05 s, adding a HUD slot that
        // shows the power-up's sprite and a full time slider.
        Object.Instantiate(Capsule(big), hero.transform.position, Quaternion.identity);
        EngineLoop.Run(0.05f);
        var slot = Object.FindObjectOfType<HUDItem>();
        var time = slot.GetComponentInChildren<Slider>();
        Assert.Equal(big.HudSprite, slot.transform.Find("Icon").GetComponent<Image>().sprite);
        Assert.Equal(1f, time.value);
        // With a 1 s duration the time slider is near 0.5 after 0.5 s and reaches 0 by 1.1 s.
        Press(0, "PowerUp");
        EngineLoop.Run(0.5f);
        Assert.InRange(time.value, 0.4f, 0.6f);
        EngineLoop.Run(0.6f);
        Assert.Equal(0f, time.value);

        // Player 1 joining hides the drop-in prompt and adds a second HP bar and a second power-up
        // slot.
        Press(1, "Join");
        EngineLoop.Step();
        Assert.False(((GameObject)Get(prompt, "_dropInGameObject")).activeSelf);
        Assert.Equal(2, Object.FindObjectsOfType<HUDHpFollowBehaviour>().Length);
        Assert.Equal(2, Object.FindObjectsOfType<HUDItem>().Length);
        var partner = Object.FindObjectOfType<PlayerManager>().GetHeroControllerByPlayer(1);
        // Killing the partner and destroying its visual brings up the revive prompt, with the
        // shared prompt animator set to show again.
        partner.GetDamageableBehaviour().ForceDie();
        partner.Visual.DestroyHero();
        EngineLoop.Step();
        Assert.True(((GameObject)Get(prompt, "_p2ReviveGameObject")).activeSelf);
        Assert.True(((AnimatorManager)Get(prompt, "_dropInAndReviveAnimator")).Animator.GetBool("Show"));

        // After one point of damage the bar reads 2 of 3, is fully visible and is anchored at the
        // hero visual's viewport position.
        Hit(hero);
        EngineLoop.Run(0.6f);
        Assert.Equal(2f, hp.value);
        Assert.Equal(1f, bar.GetComponent<CanvasGroup>().alpha);
        Assert.Equal((Vector2)Camera.main.WorldToViewportPoint(hero.Visual.transform.position), bar.GetComponent<RectTransform>().anchorMin);
    }

    [Fact]
    public void AHeroCarryingHpFromTheLastArcadeStageShowsItOutOfHisFullHp()
    {
        Level<HUDPlayer>(setup: game =>
        {
            // Player 1's HP carried in the arcade session is set before the level is created, so
            // the bar starts at 2 out of a maximum of 3.
            game.Save.Value.TryGetCurrentStorySave(out var story);
            story.ArcadeModeInfo.SessionInfo.P1HP = 2;
        });
        var hp = Object.FindObjectOfType<HUDHpFollowBehaviour>().GetComponentInChildren<Slider>();
        Assert.Equal(new[] { 3f, 2f }, new[] { hp.maxValue, hp.value });
    }

    [Fact]
    public void TheBossIsPresentedOnItsVersusScreenThenItsHpBarFollowsItUntilItDies()
    {
        // Gives the versus screen's animator the Open and Close states the test asserts, plus
        // Idle.
        var versus = EngineLoop.NewPrefab("Versus", typeof(RectTransform), typeof(Animator), typeof(BossVersusScreen));
        versus.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController
        {
            animationClips = new[] { new AnimationClip { name = "Idle" }, new AnimationClip { name = "Open" }, new AnimationClip { name = "Close" } }
        };
        // The screen is placed in the first boss's data before the level is built.
        var hud = Level<HUDBoss>(true, game => game.BossLevelData.Bosses[0].BossVersusScreen = versus.GetComponent<BossVersusScreen>());
        var boss = Object.FindObjectOfType<BossManager>().Boss;
        var presented = 0;
        boss.OnFinishApresentation.Register(() => presented++);
        var info = (GameObject)Get(hud, "_bossInfoGroup");
        var hp = (Slider)Get(hud, "_bossLife");
        var screen = hud.GetComponentInChildren<BossVersusScreen>();
        // On opening, the versus screen plays Open, the boss info group is still hidden and the
        // boss name is already written.
        Assert.True(screen.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Open"));
        Assert.False(info.activeSelf);
        Assert.Equal("Boss", ((Text)Get(hud, "_bossName")).text);

        // By 3 s the screen is closing and the info shows, but the presentation has not finished.
        // It finishes once by 5 s, when the screen is inactive and the bar is full at 3.
        EngineLoop.Run(3f);
        Assert.True(screen.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Close"));
        Assert.True(info.activeSelf);
        Assert.Equal(0, presented);
        EngineLoop.Run(2f);
        Assert.False(screen.gameObject.activeSelf);
        Assert.Equal(1, presented);
        Assert.Equal(3f, hp.maxValue);
        Assert.Equal(3f, hp.value, 2);

        // The bar eases to 2 within 2 s of the first hit; two more hits empty it, and the info
        // group hides on the next step.
        Hit(boss.SharedDamageable);
        EngineLoop.Run(2f);
        Assert.Equal(2f, hp.value, 2);
        Hit(boss.SharedDamageable);
        Hit(boss.SharedDamageable);
        EngineLoop.Step();
        Assert.False(info.activeSelf);
    }

    [Fact]
    public void TheBossPresentationStillFinishesWhenTheBossIsHitWhileItRuns()
    {
        var hud = Level<HUDBoss>(true);
        var boss = Object.FindObjectOfType<BossManager>().Boss;
        var presented = 0;
        boss.OnFinishApresentation.Register(() => presented++);
        // A hit during the presentation neither stops it from finishing once nor goes missing from
        // the bar.
        Hit(boss.SharedDamageable);
        EngineLoop.Run(2f);
        Assert.Equal(1, presented);
        Assert.Equal(2f, ((Slider)Get(hud, "_bossLife")).value, 2);
    }

    [Fact]
    public void AnEnemysHpBarAndTheTimelineInfoShowOnDemand()
    {
        var bar = Level<HUDEnemyHp>();
        EngineLoop.Run(0.5f);
        var shooter = Object.FindObjectOfType<EnemyShooter>();
        // The profile's display name is shown upper-cased.
        Set(shooter.Profile, "_fantasyName", "Shooter");
        var show = Asset<ShowHUDEnemyHpAction>();
        show.Setup(shooter);
        show.SelfTrigger();
        var info = (GameObject)Get(bar, "_enemyHpInfoGroup");
        var hp = (Slider)Get(bar, "_lifeSlider");
        Assert.True(info.activeSelf);
        Assert.Equal("SHOOTER", ((Text)Get(bar, "_enemyName")).text);
        // After 2 s the bar has filled to the shooter's 1 HP, so a single hit kills it and hides
        // the info group at once.
        EngineLoop.Run(2f);
        Assert.Equal(1f, hp.maxValue);
        Assert.Equal(1f, hp.value, 2);
        Hit(shooter);
        Assert.False(info.activeSelf);

        var timeline = Object.FindObjectOfType<GameTimeProgressController>();
        // Toggling on shows the current wave and the time to two decimals after a step; toggling
        // off hides the text at once.
        timeline.ToogleShowExecutionsWaveAndTimeInfo();
        EngineLoop.Step();
        var text = Object.FindObjectOfType<HUDGameTimeProgress>().transform.parent.Find("TimelineInfo").GetComponent<Text>();
        Assert.True(text.gameObject.activeSelf);
        Assert.Equal("Wave: TwoShooters\nTime: " + timeline.GetCurrentTime().ToString("0.00"), text.text);
        timeline.ToogleShowExecutionsWaveAndTimeInfo();
        Assert.False(text.gameObject.activeSelf);
    }

    [Fact]
    public void TheEnemyHpBarFollowsOnlyTheLastEnemyShown()
    {
        var bar = Level<HUDEnemyHp>();
        EngineLoop.Run(0.5f);
        var shooters = Object.FindObjectsOfType<EnemyShooter>();
        var show = Asset<ShowHUDEnemyHpAction>();
        foreach (var shooter in shooters)
        {
            show.Setup(shooter);
            show.SelfTrigger();
        }
        // Both shooters are shown in turn and only the first is killed. The bar stays up near
        // full, so it tracks the last one shown.
        Hit(shooters[0]);
        EngineLoop.Run(1f);
        Assert.True(((GameObject)Get(bar, "_enemyHpInfoGroup")).activeSelf);
        Assert.InRange(((Slider)Get(bar, "_lifeSlider")).value, 0.9f, 1f);
    }

    [Fact]
    public void AHitBarHidesWhenItsShowTimeHasPassed()
    {
        GameLayout.MainCamera();
        var bar = new GameObject("Bar", typeof(RectTransform), typeof(CanvasGroup)).AddComponent<HUDHpFollowBehaviour>();
        Set(bar, "_hpSlider", HudLayout.Part<Slider>("Hp", bar.transform));
        bar.Setup(new GameObject("Hero").transform, 5, 5);
        // The bar starts hidden and a HP change shows it. It is still shown at 1.9 s but hidden
        // again by 2.6 s.
        bar.GetComponent<CanvasGroup>().alpha = 0f;
        bar.ChangeHp(4);
        EngineLoop.Run(1.9f);
        Assert.Equal(1f, bar.GetComponent<CanvasGroup>().alpha);
        EngineLoop.Run(0.7f);
        Assert.Equal(0f, bar.GetComponent<CanvasGroup>().alpha);
    }
}
