using UnityEngine.SceneManagement;

/// <summary>
/// Every scene change of the game goes through here.
/// </summary>
public static class SceneTransitionManager
{
    /// <summary>
    /// Async loads in the background and swaps when ready; otherwise the scene loads at the end of
    /// the frame. The transition names a screen effect that no code draws, so it is not read.
    /// </summary>
    public static void LoadScene(bool async, string sceneName, string transition = "default")
    {
        if (async)
            SceneManager.LoadSceneAsync(sceneName);
        else
            SceneManager.LoadScene(sceneName);
    }
}
