using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sets the world map going from the current story save: opens the waypoints the save has
/// unlocked, places the party on the last opened level, walks it between waypoints on player 1's
/// directions, swaps the heroes, lets player 2 drop in and out, and opens the popups and the buddy
/// talk of the waypoint it stands on.
/// </summary>
public class MapNavigationController : MonoBehaviour
{
    [SerializeField] private ReactiveSavedGame _save;
    [SerializeField] private BuddyDataBase _buddies;
    [SerializeField] private ChangeBuddyAction _changeBuddyAction;
    [SerializeField] private ArcadeModeData _arcadeModeData;
    [SerializeField] private List<MapWorldConfig> _worlds;
    [SerializeField] private MapCharacterController _characterController;
    [SerializeField] private BigLevelPopup _bigLevelPopup;
    [SerializeField] private MapBuddyTalkController _buddyTalkController;

    private StorySave _currentSave;
    private BaseMapWayPoint _currentWayPoint;
    private UIGroup _openGroup;
    private bool _moving;

    private void Start()
    {
        if (!_save.Value.TryGetCurrentStorySave(out _currentSave))
        {
            return;
        }

        _currentWayPoint = _worlds[0].World.WayPoints[0];
        foreach (var worldConfig in _worlds)
        {
            foreach (var wayPoint in worldConfig.World.WayPoints)
            {
                SetupWayPoint(wayPoint);
            }
        }

        _characterController.LoadInitialState(_currentSave.HaveTwoPlayer);
        _characterController.SetPlayerPosition(_currentWayPoint);
        PutBuddyOnPlayer(true);
        PutBuddyOnPlayer(false);

        _characterController.OnMoveFinish.Register(() =>
        {
            _moving = false;
            (_currentWayPoint as LevelMapWayPoint)?.CreateSmallLevelPopUp();
        });
        _changeBuddyAction.AfterExecute.Register(info => PutBuddyOnPlayer(_changeBuddyAction.ToPlayer1()),
            () => this == null || !isActiveAndEnabled);
        _characterController.OnFinishChangeCharacter.Register(() => _moving = false);
        _bigLevelPopup.UIGroup.OnFinishClose.Register(group => _openGroup = null);
        _buddyTalkController.UIGroup.OnFinishClose.Register(group =>
        {
            _openGroup = null;
            ((BuddyMapWayPoint)_currentWayPoint).OnFinishBuddyTalk.Trigger();
        });

        (_currentWayPoint as LevelMapWayPoint)?.CreateSmallLevelPopUp();
    }

    /// <summary>
    /// A waypoint the save has not opened keeps its Locked state. An open one shows its state and
    /// draws its tracks, dot by dot the first time it is shown on the map; the party starts on the
    /// last opened level.
    /// </summary>
    private void SetupWayPoint(BaseMapWayPoint wayPoint)
    {
        MapInformation mapInformation = GetMapInformation(wayPoint);
        if (mapInformation == null)
        {
            return;
        }

        if (mapInformation == _currentSave.LastOpenedLevel.MapInformation)
        {
            _currentWayPoint = wayPoint;
        }

        if (wayPoint is LevelMapWayPoint levelWayPoint)
        {
            levelWayPoint.Setup(FindSavedLevel(levelWayPoint));
        }
        else
        {
            wayPoint.AnimatorManager.Play("Avaliable");
        }

        foreach (var track in wayPoint.TracksToUnlock)
        {
            if (mapInformation.FirstShowLevelOnMap)
            {
                track.StartCreateDots();
            }
            else
            {
                track.StartInstantCreateDots();
            }
        }
        mapInformation.FirstShowLevelOnMap = false;
    }

    /// <summary>
    /// The save's map record of an opened waypoint, or null while it is still locked. The save keeps
    /// one only for the last opened level; a level already played has nothing left to reveal.
    /// </summary>
    private MapInformation GetMapInformation(BaseMapWayPoint wayPoint)
    {
        switch (wayPoint)
        {
            case LevelMapWayPoint levelWayPoint when levelWayPoint.LevelInfo.UID == _currentSave.LastOpenedLevel.LevelUID:
                return _currentSave.LastOpenedLevel.MapInformation;
            case LevelMapWayPoint levelWayPoint:
                return FindSavedLevel(levelWayPoint) == null ? null : new MapInformation();
            case BuddyMapWayPoint buddyWayPoint:
                return _currentSave.OpenBuddies.Find(x => string.Equals(x.BuddyUID, buddyWayPoint.BuddyUID,
                    StringComparison.InvariantCultureIgnoreCase))?.MapInformation;
            case ArcadeModeMapWayPoint _:
                return _currentSave.ArcadeModeInfo.Unlocked ? _currentSave.ArcadeModeInfo.MapInformation : null;
            default:
                return null;
        }
    }

    private SavedGameLevel FindSavedLevel(LevelMapWayPoint wayPoint)
    {
        return _currentSave.SavedLevels.Find(x => x.LevelUID == wayPoint.LevelInfo.UID);
    }

    private void PutBuddyOnPlayer(bool toPlayer1)
    {
        SavedBuddy savedBuddy = _currentSave.GetSavedBuddyByPlayerId(toPlayer1 ? "P1" : "P2");
        if (!savedBuddy.HaveBuddy)
        {
            _characterController.RemovePlayerBuddy(toPlayer1);
            return;
        }

        _characterController.SetPlayerBuddy(toPlayer1, savedBuddy.BuddyUID, _buddies.GetMapBuddyById(savedBuddy.BuddyUID));
    }

