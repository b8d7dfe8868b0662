/*
 * Checks three level behaviours: which animator controller the result screen puts on its animator,
 * when a kill condition on observed enemies completes, and how the level state flags combine. Each
 * test builds its objects with Make and Asset and writes private fields by name with Set. It then
 * calls the code under test directly, stepping the engine loop only where enemies must run a
 * frame.
 */
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;
using Xunit;
using static Loader;

public class ResultsAndConditionsTests : Host
{
    [Fact]
    public void ResultScreen_ShowsSetClear_OrOnTheLastSetTheCongratulationsOfTheLanguage()
    {
        // The current level starts out with a different asset than this one, so the first check
        // runs on a set that is not the last.
        var last = Asset<GameLevelInformation>();
        var info = LevelLayout.CurrentInfo();
        info.LevelInfos = Asset<GameLevelInformation>();
        var animator = Make<Animator>();
        var (clear, pt, en) = (new RuntimeAnimatorController(), new RuntimeAnimatorController(), new RuntimeAnimatorController());
        var helper = animator.gameObject.AddComponent<ResultScreenHelper>();
        Set(helper, "_lastLevelInformation", last);
        Set(helper, "_currentLevelInfo", info);
        Set(helper, "_setClearAnimator", animator);
        Set(helper, "_setClearAC", clear);
        Set(helper, "_congratulationsPtBrAC", pt);
        Set(helper, "_congratulationsEnUsAC", en);
        // Two of the three checks run with the current level equal to the last one, so the event
        // is expected to fire twice.
        int lastSets = 0;
        helper.OnCompletedLastSet.Register(() => lastSets++);

        helper.CheckResultScreen();
        Assert.Same(clear, animator.runtimeAnimatorController);

        info.LevelInfos = last;
        // Only the language code changes between these checks: "pt-BR" selects the pt controller
        // and "en" selects the en controller.
        LocalizationManager.CurrentLanguageCode = "pt-BR";
        helper.CheckResultScreen();
        Assert.Same(pt, animator.runtimeAnimatorController);
        LocalizationManager.CurrentLanguageCode = "en";
        helper.CheckResultScreen();
        Assert.Same(en, animator.runtimeAnimatorController);
        Assert.Equal(2, lastSets);
    }

    [Fact]
    public void KillCondition_CountsKillsOfTheObservedEnemies_AgainstTheObservedEnemiesCreated()
    {
        Set(Make<EnemyManager>(), "_totalEnemiesKilled", Asset<IntReactiveScriptable>());
        // The condition observes only the id "Shooter". Its target count follows the observed
        // enemies that get created.
        var condition = Asset<ObserverEnemiesKillCondition>(("_observerEnemiesId", new List<string> { "Shooter" }), ("_changeTargetCountWithEnemiesCreated", true));
        condition.Setup();
        var prefab = LevelLayout.ShooterEnemy();
        var enemies = Enumerable.Range(0, 3).Select(i => Object.Instantiate(prefab).GetComponent<EnemyShooter>()).ToList();
        // The third enemy no longer matches the observed id, which gives a target of 2. Killing
        // enemies 0, 2 and 1 in that order makes the count go 1, 1, 2, so the condition completes
        // only on the last kill.
        Set(enemies[2].Profile, "_id", "Other");
        EngineLoop.Step();

        foreach (var enemy in new[] { enemies[0], enemies[2], enemies[1] })
        {
            Assert.False(condition.Completed.Value);
            enemy.GetDamageableBehaviour().ForceDie();
        }
        Assert.True(condition.Completed.Value);
        Assert.Equal(1f, condition.GetProgress());
    }

    [Fact]
    public void LevelStateManager_SwitchesDayAndNight_AndAddsOrRemovesTheAlert()
    {
        var infos = new[] { LevelState.Day, LevelState.Night, LevelState.Alert }.Select(x => Asset<LevelStateInfo>(("LevelState", x))).ToList();
        var manager = Set(Make<LevelStateManager>(), "_levelStateInfos", infos);

        // State changes keep Alert as a separate flag. AddNight swaps Day for Night and keeps the
        // flag, while RemoveAlert followed by AddDay leaves plain Day.
        manager.Setup(LevelState.Day);
        manager.AddAlert();
        Assert.Equal(LevelState.Day | LevelState.Alert, manager.LevelState);
        manager.AddNight();
        Assert.Equal(LevelState.Night | LevelState.Alert, manager.LevelState);
        manager.RemoveAlert();
        manager.AddDay();
        Assert.Equal(LevelState.Day, manager.LevelState);
    }
}
