using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a played level's missions, in level order, each in the state kept in the save; banners
/// without a saved mission are hidden.
/// </summary>
public class LevelMissionGroupSaveStateRender : MonoBehaviour
{
    [SerializeField] private MissionDataBase _missionDataBase;
    [SerializeField] private List<LevelMissionBannerStatus> _banners;

    public void Setup(SavedGameLevel savedGameLevel)
    {
        for (int i = 0; i < _banners.Count; i++)
        {
            var savedMission = savedGameLevel != null && i < savedGameLevel.Missions.Count
                ? savedGameLevel.Missions[i]
                : null;
            var mission = savedMission == null ? null : _missionDataBase.FindMissionByUID(savedMission.MissionUID);

            if (mission == null)
            {
                _banners[i].gameObject.SetActive(false);
                continue;
            }

            _banners[i].Setup(mission, false);
            _banners[i].ShowSavedResult(savedMission.Completed);
        }
    }
}
