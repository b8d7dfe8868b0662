/*
 * Scene component that loads the current level's missions and relays each observed mission's
 * completed or failed event to its own events. Setup may be called directly; otherwise Start finds
 * the level environment and calls it. OnDisable resets the level's missions.
 */
using UniRx;
using UnityEngine;

public class MissionManager : MonoBehaviour
{
    public CurrentLevelMissions LevelMissions;
    public MissionDataBase MissionDatabase;
    private bool _initialized;

    public MissionDefinitionGameEvent OnMissionCompleted;
    public MissionDefinitionGameEvent OnMissionFailed;

    private void Start()
    {
        if (!_initialized)
        {
            BaseLevelEnvironment env = FindObjectOfType<BaseLevelEnvironment>();
            if (env != null)
            {
                Setup(env.GetBaseLevelData().Infos);
            }
        }
    }

    public void Setup(GameLevelInformation gameLevelInformation)
    {
        // The flag is set first so that Start skips setup when Setup was already called.
        _initialized = true;
        LevelMissions.SetMissions(gameLevelInformation.UID, gameLevelInformation.Missions);

        // Forwarders are registered after PrepareToRun because PrepareToRun clears each mission's
        // event listeners.
        LevelMissions.PrepareToRun();

        // Only the current missions get forwarders, even though every mission in the level was
        // prepared.
        foreach (var mission in LevelMissions.CurrentMissions)
        {
            if (mission.ObserverOnCompleted)
            {
                mission.OnCompleted.Register(
                    definition =>
                    {
                        OnMissionCompleted.Setup(definition);
                        OnMissionCompleted.Trigger();
                    },
                    () => !isActiveAndEnabled
                );
            }
            if (mission.ObserverOnFailed)
            {
                mission.OnFailed.Register(
                    definition =>
                    {
                        OnMissionFailed.Setup(definition);
                        OnMissionFailed.Trigger();
                    },
                    () => !isActiveAndEnabled
                );
            }
        }
    }

    private void OnDisable()
    {
        if (LevelMissions != null)
        {
            LevelMissions.ResetMissions();
        }
    }
}
