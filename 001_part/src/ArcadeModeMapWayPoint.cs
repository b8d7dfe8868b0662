/*
 * A map waypoint that fills the shared big level popup with saved arcade-mode data, then shows or
 * closes that popup's UI group.
 */
using UnityEngine;
using UnityEngine.Events;

public class ArcadeModeMapWayPoint :BaseMapWayPoint
{
    public void CreateArcadeLevelPopUp(BigLevelPopup bigLevelPopup, SavedArcadeModeInfo savedArcadeModeInfo)
    {
        bigLevelPopup.SetupArcadeMode(savedArcadeModeInfo);
        bigLevelPopup.UIGroup.Show();
    }

    public void CloseArcadeLevelPopUp(BigLevelPopup bigLevelPopup)
    {
        bigLevelPopup.UIGroup.Close();
    }
}
