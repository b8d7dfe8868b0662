using UnityEngine;

/// <summary>
/// Mission banner that ends in the completed or lost state; the HUD waits on its WorldObject's
/// destroy, and the level popup shows it with the state kept in the save.
/// </summary>
public class LevelMissionBannerStatus : LevelMissionBannerAllStates
{
    [SerializeField] private WorldObject _worldObject;

    public WorldObject WorldObject => _worldObject;

    public void ShowSavedResult(bool completed)
    {
        if (completed)
            LoadCompletedState();
        else
            LoadLostState();
    }
}
