/*
 * Runs an arcade session over an ordered list of levels and keeps its progress in the current
 * story save's arcade session info. StartArcadeMode resets the session, marks it active and builds
 * the first level. Each GoToNextLevel call advances one level until the list runs out, then raises
 * the one- or two-player completion event and exits. ExitArcadeMode clears the session and drops
 * the save reference before it changes scene, so a new session needs StartArcadeMode again.
 * Enabling or disabling the asset also resets the session.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ArcadeModeData", menuName = "GameLevel/ArcadeMode")]
public class ArcadeModeData : CustomScriptableObject
{
    [SerializeField]
    private ChangeSceneAction _goToSceneOnExit;
    [SerializeField]
    private List<GameLevelInformation> _arcadeModeLevels;
    [SerializeField]
    private ReactiveSavedGame _save;
    [SerializeField]
    private int _initialLevel = 1;

    private StorySave _currentSave;

    public VoidGameEvent OnStartArcadeModeSplash;
    public VoidGameEvent OnStartArcadeMode;
    public VoidGameEvent OnCompleteArcadeMode;
    public VoidGameEvent OnCompleteArcadeModeTwoPlayers;
    public VoidGameEvent OnExitArcadeMode;

    #region Default Mode

    public void StartArcadeModeSplash()
    {
        OnStartArcadeModeSplash.Trigger();
    }

    [InspectorButton]
    public void StartArcadeMode()
    {
        if (_save == null || _save.Value == null)
            return;

        if (!_save.Value.TryGetCurrentStorySave(out _currentSave))
            return;

        _currentSave.ArcadeModeInfo.SessionInfo.Reset();
        _currentSave.ArcadeModeInfo.SessionInfo.InArcadeMode = true;
        _currentSave.ArcadeModeInfo.SessionInfo.CurrentLevel = _initialLevel;
        // LastLevel is true only while the session is on the final entry. With 5 levels and a
        // start of 1 it stays false until CurrentLevel reaches 5.
        _currentSave.ArcadeModeInfo.SessionInfo.LastLevel = _currentSave.ArcadeModeInfo.SessionInfo.CurrentLevel == _arcadeModeLevels.Count;

        OnStartArcadeMode.Trigger();
        LevelMediator.CreateLevel(_arcadeModeLevels[_initialLevel - 1]);
    }

    public void GoToNextLevel()
    {
        // Needs _currentSave to have been set by StartArcadeMode or OnEnable. With 5 levels, the
        // call that moves CurrentLevel from 5 to 6 passes the count, so it ends the session
        // instead of building a level.
        _currentSave.ArcadeModeInfo.SessionInfo.CurrentLevel++;
        _currentSave.ArcadeModeInfo.SessionInfo.LastLevel = _currentSave.ArcadeModeInfo.SessionInfo.CurrentLevel == _arcadeModeLevels.Count;

        if (_currentSave.ArcadeModeInfo.SessionInfo.CurrentLevel > _arcadeModeLevels.Count)
        {
            if (_currentSave.HaveTwoPlayer)
                OnCompleteArcadeModeTwoPlayers.Trigger();
            else
                OnCompleteArcadeMode.Trigger();
            ExitArcadeMode();
        }
        else
            LevelMediator.CreateLevel(_arcadeModeLevels[_currentSave.ArcadeModeInfo.SessionInfo.CurrentLevel - 1]);
    }

    public void ExitArcadeMode()
    {
        OnExitArcadeMode.Trigger();
        _currentSave.ArcadeModeInfo.SessionInfo.Reset();
        _currentSave = null;
        _goToSceneOnExit.SelfTrigger();
    }

    #endregion

    #region State

    private void OnEnable()
    {
        if (_save == null || _save.Value == null)
            return;

        if (!_save.Value.TryGetCurrentStorySave(out _currentSave))
            return;

        _currentSave.ArcadeModeInfo.SessionInfo.Reset();
    }

    private void OnDisable()
    {
        if (_save == null || _save.Value == null)
            return;

        if (!_save.Value.TryGetCurrentStorySave(out _currentSave))
            return;

        _currentSave.ArcadeModeInfo.SessionInfo.Reset();
    }

    #endregion
}
