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
}
