/*
 * Queues each current mission's completion or failure and shows one status banner per queued
 * mission, one after another. Setup clears the queue and hooks both events of every current
 * mission. Each event appends the definition and starts the display coroutine unless it is already
 * running. The coroutine spawns a banner, waits until that banner's world object is destroyed,
 * then dequeues it and moves on, so events that arrive during a display just join the queue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class HUDMissions : MonoBehaviour
{
    [SerializeField]
    private CurrentLevelMissions _currentLevelMissions;

    [SerializeField]
    private LevelMissionBannerStatus _missionBannerStatusPrefab;

    [SerializeField]
    private Transform _missionBannerStatusParent;

    [SerializeField]
    [ReadOnly]
    private List<MissionDefinition> _missionsToShow = new List<MissionDefinition>();

    [SerializeField]
    [ReadOnly]
    private bool _isShowing;

    public void Setup()
    {
        _isShowing = false;
        _missionsToShow.Clear();

        Debug.Log("Setup HudMissions");

        RegisterOnMissionsEvents();
    }

    private void RegisterOnMissionsEvents()
    {
        for (int i = 0; i < _currentLevelMissions.CurrentMissions.Length; i++)
        {
            MissionDefinition mission = _currentLevelMissions.CurrentMissions[i];

            // The second argument is a condition that turns true once this component is no longer
            // active and enabled.
            mission.OnCompleted.Register(definition =>
            {
                _missionsToShow.Add(definition);

                TryStartShowRoutine();

            }, () => !isActiveAndEnabled);

            mission.OnFailed.Register(definition =>
            {
                _missionsToShow.Add(definition);

                TryStartShowRoutine();

            }, () => !isActiveAndEnabled);
        }
    }

    private void TryStartShowRoutine()
    {
        // _isShowing stops a second coroutine from running over the same queue.
        if (_isShowing)
        {
            return;
        }

        StartCoroutine("ShowMissionRoutine");
    }

    private IEnumerator ShowMissionRoutine()
    {
        _isShowing = true;
        while (_missionsToShow.Count > 0)
        {
            MissionDefinition missionDefinition = _missionsToShow.First();

            LevelMissionBannerStatus missionStatusInstance = Instantiate(_missionBannerStatusPrefab, _missionBannerStatusParent);
            missionStatusInstance.Setup(missionDefinition, false);

            // The flag is local, so each banner gets its own, and the destroy handler's condition
            // also turns true once it is set.
            bool _finishShow = false;

            missionStatusInstance.WorldObject.OnDestroy.Register(o =>
            {
                _finishShow = true;

            }, () => !isActiveAndEnabled || _finishShow);

            yield return new WaitWhile(() => !_finishShow);

            _missionsToShow.Remove(missionDefinition);
        }

        _isShowing = false;
    }
}
