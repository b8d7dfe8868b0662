using System;

/// <summary>
/// A mission of a played level and whether the save has completed it.
/// </summary>
[Serializable]
public class SavedMission
{
    public string MissionUID;
    public bool Completed;
}