    /// <summary>
    /// Input waits while the party walks and while a popup or the talk is opening or closing.
    /// </summary>
    private void Update()
    {
        if (_currentSave == null || _moving)
        {
            return;
        }

        var input = GameInput.Instance.InputP1;
        bool confirm = input.GetButtonDown("MenuConfirm");
        bool cancel = input.GetButtonDown("MenuCancel");

        if (_openGroup != null)
        {
            if (!_openGroup.CanvasGroup.interactable)
            {
                return;
            }

            if (_openGroup == _buddyTalkController.UIGroup)
            {
                if (confirm || cancel)
                {
                    _buddyTalkController.InteractWithBuddy(cancel);
                }
            }
            else if (confirm)
            {
                StartSelectedLevel();
            }
            else if (cancel)
            {
                CloseBigPopup();
            }
            return;
        }

        if (confirm)
        {
            Interact();
        }
        else if (input.GetButtonDown("MenuChangeCharacter"))
        {
            ChangeCharacter();
        }
        else if (GameInput.Instance.InputP2.GetButtonDown("Join"))
        {
            _currentSave.HaveTwoPlayer |= _characterController.ProcessPlayer2DropIn();
        }
        else if (GameInput.Instance.InputP2.GetButtonDown("MenuCancel"))
        {
            _currentSave.HaveTwoPlayer &= !_characterController.ProcessPlayer2DropOut();
        }
        else if (input.GetNegativeButtonDown("MoveHorizontal"))
        {
            Move(_currentWayPoint.Left, _characterController.MovePlayerToLeft);
        }
        else if (input.GetButtonDown("MoveHorizontal"))
        {
            Move(_currentWayPoint.Right, _characterController.MovePlayerToRight);
        }
        else if (input.GetButtonDown("MoveVertical"))
        {
            Move(_currentWayPoint.Up, _characterController.MovePlayerToUp);
        }
        else if (input.GetNegativeButtonDown("MoveVertical"))
        {
            Move(_currentWayPoint.Down, _characterController.MovePlayerToDown);
        }
    }

    private void Move(MoveBaseMapWayPointData direction, Func<BaseMapWayPoint, bool> move)
    {
        if (!move(_currentWayPoint))
        {
            return;
        }

        _moving = true;
        if (_currentWayPoint is LevelMapWayPoint levelWayPoint)
        {
            levelWayPoint.DeleteSmallLevelPopUp();
            levelWayPoint.ResetPopups();
        }
        _currentWayPoint = direction.TargetWayPoint;
    }

    private void Interact()
    {
        _bigLevelPopup.SetPlayer1MapPathWalkerTransform(_characterController.P1MapCharacter.MapPathWalker.transform);
        switch (_currentWayPoint)
        {
            case LevelMapWayPoint levelWayPoint when levelWayPoint.LevelBlockedPopupInstance != null:
                TryUnlockLevel(levelWayPoint);
                break;
            case LevelMapWayPoint levelWayPoint:
                levelWayPoint.CreateBigLevelPopUp(_bigLevelPopup);
                _openGroup = _bigLevelPopup.UIGroup;
                break;
            case ArcadeModeMapWayPoint arcadeWayPoint:
                arcadeWayPoint.CreateArcadeLevelPopUp(_bigLevelPopup, _currentSave.ArcadeModeInfo);
                _openGroup = _bigLevelPopup.UIGroup;
                break;
            case BuddyMapWayPoint buddyWayPoint:
                MapInformation mapInformation = GetMapInformation(buddyWayPoint);
                if (!_buddyTalkController.TrySetup(buddyWayPoint, _currentSave.HaveTwoPlayer, !mapInformation.PlayerHasInteracted))
                {
                    return;
                }
                mapInformation.PlayerHasInteracted = true;
                _openGroup = _buddyTalkController.UIGroup;
                _openGroup.Show();
                _buddyTalkController.StartTalkLogic();
                break;
        }
    }

    /// <summary>
    /// Player 1 takes the other hero. The save and the flag change first, because the swap reads
    /// the flag as the new choice; input waits until the swap ends.
    /// </summary>
    private void ChangeCharacter()
    {
        bool toRb = !_save.Player1WithRb.Value;
        _currentSave.Player1Infos.CurrentCharacter = toRb ? 0 : 1;
        _currentSave.Player2Infos.CurrentCharacter = toRb ? 1 : 0;
        _save.Player1WithRb.SetValue(toRb);
        _moving = true;
        _characterController.ChangeCharacter();
    }

    /// <summary>
    /// A blocked level opens once the player holds the orbs it asks for: when the unlock animation
    /// ends the waypoint drops its popups, so the next confirm opens the big popup.
    /// </summary>
    private void TryUnlockLevel(LevelMapWayPoint wayPoint)
    {
        BlockedLevelPopup popup = wayPoint.LevelBlockedPopupInstance;
        popup.InteractWithBlockedLevel();
        if (!popup.CanBeUnlocked())
        {
            return;
        }

        popup.OnFinishUnlockLevelAnimation.Register(wayPoint.ResetPopups);
        popup.UnlockLevel();
    }

    private void StartSelectedLevel()
    {
        if (_currentWayPoint is LevelMapWayPoint levelWayPoint)
        {
            LevelMediator.CreateLevel(levelWayPoint.LevelInfo);
        }
        else
        {
            _arcadeModeData.StartArcadeMode();
        }
    }

    private void CloseBigPopup()
    {
        if (_currentWayPoint is LevelMapWayPoint levelWayPoint)
        {
            levelWayPoint.CloseBigLevelPopUp(_bigLevelPopup);
        }
        else
        {
            ((ArcadeModeMapWayPoint)_currentWayPoint).CloseArcadeLevelPopUp(_bigLevelPopup);
        }
    }
}
