/*
 * Describes one level for menus and progression and locates its level data in Resources.
 * LoadLevelData loads the asset once and keeps it. LoadLevelDataAsync starts a separate load that
 * does not fill that cache.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GameLevelInformation", menuName = "GameLevel/NewGameLevelInformation")]
public class GameLevelInformation : CustomScriptableObjectWithUID
{
    [Header("Level Display Infos")]
    public string SetNameKey;
    public string WorldName;
    public Sprite SetBanner;
    public Sprite WorldBanner;

    [Header("Level Missions")]
    public MissionDefinition[] Missions;

    [Header("Next Level Info")]
    public GameLevelInformation NextLevelInfos;

    [ReadOnly][Header("Automatic Data")]
    public string LevelDataPath;

    private BaseLevelData _cacheLevelData;

    public VoidGameEvent OnSucessLevel = new VoidGameEvent();

    public BaseLevelData LoadLevelData()
    {
        if (_cacheLevelData != null)
            return _cacheLevelData;

        // The path is GameLevelsFolder followed by LevelDataPath. A null result is not kept, so a
        // later call tries the load again.
        _cacheLevelData = Resources.Load<BaseLevelData>(LevelBuilderDefinitions.GameLevelsFolder + LevelDataPath);
        return _cacheLevelData;
    }

    public AsyncOperation LoadLevelDataAsync()
    {
        return Resources.LoadAsync<BaseLevelData>(LevelBuilderDefinitions.GameLevelsFolder + LevelDataPath);
    }
}
