using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

/// <summary>
/// One story-mode slot: players and buddies, opened levels and buddies, played levels with their
/// missions, arcade mode, saved conditions and play time. Written to disk inside GameData.
/// </summary>
[Serializable]
public class StorySave
{
    public string UID;
    public string SaveName;
    public float GetTotalPlayedTime;

    public SavedPlayerInfo Player1Infos = new SavedPlayerInfo();
    public SavedPlayerInfo Player2Infos = new SavedPlayerInfo();
    public bool HaveTwoPlayer;

    public bool PlatinumPlayer;
    public bool WatchedTrueEnd;
    public bool WatchedFakeEnd;

    public SaveOpenLevel LastOpenedLevel = new SaveOpenLevel();
    public List<SavedGameLevel> SavedLevels = new List<SavedGameLevel>();
    public List<SaveOpenBuddy> OpenBuddies = new List<SaveOpenBuddy>();
    public SavedArcadeModeInfo ArcadeModeInfo = new SavedArcadeModeInfo();

    public List<PersistentGameCondition> CurrentCondition = new List<PersistentGameCondition>();

    /// <summary>
    /// A save becomes valid once player 1 has chosen a character.
    /// </summary>
    [JsonIgnore]
    public bool ValidSave => Player1Infos.CurrentCharacter != -1;

    public static StorySave Build(string saveName, GameLevelInformation firstLevel)
    {
        var save = new StorySave
        {
            UID = Guid.NewGuid().ToString(),
            SaveName = saveName
        };
        save.Player1Infos.PlayerId = "P1";
        save.Player2Infos.PlayerId = "P2";
        save.ProcessOpenLevelProgressLogic(firstLevel);
        return save;
    }

    //=========================== Buddies

    public bool BuddyIsOpen(string buddyId)
    {
        return OpenBuddies.Exists(x => string.Equals(x.BuddyUID, buddyId, StringComparison.InvariantCultureIgnoreCase));
    }

    public void AddOpenBuddy(string buddyId)
    {
        if (BuddyIsOpen(buddyId))
            return;

        OpenBuddies.Add(new SaveOpenBuddy { BuddyUID = buddyId, MapInformation = new MapInformation() });
    }

    public void ChangePlayerBuddy(bool player1, string buddyId)
    {
        (player1 ? Player1Infos : Player2Infos).Buddy.BuddyUID = buddyId;
    }

    public SavedBuddy GetSavedBuddyByPlayerId(string playerId)
    {
        if (Player1Infos.PlayerId == playerId)
            return Player1Infos.Buddy;
        if (Player2Infos.PlayerId == playerId)
            return Player2Infos.Buddy;
        return null;
    }

    //=========================== Levels

    /// <summary>
    /// Makes the level the last opened one, flagged for its first showing on the map. A level
    /// already opened or played is left as it is.
    /// </summary>
    public void ProcessOpenLevelProgressLogic(GameLevelInformation level)
    {
        if (LastOpenedLevel.LevelUID == level.UID || SavedLevels.Exists(x => x.LevelUID == level.UID))
            return;

        LastOpenedLevel = new SaveOpenLevel
        {
            LevelUID = level.UID,
            MapInformation = new MapInformation { FirstShowLevelOnMap = true }
        };
    }

    /// <summary>
    /// Keeps what the players carry between stages: in arcade mode the score and each player's
    /// HP, in story mode the missions done in a level the save has already played.
    /// </summary>
    public void ProcessUpdatePlayerCurrentLevelInfos(CurrentLevelInfo currentInfos, MissionDataBase missionDataBase,
        LevelDataBase levelDataBase)
    {
        var session = ArcadeModeInfo.SessionInfo;
        if (session.InArcadeMode)
        {
            session.CurrentScore = currentInfos.CurrentScore.Value;
            session.P1HP = GetPlayerHp(currentInfos, "P1", session.P1HP);
            session.P2HP = GetPlayerHp(currentInfos, "P2", session.P2HP);
            return;
        }

        var savedLevel = SavedLevels.Find(x => x.LevelUID == currentInfos.LevelInfos.UID);
        if (savedLevel != null)
            UpdateSavedLevel(savedLevel, currentInfos, levelDataBase);
    }

    /// <summary>
    /// The current level was completed: it joins the played levels with its best score and
    /// missions. Completing the last arcade stage completes arcade mode.
    /// </summary>
    public void ProcessUpdateCurrenteLevelCompleteInfos(CurrentLevelInfo currentInfos, MissionDataBase missionDataBase,
        LevelDataBase levelDataBase)
    {
        if (ArcadeModeInfo.SessionInfo.InArcadeMode)
        {
            if (ArcadeModeInfo.SessionInfo.LastLevel)
                ArcadeModeInfo.Platined = true;
            return;
        }

        var levelUID = currentInfos.LevelInfos.UID;
        var savedLevel = SavedLevels.Find(x => x.LevelUID == levelUID);
        if (savedLevel == null)
        {
            savedLevel = new SavedGameLevel { LevelUID = levelUID };
            SavedLevels.Add(savedLevel);
        }

        savedLevel.LevelScore = Math.Max(savedLevel.LevelScore, currentInfos.CurrentFinalScore.Value);
        UpdateSavedLevel(savedLevel, currentInfos, levelDataBase);
    }

    /// <summary>
    /// Records the missions of this run, raising OnSaveMissionCompleted for each one the save
    /// completes for the first time, then the level's and the player's platinum.
    /// </summary>
    private void UpdateSavedLevel(SavedGameLevel savedLevel, CurrentLevelInfo currentInfos, LevelDataBase levelDataBase)
    {
        var levelMissions = currentInfos.Missions;
        foreach (var mission in levelMissions.CurrentMissions)
        {
            var savedMission = savedLevel.Missions.Find(x => x.MissionUID == mission.UID);
            if (savedMission == null)
            {
                savedMission = new SavedMission { MissionUID = mission.UID };
                savedLevel.Missions.Add(savedMission);
            }

            if (savedMission.Completed || !mission.Completed())
                continue;

            savedMission.Completed = true;
            levelMissions.OnSaveMissionCompleted.Setup(mission);
            levelMissions.OnSaveMissionCompleted.Trigger();
        }

        savedLevel.Platinum = currentInfos.LevelInfos.Missions
            .All(m => savedLevel.Missions.Exists(x => x.MissionUID == m.UID && x.Completed));
        PlatinumPlayer = levelDataBase.Levels
            .All(l => SavedLevels.Exists(x => x.LevelUID == l.UID && x.Platinum));
    }

    private static int GetPlayerHp(CurrentLevelInfo currentInfos, string playerId, int currentHp)
    {
        if (currentInfos.RacketBoyStatistics.PlayerId == playerId)
            return currentInfos.RacketBoyStatistics.CurrentHp;
        if (currentInfos.RacketGirlStatistics.PlayerId == playerId)
            return currentInfos.RacketGirlStatistics.CurrentHp;
        return currentHp;
    }

    /// <summary>
    /// A save that has played the last level has seen the ending, also when it was written before
    /// the ending flag was kept.
    /// </summary>
    public void TryFixSave(string lastLevelUID)
    {
        if (SavedLevels.Exists(x => x.LevelUID == lastLevelUID))
            WatchedFakeEnd = true;
    }
}
