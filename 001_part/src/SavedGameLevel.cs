using System;
using System.Collections.Generic;

/// <summary>
/// A level the story save has played: best score, missions in level order, and Platinum once every
/// mission is completed.
/// </summary>
[Serializable]
public class SavedGameLevel
{
    public string LevelUID;
    public bool Platinum;
    public long LevelScore;
    public List<SavedMission> Missions = new List<SavedMission>();
}
