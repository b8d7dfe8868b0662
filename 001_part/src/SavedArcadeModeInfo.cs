using System;

/// <summary>
/// Arcade mode in a story save: unlocked, completed (Platined), its map flags and the current run.
/// </summary>
[Serializable]
public class SavedArcadeModeInfo
{
    public bool Unlocked;
    public bool Platined;
    public MapInformation MapInformation = new MapInformation();
    public SavedArcadeSessionInfo SessionInfo = new SavedArcadeSessionInfo();
}
