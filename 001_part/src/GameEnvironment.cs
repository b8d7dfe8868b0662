using UnityEngine;

/// <summary>
/// State of the running game read by gameplay code: paused while time is stopped, multiplayer
/// while more than one hero is in play.
/// </summary>
public static class GameEnvironment
{
    public static bool Paused => Time.timeScale <= 0f;

    public static bool Multiplayer => Object.FindObjectsOfType<HeroController>().Length > 1;
}
