using UnityEngine;
using UniRx;

public partial class LevelBuilder : Singleton<LevelBuilder>
{
    [SerializeField]
    private GameLevelEnvironment _defaultLevelEnvironment;
    [SerializeField]
    private GameLevelEnvironment _arcadeLevelEnvironment;
    [SerializeField]
    private BossLevelEnvironment _defaultBossEnvironment;
    [SerializeField]
    private BossLevelEnvironment _arcadeBossEnvironment;
    [SerializeField]
    private CurrentLevelInfo _currentInfos;

    [SerializeField]
    protected ReactiveSavedGame _save;
    protected StorySave _currentSave;

    /// <summary>
    /// Loads the level data in sync and builds it as a boss stage when the asset is BossLevelData,
    /// otherwise as a normal stage.
    /// </summary>
    public static BaseLevelEnvironment BuildStage(GameLevelInformation levelInformation, int players)
    {
        var data = levelInformation.LoadLevelData();
        return BuildStage(levelInformation, data, players, data is BossLevelData);
    }

    /// <summary>
    /// Builds from the arcade or the default environment of the stage kind, as the current save is
    /// in arcade mode or not, and points the current level info at this level. Gives null when
    /// there is no level data.
    /// </summary>
    public static BaseLevelEnvironment BuildStage(GameLevelInformation levelInformation, BaseLevelData data, int players, bool isBoss)
    {
        if (data == null)
            return null;

        var builder = Instance;
        bool inArcadeMode = builder._save.Value.TryGetCurrentStorySave(out builder._currentSave)
            && builder._currentSave.ArcadeModeInfo.SessionInfo.InArcadeMode;

        BaseLevelEnvironment prefab;
        if (isBoss)
            prefab = inArcadeMode ? builder._arcadeBossEnvironment : builder._defaultBossEnvironment;
        else
            prefab = inArcadeMode ? builder._arcadeLevelEnvironment : builder._defaultLevelEnvironment;

        // The values are reset first, as the environment's managers start writing them while it
        // builds.
        builder._currentInfos.LevelInfos = levelInformation;
        builder._currentInfos.ResetValues();
        builder._currentInfos.SetNameRSC.SetValue(levelInformation.SetNameKey);
        builder._currentInfos.WorldNameRSC.SetValue(levelInformation.WorldName);

        var environment = Instantiate(prefab);
        environment.Setup(data, players);
        environment.Build();
        return environment;
    }
}
