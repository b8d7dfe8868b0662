/*
 * Shows a locked level's orb requirement and plays its open and unlock animations, raising events
 * at set moments. Setup stores the required orb count, writes "current/required" into the text and
 * opens the popup, with the RB flag read from a shared reactive bool. CanBeUnlocked compares the
 * shared orb value against the stored requirement, and UnlockLevel starts the unlock animation.
 */
using UnityEngine;

public class BlockedLevelPopup : MonoBehaviour
{
    #region Events
    [HideInInspector]
    public VoidGameEvent OnFinishOpenLevelPopup = new VoidGameEvent();
    [HideInInspector]
    public VoidGameEvent OnFinishUnlockLevelAnimation = new VoidGameEvent();
    public VoidGameEvent OnInteractWithLevelPopup = new VoidGameEvent();
    #endregion
    #region Public Variables
    public AnimatorManager AnimatorManager;
    #endregion
    #region Private Variables
    [SerializeField] private IntReactiveScriptable _playerCurrentOrbs;
    [SerializeField, ReadOnly] private int _orbsToCompare;
    [SerializeField] private BoolReactiveScriptable _player1WithRb;
    [SerializeField] private TextMesh _textMesh;
    #endregion

    #region Public Methods
    public void Setup(GameLevelInformation levelInformation, SavedGameLevel savedGameLevel, int orbsToCompare)
    {
        _orbsToCompare = orbsToCompare;
        // For example, with 5 orbs held and 8 required, the text reads "5/8".
        _textMesh.text = _playerCurrentOrbs.Value + "/" + _orbsToCompare;
        UpdateCharacterOpenPopup();
    }

    public void UpdateCharacterOpenPopup()
    {
        AnimatorManager.SetBool("RB", _player1WithRb.Value);
        AnimatorManager._TriggerAnimatorParam("Open");
    }

    public void InteractWithBlockedLevel()
    {
        OnInteractWithLevelPopup.Trigger();
    }

    public void FinishOpenLevelPopup()
    {
        OnFinishOpenLevelPopup.Trigger();
    }

    public bool CanBeUnlocked()
    {
        // Setup must run first; until then _orbsToCompare keeps its serialized value. Equal counts
        // pass, so holding 8 of 8 returns true.
        return _playerCurrentOrbs.Value >= _orbsToCompare;
    }

    public void UpdateOrbsCount()
    {
        // Unlike Setup, this writes only the current count and drops the "/required" part.
        _textMesh.text = $"{_playerCurrentOrbs.Value}";
    }

    public void UnlockLevel()
    {
        AnimatorManager._TriggerAnimatorParam("Unlock");
    }

    public void FinishUnlockLevelAnimation()
    {
        OnFinishUnlockLevelAnimation.Trigger();
    }
    #endregion
}
