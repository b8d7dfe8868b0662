/*
 * Persistent conditions are copied out as UID and Completed pairs and written back by UID, while
 * resets clear either every condition or only the non-persistent ones, so values loaded from a
 * save outlive a new run.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Every GameCondition of the game; takes the persistent ones into and out of the story save.
/// </summary>
[CreateAssetMenu(fileName = "GameConditionDataBase", menuName = "Condition/DataBase")]
public class GameConditionDataBase : CustomScriptableObject
{
    public GameCondition[] Conditions;

    public List<PersistentGameCondition> PersistConditions()
    {
        return Conditions.Where(x => x.Persist)
            .Select(x => new PersistentGameCondition { UID = x.UID, Completed = x.Completed.Value })
            .ToList();
    }

    public void ResetAllConditions()
    {
        foreach (var condition in Conditions)
            condition.ResetCondition();
    }

    public void ResetDontPersistConditions()
    {
        foreach (var condition in Conditions.Where(x => !x.Persist))
            condition.ResetCondition();
    }

    public void UpdatePersistConditions(List<PersistentGameCondition> savedConditions)
    {
        foreach (var saved in savedConditions)
        {
            // A saved UID with no matching persistent condition is skipped, and with duplicate
            // UIDs only the first match is set.
            var condition = Conditions.FirstOrDefault(x => x.Persist && x.UID == saved.UID);
            if (condition != null)
                condition.SetValue(saved.Completed);
        }
    }
}
