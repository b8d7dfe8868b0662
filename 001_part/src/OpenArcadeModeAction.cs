/*
 * Global event that unlocks arcade mode in the current story save once and flags the map to show
 * it, before the base trigger logic runs.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "OpenArcadeModeAction", menuName = "GlobalEvent/ArcadeMode/OpenArcadeModeAction")]
public class OpenArcadeModeAction : GlobalEvent
{
    [SerializeField]
    private ReactiveSavedGame _saveGame;

    protected override void OnTriggerLogic(object caller)
    {
        OpenArcadeMode();
        base.OnTriggerLogic(caller);
    }

    private void OpenArcadeMode()
    {
        if (_saveGame.Value.TryGetCurrentStorySave(out var data))
        {
            // Nothing changes while a session is running or once arcade mode is unlocked, so the
            // first-show flag is set only on the first unlock.
            if (data.ArcadeModeInfo.SessionInfo.InArcadeMode || data.ArcadeModeInfo.Unlocked)
                return;
            data.ArcadeModeInfo.Unlocked = true;
            data.ArcadeModeInfo.MapInformation.FirstShowLevelOnMap = true;
        }
    }
}
