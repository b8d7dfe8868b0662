/*
 * Runs once before the first scene loads. It sets the frame rate, vsync and cursor, then reads the
 * singleton instance of each core service in a fixed order and logs each one that is found.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public static class GameContextBuilder
{
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void CheckGameContextWasCreated()
    {
        Debug.Log("[Building GameContext]");
        Application.targetFrameRate = 60;
        // Unity ignores targetFrameRate while vsync is on, so vSyncCount must be 0 for the 60 fps
        // target to apply.
        QualitySettings.vSyncCount = 0;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        if (Singleton<CustomErrorTracker>.Instance != null)
            Debug.Log("Create CustomErrorTracker");
        if (Singleton<GameInput>.Instance != null)
            Debug.Log("Create GameInputSystem");
        if (Singleton<GameConditionManager>.Instance != null)
            Debug.Log("Create GameConditionManager");
        if (Singleton<SoundManager>.Instance != null)
            Debug.Log("Create SoundManager");
        if (Singleton<DataService>.Instance != null)
            Debug.Log("Create DataService");
        if (Singleton<AnalyticsService>.Instance != null)
            Debug.Log("Create AnalyticsService");
        if (Singleton<AchievementsService>.Instance != null)
            Debug.Log("Create AchievementsService");
        Debug.Log("[Finish Build GameContext]");
    }
}
