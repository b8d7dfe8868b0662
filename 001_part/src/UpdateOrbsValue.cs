/*
 * Fills the orb counters for one story save. It sets the total from the level database, counts
 * collected orbs from completed missions that give orbs, and then sets the percentage from those
 * two values. A save can be chosen by UID or taken as the current one. If neither is found, an
 * error is logged and no value changes.
 */
using System;

using UnityEngine;

using UnityEngine.UI;
using UniRx;

public class UpdateOrbsValue : GlobalEvent
{
    public IntReactiveScriptable MaxOrbs;
    public IntReactiveScriptable CurrentOrbs;
    public FloatReactiveScriptable CurrentOrbsPercent;
    public MissionDataBase MissionDataBase;
    public ReactiveSavedGame Save;
    public LevelDataBase LevelDataBase;

    public void UpdateOrbsValuesBySaveId(string saveId)
    {
        // Returns the first save whose UID equals the given id.
        var save = Save.Value.Saves.Find(x => x.UID.Equals(saveId));
        if(save == null)
        {
            Debug.LogError("UpdateOrbsValues: Can't find save with id \"" + saveId + "\"");
            return;
        }
        UpdateOrbsValues(save);
    }

    public void UpdateOrbsValuesFromCurrentSave()
    {
        StorySave currentSave = null;
        if (!Save.Value.TryGetCurrentStorySave(out currentSave))
        {
            Debug.LogError("UpdateOrbsValues: Can't load current save infos!");
            return;
        }

        UpdateOrbsValues(currentSave);
    }

    /// <summary>
    /// The order matters: the percentage reads the two counters set just before it.
    /// </summary>
    private void UpdateOrbsValues(StorySave storySave)
    {
        UpdateTotalOrbs();
        UpdateCurrentOrbs(storySave);
        UpdateGamePercent();
    }

    private void UpdateTotalOrbs()
    {
        var totalOrbs = LevelDataBase.GetTotalOrbsCount();
        MaxOrbs.SetValue(totalOrbs);
    }

    private void UpdateCurrentOrbs(StorySave storySave)
    {
        var currentOrbsValue = 0;
        foreach (var level in storySave.SavedLevels)
        {
            foreach (var mission in level.Missions)
            {
                // Missions whose UID is not in the database are skipped and give no orb.
                MissionDefinition missionDefinition = MissionDataBase.FindMissionByUID(mission.MissionUID);
                if (missionDefinition == null)
                    continue;

                // Each completed mission that gives orbs counts as one orb.
                if (missionDefinition.GiveOrbs && mission.Completed)
                    currentOrbsValue += 1;
            }
        }
        
        CurrentOrbs.SetValue(currentOrbsValue);
    }

    private void UpdateGamePercent()
    {        
        float percentValue = 0;
        // With no orbs in the game, the percentage stays 0 instead of dividing by zero. For
        // example, 12 of 40 orbs gives 30.
        if (MaxOrbs.Value > 0)
        {
            percentValue = (float)CurrentOrbs.Value / (float)MaxOrbs.Value * 100f;
        }
        CurrentOrbsPercent.SetValue(percentValue);
    }
}
