/*
 * Decides what the result screen plays after a set is completed. When the current level is the
 * configured last level, a congratulations animation is played and OnCompletedLastSet fires.
 * Otherwise the standard set-clear animation is played and OnCompletedSet fires.
 */
using UnityEngine;

public class ResultScreenHelper : MonoBehaviour
{
    [SerializeField]
    private GameLevelInformation _lastLevelInformation;
    [SerializeField]
    private CurrentLevelInfo _currentLevelInfo;
    [SerializeField]
    private Animator _setClearAnimator;
    [SerializeField]
    private RuntimeAnimatorController _setClearAC;
    [SerializeField]
    private RuntimeAnimatorController _congratulationsPtBrAC;
    [SerializeField]
    private RuntimeAnimatorController _congratulationsEnUsAC;

    public VoidGameEvent OnCompletedSet;
    public VoidGameEvent OnCompletedLastSet;

    public void CheckResultScreen()
    {
        // Any language code other than exactly "pt-BR" gets the en-US congratulations.
        var isPt = I2.Loc.LocalizationManager.CurrentLanguageCode.Equals("pt-BR");

        // Without both references, the screen falls back to the ordinary set-clear path.
        if(_lastLevelInformation == null || _currentLevelInfo == null)
        {
            _setClearAnimator.runtimeAnimatorController = _setClearAC;

            OnCompletedSet.Trigger();

            return;
        }

        // Levels are compared by UID, not by asset reference.
        if(_currentLevelInfo.LevelInfos.UID == _lastLevelInformation.UID)
        {
            _setClearAnimator.runtimeAnimatorController = isPt ? _congratulationsPtBrAC : _congratulationsEnUsAC;

            OnCompletedLastSet.Trigger();
        }
        else
        {
            _setClearAnimator.runtimeAnimatorController = _setClearAC;

            OnCompletedSet.Trigger();
        }
    }
}
