/*
 * Asset that holds a level's full mission list and the subset now in play, which SetMissions picks
 * from the story save. PrepareToRun then arms each mission and ResetMissions undoes that, so
 * SetMissions has to run first.
 */
using System;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "CurrentLevelMissions", menuName = "Missions/CurrentLevelMissions")]
public class CurrentLevelMissions : CustomScriptableObject
{
    [SerializeField] private MissionDefinition[] _currentMissions;
    [SerializeField] private MissionDefinition[] _allMissionsFromLevel;

    public MissionDefinition[] CurrentMissions => _currentMissions;
    public MissionDefinition[] AllMissionsFromLevel => _allMissionsFromLevel;

    [SerializeField]
    private ReactiveSavedGame _save;

    public MissionDefinitionGameEvent OnSaveMissionCompleted;

    public void SetMissions(string levelUID, MissionDefinition[] missions)
    {
        // Without a loaded save nothing changes, so the arrays from a previous level stay in
        // place.
        if (_save == null || _save.Value == null)
        {
            return;
        }

        _save.Value.TryGetCurrentStorySave(out StorySave storySave);

        // When the story save is null, both arrays keep their previous contents.
        if (storySave != null)
        {
            _allMissionsFromLevel = missions.ToArray();
            // Arcade runs no missions, though MissionManager.Start sets them up there too. A level
            // that has been played before exposes all its missions. A new level exposes only the
            // first one, and an empty missions array throws here.
            if (storySave.ArcadeModeInfo.SessionInfo.InArcadeMode)
            {
                _currentMissions = new MissionDefinition[0];
            }
            else if (storySave.SavedLevels.Exists(x => x.LevelUID.Equals(levelUID)))
            {
                _currentMissions = missions.ToArray();
            }
            else
            {
                _currentMissions = new[] {missions[0]};
            }
        }
    }

    public void PrepareToRun()
    {
        // Only the first CurrentMissions.Length entries get observer logic. This matches because
        // SetMissions builds the current set as none, the first, or all of the list. Example:
        // three missions on a new level give a length of 1, so only mission 0 observes.
        for (var i = 0; i < _allMissionsFromLevel.Length; i++)
        {
            var mission = _allMissionsFromLevel[i];
            mission.PrepareToRun(i < _currentMissions.Length);
        }
    }

    public void ResetMissions()
    {
        foreach (var mission in _allMissionsFromLevel)
        {
            mission.ResetMission();
        }
        // Listeners on the saved-mission event are dropped along with each mission's
        // subscriptions.
        OnSaveMissionCompleted.ClearAllEvents();
    }
}
