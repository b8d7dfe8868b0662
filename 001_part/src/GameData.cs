/*
 * Serializable root of the persisted game: global data, the list of story saves and timestamps,
 * plus a runtime-only current selection. SetCurrentSave selects a save and pushes its character
 * choice and saved conditions into DataService. The update methods forward level progress to the
 * selected save and do nothing when none is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class GameData
{
    /// <summary>
    /// Marked NonSerialized, so it is not part of the saved data and has to be chosen again with
    /// SetCurrentSave after a load.
    /// </summary>
    [NonSerialized] private StorySave _currentSelectedSave;
    [NonSerialized] public float LastSaveOrLoadTime;

    public DateTime CreatedAt;
    public DateTime LastSaved;
    public string LastDevicePlayedId;


    public GlobalSave GlobalData = new GlobalSave();

    public List<StorySave> Saves = new List<StorySave>();


    public static GameData BuildNewGameData()
    {
        var gameData = new GameData();
        return gameData;
    }


    //=========================== Manipulation

    public bool TryGetCurrentStorySave(out StorySave storyModeSave)
    {
        storyModeSave = _currentSelectedSave;
        return _currentSelectedSave != null;
    }

    public void SetCurrentSave(StorySave save)
    {
        // Restarts the play-time baseline that DataService.SaveGameData subtracts from; a null
        // save also clears the selection.
        LastSaveOrLoadTime = Time.realtimeSinceStartup;
        _currentSelectedSave = save;
        if (save != null && DataService.Initialized)
        {
            // A value of -1 leaves Player1WithRb unchanged; 0 sets it true and any other index
            // sets it false.
            if (_currentSelectedSave.Player1Infos.CurrentCharacter != -1)
            {
                DataService.Instance.Save.Player1WithRb.SetValue(_currentSelectedSave.Player1Infos.CurrentCharacter == 0);
            }

            if (save.CurrentCondition != null)
            {
                // Conditions are reset and then updated from the save; a null CurrentCondition
                // leaves them as they are.
                DataService.TryResetAllConditions();
                DataService.TryUpdateConditions(save.CurrentCondition);
            }
        }
    }

    public void UpdatePlayerCurrentInfos(CurrentLevelInfo currentInfos, MissionDataBase missionDataBase,
        LevelDataBase levelDataBase)
    {
        if (!TryGetCurrentStorySave(out var storyModeSave)) return;

        storyModeSave.ProcessUpdatePlayerCurrentLevelInfos(currentInfos, missionDataBase, levelDataBase);
    }

    public void UpdateCurrenteLevelCompleteInfos(CurrentLevelInfo currentInfos, MissionDataBase missionDataBase,
        LevelDataBase levelDataBase)
    {
        if (!TryGetCurrentStorySave(out var storyModeSave)) return;

        storyModeSave.ProcessUpdateCurrenteLevelCompleteInfos(currentInfos, missionDataBase, levelDataBase);
    }

    public void ForceInitializeCurrentSelected()
    {
        // Selects the first save, or none when Saves is empty, applying its character and conditions.
        SetCurrentSave(Saves.FirstOrDefault());
    }
    
    public void TryFixSaves(string lastLevelUID)
    {
        foreach (var save in Saves)
        {
            save.TryFixSave(lastLevelUID);
        }
    }
}
