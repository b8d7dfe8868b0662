using System.Linq;
using UnityEngine;

/// <summary>
/// Every story level of the game, in map order.
/// </summary>
[CreateAssetMenu(fileName = "LevelDataBase", menuName = "GameLevel/DataBase")]
public class LevelDataBase : CustomScriptableObject
{
    public GameLevelInformation[] Levels;

    public bool TryGetLevelById(string levelUID, out GameLevelInformation levelInformation)
    {
        levelInformation = Levels.FirstOrDefault(x => x.UID == levelUID);
        return levelInformation != null;
    }

    public GameLevelInformation GetFirstLevelInformation()
    {
        return Levels.FirstOrDefault();
    }

    /// <summary>
    /// One orb for each mission that gives orbs, level by level.
    /// </summary>
    public int GetTotalOrbsCount()
    {
        return Levels.Sum(level => level.Missions.Count(mission => mission.GiveOrbs));
    }
}
