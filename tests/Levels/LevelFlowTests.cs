using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelFlowTests : Host
{
    [Fact]
    public void LevelInformation_LoadsItsDataFromItsResourcesPath_SyncAndAsync()
    {
        var data = Loader.Asset<GameLevelData>();
        var info = LevelLayout.LevelInfo("W1/Set2", data);

        Assert.Same(data, info.LoadLevelData());
        // The async load is read back through `ResourceRequest.asset`, so the returned operation
        // must be a `ResourceRequest`.
        var request = (ResourceRequest)info.LoadLevelDataAsync();
        // Fails if the request is not done within one second of simulated frames.
        Assert.True(EngineLoop.RunUntil(() => request.isDone, 1f));
        Assert.Same(data, request.asset);
    }

    [Fact]
    public void CreateLevel_LoadsGameLevel_BuildsAndStartsTheStage_RestartOpensItAgain()
    {
        var game = LevelLayout.Build();
        int starts = 0;
        game.LevelData.OnStartLevel.Register(() => starts++);

        LevelMediator.CreateLevel(game.Level);
        // Half a second lets the scene load and the stage start before anything is checked.
        EngineLoop.Run(0.5f);

        Assert.Equal("GameLevel", SceneManager.GetActiveScene().name);
        Assert.NotNull(Object.FindObjectOfType<GameLevelEnvironment>());
        Assert.Equal(new Vector3(-3f, 0f, 0f), Object.FindObjectOfType<HeroController>().transform.position);
        Assert.Equal("Set1", game.Info.SetNameRSC.Value);
        Assert.Equal(1, starts);

        // A restart raises the start event a second time and must leave exactly one environment,
        // so the old one has to be gone.
        Object.FindObjectOfType<LevelMediator>().RestartLevel();
        EngineLoop.Run(0.5f);
        Assert.Equal(2, starts);
        Assert.Single(Object.FindObjectsOfType<GameLevelEnvironment>());
    }

    [Fact]
    public void NormalStage_PlacesHero_PlaysIntro_RunsTheWaveTimeline_ThenScoresAndFinishes()
    {
        var game = LevelLayout.Build();
        game.LevelData.LevelIntro = LevelLayout.Prefab(new GameObject("Intro")).AddComponent<LevelIntroObject>();
        int spawned = 0, finished = 0;
        game.WaveSpawned.AfterExecute.Register(info => spawned++);
        LevelMediator.CreateLevel(game.Level);
        EngineLoop.Run(0.5f);

        var hero = Object.FindObjectOfType<HeroController>();
        var environment = Object.FindObjectOfType<GameLevelEnvironment>();
        environment.OnFinishLevel.Register(() => finished++);
        // Until the intro object is destroyed, hero input stays off and the timeline has not
        // started.
        Assert.False(hero.UserInput.enabled);
        Assert.False(environment.TimeProgress.IsRunning());

        Object.FindObjectOfType<LevelIntroObject>()._Destroy();
        EngineLoop.Run(2f);
        Assert.True(hero.UserInput.enabled);
        Assert.Equal(1, spawned);
        var enemies = Object.FindObjectsOfType<EnemyShooter>();
        Assert.Equal(2, enemies.Length);
        // One point of damage kills only the first of the two shooters; the other is left alive.
        enemies[0].GetDamageableBehaviour().ProcessDamageLogic(DamageInfo.CreateDamageInfo(1, hero.gameObject));

        // The level still finishes with one shooter alive, so finishing does not wait for every
        // enemy to die.
        Assert.True(EngineLoop.RunUntil(() => finished == 1, 20f));
        Assert.Equal(1, game.Info.TotalEnemiesKilled.Value);
        Assert.Equal(100, game.Info.CurrentFinalScore.Value);
    }

    [Fact]
    public void NormalStage_WhenTheLastHeroDies_PausesTheTimelineAndNeverFinishes()
    {
        var game = LevelLayout.Build();
        int finished = 0;
        game.LevelData.OnFinishLevel.Register(() => finished++);
        LevelMediator.CreateLevel(game.Level);
        EngineLoop.Run(1f);
        var progress = Object.FindObjectOfType<GameTimeProgressController>();
        Assert.True(progress.IsRunning());

        // This is the stage's only hero, so its death is the last one.
        Object.FindObjectOfType<HeroController>().GetDamageableBehaviour().ForceDie();
        // A long run shows the timeline stays paused, rather than the finish just coming later.
        EngineLoop.Run(15f);

        Assert.False(progress.IsRunning());
        Assert.Equal(0, finished);
    }
}
