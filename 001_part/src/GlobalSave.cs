using System.Collections.Generic;

/// <summary>
/// Holds the game's global save data
/// </summary>
[System.Serializable]
public class GlobalSave
{
    /// <summary>
    /// Save the total game played time
    /// </summary>
    public float TotalTimePlayed;
    /// <summary>
    /// Save what levels are open
    /// </summary>
    public List<SaveOpenLevel> OpenLevels = new List<SaveOpenLevel>();
    /// <summary>
    /// Save the game's global analytics
    /// </summary>
    public SaveAnalytics GlobalAnalytics = new SaveAnalytics();
}
