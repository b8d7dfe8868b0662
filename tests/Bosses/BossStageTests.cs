/*
 * End-to-end test of a boss level opened through LevelMediator, covering the versus screen's Open
 * and Close animations, the boss starting and moving, and the level finishing once the boss is
 * killed by the hero.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BossStageTests : Host
{
    [Fact]
    public void BossLevel_OpenedThroughTheMediator_PresentsAndStartsItsBoss_AndFinishesWhenTheBossIsGone()
    {
        var game = LevelLayout.Build();
        // A versus-screen prefab whose Animator has Idle, Open and Close clips, attached to the
        // level's first boss entry.
        var versus = LevelLayout.Prefab(new GameObject("Versus", typeof(RectTransform)));
        versus.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController
        {
            animationClips = new[] { new AnimationClip { name = "Idle" }, new AnimationClip { name = "Open" }, new AnimationClip { name = "Close" } }
        };
        game.BossLevelData.Bosses[0].BossVersusScreen = versus.AddComponent<BossVersusScreen>();
        int finished = 0;
        BossEnemy started = null;
        game.BossLevelData.OnFinishLevel.Register(() => finished++);
        LevelMediator.CreateLevel(game.BossLevel);
        EngineLoop.Run(0.3f);

        var bosses = Object.FindObjectOfType<BossLevelEnvironment>().BossManager;
        var boss = bosses.Boss;
        boss.OnBossStart.Register(x => started = x);
        Assert.Equal("Boss", GameObject.Find("BossName").GetComponent<Text>().text);
        var screen = Object.FindObjectOfType<BossVersusScreen>().GetComponent<Animator>();
        Assert.True(screen.GetCurrentAnimatorStateInfo(0).IsName("Open"));
        EngineLoop.Run(3f);
        Assert.True(screen.GetCurrentAnimatorStateInfo(0).IsName("Close"));
        // The boss does not start while the versus screen is closing; it starts within the next
        // 2.5 s, once the screen has been hidden.
        Assert.Null(started);
        Assert.True(EngineLoop.RunUntil(() => started == boss, 2.5f));
        Assert.False(screen.gameObject.activeSelf);
        var from = boss.transform.position;
        EngineLoop.Run(0.5f);
        Assert.NotEqual(from, boss.transform.position);

        var hero = Object.FindObjectOfType<HeroController>();
        // Three damage points credited to the hero are enough to kill this boss; the level must
        // then finish exactly once.
        boss.GetComponentInChildren<BossBodyPiece>().GetComponent<DamageableBehaviour>().ProcessDamageLogic(DamageInfo.CreateDamageInfo(3, hero.gameObject));
        Assert.True(EngineLoop.RunUntil(() => finished == 1, 1f));
        Assert.Null(bosses.Boss);
        // When the level ends, the hero's input is disabled.
        Assert.False(hero.UserInput.enabled);
    }
}
