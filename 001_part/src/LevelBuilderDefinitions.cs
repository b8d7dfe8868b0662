/*
 * Resource folder paths and the scene name shared by the level-loading code. Each folder path ends
 * in a slash so a file path can be appended directly.
 */
using UnityEngine;

public static class LevelBuilderDefinitions
{
    [SerializeField]
    public static string GameLevelsFolder = "Game/GameLevel/";
    [SerializeField]
    public static string BGsFolder = "Game/Background/";
    [SerializeField]
    public static string GameScene = "GameLevel";
    [SerializeField]
    public static string ManagersFolder = "Game/Manager/";
    [SerializeField]
    public static string LoaderPath = "Loader/GameLoader";
    [SerializeField]
    public static string ScreensFolder = "Screen/InGame/";
}
