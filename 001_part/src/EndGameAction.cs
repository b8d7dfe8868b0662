/*
 * Global event that ends a level: in arcade mode it advances to the next arcade level, otherwise
 * it triggers the configured scene change.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "EndGameAction", menuName = "GlobalEvent/Levels/EndGameAction")]
public class EndGameAction : GlobalEvent
{
    [SerializeField] private ReactiveSavedGame _saveGame;
    [SerializeField] private ChangeSceneAction _targetScene;
    [SerializeField] private ArcadeModeData _arcadeModeData;

    protected override void OnTriggerLogic(object caller)
    {
        ProcessEndGameLogic();
        base.OnTriggerLogic(caller);
    }

    private void ProcessEndGameLogic()
    {
        if (_saveGame.Value.TryGetCurrentStorySave(out StorySave save))
        {
            if (save.ArcadeModeInfo.SessionInfo.InArcadeMode)
            {
                _arcadeModeData.GoToNextLevel();
                // Returning here skips the scene change; with no current story save, the scene
                // change runs.
                return;
            }
        }
        
        _targetScene.SelfTrigger();
    }
}
