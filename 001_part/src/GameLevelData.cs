/*
 * Level data for a timed stage: the background, waves, cinematics and tutorial config whose
 * progress objects the environment schedules.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewGameLevel", menuName = "GameLevel/NewGameLevel")]
public class GameLevelData : BaseLevelData
{
    [Header("Level Configs")]
    public LevelBackground LevelBackground;
    public WaveGroup Waves;
    public CinematicGroup Cinematics;

    [Header("Tutorial Configs")]
    public GameTutorialLevelConfig TutorialLevelConfig;
}
