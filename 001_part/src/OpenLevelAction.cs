/*
 * Global event that, before the base trigger logic, asks the current story save to open
 * _levelToOpen. With no level set it logs an error, and with no selected save it does nothing.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "OpenLevelAction", menuName = "GlobalEvent/Levels/OpenLevelAction")]
public class OpenLevelAction : GlobalEvent
{
    [SerializeField] private ReactiveSavedGame _saveGame;
    [SerializeField] private GameLevelInformation _levelToOpen;

    protected override void OnTriggerLogic(object caller)
    {
        TryOpenLevel();
        base.OnTriggerLogic(caller);
    }

    private void TryOpenLevel()
    {
        if (_levelToOpen == null)
        {
            Debug.LogError("Cannot process OpenLevelAction because _levelToOpen is Null!");
            return;
        }

        if (_saveGame.Value.TryGetCurrentStorySave(out StorySave save))
        {
            save.ProcessOpenLevelProgressLogic(_levelToOpen);
        }
    }
}
