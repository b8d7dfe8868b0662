/*
 * Waypoint for a playable level. Setup stores the level's save, which is null if the level was
 * never played, and broadcasts a state string. The popup methods then read that save. A small
 * popup, or a blocked popup for unplayed levels when that option is on, is spawned at a pivot,
 * refreshed and told to close, and ResetPopups drops the references. The big popup is shared and
 * passed in by the caller.
 */
using UniRx;
using UnityEngine;
using UnityEngine.Events;

public class LevelMapWayPoint : BaseMapWayPoint
{
    [Header("Level Config")]
    public GameLevelInformation LevelInfo;
    public Transform SmallLevelPopupPivot;

    [SerializeField] private BlockedLevelPopup _levelBlockedPopupPrefab;
    private BlockedLevelPopup _levelBlockedPopupInstance;
    public BlockedLevelPopup LevelBlockedPopupInstance => _levelBlockedPopupInstance;

    [SerializeField] private bool _useBlockedPopup;
    [SerializeField] private bool _compareWithMaxOrbs = true;
    [SerializeField] private IntReactiveScriptable _maxOrbs;
    [SerializeField] private int _orbsToCompare;
    [SerializeField] private int _orbsToCompareModifier;

    [SerializeField] private SmallLevelPopup _smallLevelPopupPrefab;
    private SmallLevelPopup _smallLevelPopupInstance;
    public SmallLevelPopup SmallLevelPopupInstance => _smallLevelPopupInstance;

    private SavedGameLevel _savedGameLevel;
    public SavedGameLevel SavedGameLevel => _savedGameLevel;

    public StringGameEvent LevelMapWayPointState;

    public override void Setup(SavedGameLevel savedGameLevel)
    {
        _savedGameLevel = savedGameLevel;

        // A level with no save is "Avaliable", a platinum save is "Completed", and any other save
        // is "Played". The string is set before Trigger so listeners receive it.
        if (_savedGameLevel == null)
        {
            LevelMapWayPointState.Setup("Avaliable");
        }
        else if (_savedGameLevel.Platinum)
        {
            LevelMapWayPointState.Setup("Completed");
        }
        else
        {
            LevelMapWayPointState.Setup("Played");
        }
        LevelMapWayPointState.Trigger();
    }

    public void CreateSmallLevelPopUp()
    {
        // The blocked popup appears only for unplayed levels and only when the flag is on.
        // Otherwise the regular popup shows, even with a null save.
        if (_useBlockedPopup && _savedGameLevel == null)
        {
            _levelBlockedPopupInstance = Instantiate(_levelBlockedPopupPrefab, transform);
            _levelBlockedPopupInstance.transform.position = SmallLevelPopupPivot.position;
            if (_compareWithMaxOrbs)
            {
                // This overwrites the serialized threshold on every call. Example: max orbs 30 and
                // modifier 5 give 35; with comparison off, a stored 20 and modifier 5 give 25.
                _orbsToCompare = _maxOrbs.Value;
            }
            _levelBlockedPopupInstance.Setup(LevelInfo, _savedGameLevel, _orbsToCompare + _orbsToCompareModifier);
        }
        else
        {
            _smallLevelPopupInstance = Instantiate(_smallLevelPopupPrefab, transform);
            _smallLevelPopupInstance.transform.position = SmallLevelPopupPivot.position;
            _smallLevelPopupInstance.Setup(LevelInfo, _savedGameLevel);

            if (_savedGameLevel == null)
            {
                return;
            }

            if (_savedGameLevel.Platinum)
            {
                _smallLevelPopupInstance.AnimatorManager.SetBool("Gold",true);
            }
        }
    }

    public void UpdateSmallLevelPopup()
    {
        // Platinum levels skip the refresh. Otherwise each popup that exists is refreshed, and the
        // null-conditional skips a missing one.
        if (_savedGameLevel != null && _savedGameLevel.Platinum)
        {
            return;
        }
        _smallLevelPopupInstance?.UpdateCharacterOpenPopup();
        _levelBlockedPopupInstance?.UpdateCharacterOpenPopup();
    }
    public void DeleteSmallLevelPopUp()
    {
        // This only triggers the Close animation; the references remain until ResetPopups clears
        // them.
        _smallLevelPopupInstance?.AnimatorManager._TriggerAnimatorParam("Close");
        _levelBlockedPopupInstance?.AnimatorManager._TriggerAnimatorParam("Close");
    }

    public void ResetPopups()
    {
        _smallLevelPopupInstance = null;
        _levelBlockedPopupInstance = null;
    }
    public void CreateBigLevelPopUp(BigLevelPopup bigLevelPopup)
    {
        bigLevelPopup.Setup(LevelInfo, _savedGameLevel);
        bigLevelPopup.UIGroup.Show();
    }

    public void CloseBigLevelPopUp(BigLevelPopup bigLevelPopup)
    {
        bigLevelPopup.UIGroup.Close();
    }
}
