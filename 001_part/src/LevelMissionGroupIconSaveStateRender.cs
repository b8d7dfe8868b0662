using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One icon per mission of a level, in level order: shown when the save has completed that
/// mission, hidden otherwise; a level never played plays the icons' first-time state.
/// </summary>
public class LevelMissionGroupIconSaveStateRender : MonoBehaviour
{
    [SerializeField] private List<LevelMissionBannerIcon> _icons;

    public void Setup(SavedGameLevel savedGameLevel)
    {
        for (int i = 0; i < _icons.Count; i++)
        {
            _icons[i].SetFistTime(savedGameLevel == null);

            bool completed = savedGameLevel != null && i < savedGameLevel.Missions.Count &&
                             savedGameLevel.Missions[i].Completed;
            if (completed)
                _icons[i].ShowIcon();
            else
                _icons[i].HideIcon();
        }
    }
}
