/*
 * Turns saved mission completions into achievement triggers. When the current level's missions
 * report a completed mission, the achievement key is looked up per level and then per mission in
 * the inspector table. It is then fired through one shared achievements event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelMissionAchievementHelper : MonoBehaviour
{
    [Serializable]
    private struct LevelMissionAchievementLevelConfig
    {
        public GameLevelInformation GameLevelInformation;
        public List<LevelMissionAchievementMissionsConfig> MissionsConfigs;
    }

    [Serializable]
    private struct LevelMissionAchievementMissionsConfig
    {
        public MissionDefinition MissionDefinition;
        public string AchievementKey;
    }

    [SerializeField] private CurrentLevelInfo _currentLevelInfo = default;
    [SerializeField] private AchievementsEvent _genericMissionAchievementsEvent = default;
    [SerializeField] private List<LevelMissionAchievementLevelConfig> _configs = default;

    private void Start()
    {
        // With no achievements service the component disables itself and never subscribes.
        if (AchievementsService.Instance == null)
        {
            enabled = false;
            return;
        }

        // The second argument becomes true once this component is disabled or inactive.
        _currentLevelInfo.Missions.OnSaveMissionCompleted
            .Register(SetLevelMissionAchievement, () => !isActiveAndEnabled);
    }

    public void SetLevelMissionAchievement(MissionDefinition missionDefinition)
    {
        if (!TryGetAchievementKey(missionDefinition, out string achievementKey))
        {
            return;
        }

        // The key must be set before SelfTrigger, since the same event asset is reused for every
        // mission.
        _genericMissionAchievementsEvent.SetKey(achievementKey);
        _genericMissionAchievementsEvent.SelfTrigger();
    }

    private bool TryGetAchievementKey(MissionDefinition missionDefinition, out string achievementKey)
    {
        achievementKey = "";

        if (missionDefinition == null || !missionDefinition.Completed())
        {
            return false;
        }

        // Only the first config matching the current level is searched, so duplicate level entries
        // after it are ignored; the same holds for duplicate missions below.
        var configsIndex = _configs.FindIndex(x => x.GameLevelInformation.Equals(_currentLevelInfo.LevelInfos));
        if (configsIndex < 0)
        {
            return false;
        }
        
        var filterMissionConfigIndex =
            _configs[configsIndex].MissionsConfigs.FindIndex(x => x.MissionDefinition.Equals(missionDefinition));
        if (filterMissionConfigIndex < 0)
        {
            return false;
        }

        achievementKey = _configs[configsIndex].MissionsConfigs[filterMissionConfigIndex].AchievementKey;

        return true;
    }
}
