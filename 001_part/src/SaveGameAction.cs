/*
 * A save event asset. When triggered, it copies the current level's player infos into the saved
 * game and starts a save, then runs the base trigger. The callback only logs and ignores the
 * result. The level-complete infos are updated only when `UpdateCurrenteLevelCompleteInfos` is
 * called on its own.
 */
using UnityEngine;

using Debug = UnityEngine.Debug;

[CreateAssetMenu(fileName = "SaveGameAction", menuName = "CustomScriptables/ReactiveType/SaveGameAction")]
public class SaveGameAction : GlobalEvent
{
    [SerializeField]
    private ReactiveSavedGame _saveGame;
    [SerializeField]
    private CurrentLevelInfo _currentInfos;
    [SerializeField]
    private MissionDataBase _missionDataBase;
    [SerializeField]
    private LevelDataBase _levelDataBase;

    public void UpdateCurrenteLevelCompleteInfos()
    {
        _saveGame.Value.UpdateCurrenteLevelCompleteInfos(_currentInfos, _missionDataBase, _levelDataBase);
    }

    protected override void OnTriggerLogic(object caller)
    {
        _saveGame.Value.UpdatePlayerCurrentInfos(_currentInfos, _missionDataBase, _levelDataBase);
        DataService.SaveGameData(delegate (DataResult<GameData> result)
        {
            Debug.Log("[Game Saved by SaveGameAction]");
        });
        
        // The base trigger runs after the save has been started, not after it finishes.
        base.OnTriggerLogic(caller);
    }
}
