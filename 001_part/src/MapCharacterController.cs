/*
 * Keeps two map characters, rb and rg, in the roles of leader (player 1) and follower (player 2),
 * and moves, swaps and animates them together. LoadInitialState must run first, since it hooks
 * both walkers' move events and picks the leader from _player1WithRb. A move starts on the
 * leader's walker and, one leader lerp duration later, on the follower's. Start and finish events
 * from those walkers then pull the follower toward the leader and raise this controller's events.
 * Character swaps, player-2 drop in and out, and buddies all work through the current role fields,
 * so a buddy follows a role rather than a specific character.
 */
using System.Collections;
using UnityEngine;

public class MapCharacterController : MonoBehaviour
{

    [SerializeField]
    private BoolReactiveScriptable _player1WithRb;

    /// <summary>
    /// Role fields naming which character leads and which follows; they are swapped at the end of
    /// each character change.
    /// </summary>
    private MapCharacter _p1MapCharacter;
    private MapCharacter _p2MapCharacter;

    [SerializeField]
    private MapCharacter _rbMapCharacter;
    [SerializeField]
    private MapCharacter _rgMapCharacter;

    /// <summary>
    /// Set by each accepted move; the finish handlers read its target to decide the final facing.
    /// </summary>
    private BaseMapWayPoint _baseMapWayPoint;
    private MoveBaseMapWayPointData _moveBaseMapWayPointData;

    /// <summary>
    /// Seconds the two characters take to trade places in a multiplayer change.
    /// </summary>
    [SerializeField]
    private float _lerpDuration = 0.5f;

    public VoidGameEvent OnStartChangeCharacter;
    public VoidGameEvent OnFinishChangeCharacter;

    public VoidGameEvent OnMoveStart;
    public VoidGameEvent OnMoveFinish;

    public VoidGameEvent OnPlayer2StartJoinCommand;
    public VoidGameEvent OnPlayer2FinishJoinCommand;
    public VoidGameEvent OnPlayer2StartRacketCommand;
    public VoidGameEvent OnPlayer2FinishRacketCommand;

    public VoidGameEvent OnPlayer1ChangeToRb;
    public VoidGameEvent OnPlayer1ChangeToRg;
    public VoidGameEvent OnPlayer2DropIn;
    public VoidGameEvent OnPlayer2DropOut;

    public MapCharacter P1MapCharacter => _p1MapCharacter;

    public void LoadInitialState(bool haveTwoPlayer)
    {
        RegisterMoveEvents();

        // Flip behaviours stay off while idle and are switched on only for the length of a move.
        _rbMapCharacter.MapPathWalker.UpdateFlipBehavioursEnabled(false);
        _rgMapCharacter.MapPathWalker.UpdateFlipBehavioursEnabled(false);

        if (_player1WithRb.Value)
        {
            // The follower is visible only with two players; the leader always is.
            _rgMapCharacter.AnimatorManager.gameObject.SetActive(haveTwoPlayer);
            _rbMapCharacter.AnimatorManager.gameObject.SetActive(true);
            _p1MapCharacter = _rbMapCharacter;
            _p2MapCharacter = _rgMapCharacter;
        }
        else
        {
            _rbMapCharacter.AnimatorManager.gameObject.SetActive(haveTwoPlayer);
            _rgMapCharacter.AnimatorManager.gameObject.SetActive(true);
            _p1MapCharacter = _rgMapCharacter;
            _p2MapCharacter = _rbMapCharacter;
        }
    }

    private void RegisterMoveEvents()
    {
        // Roles are told apart by GameObject name, so the two characters need different names.
        _rbMapCharacter.MapPathWalker.OnMoveStart.Register(() => 
        {
            if (_p1MapCharacter.name.Equals(_rbMapCharacter.name))
            {
                OnPlayerStartMove();
            }
        });

        _rbMapCharacter.MapPathWalker.OnMoveFinish.Register(() =>
        {
            _rbMapCharacter.MapPathWalker.UpdateFlipBehavioursEnabled(false);

            // The final facing comes from the target stored by the latest TryProcessMove.
            if (_moveBaseMapWayPointData.TargetWayPoint.ForceChangeObjectDirectionOnFinishMove)
            {
                _rbMapCharacter.MapPathWalker.UpdateFlipBehavioursFaceRight(_moveBaseMapWayPointData.TargetWayPoint.ObjectFaceRightAtFinish);
            }

            // When the leader arrives and the follower is hidden, the follower is snapped to its
            // slot beside the leader instead of walking; when the follower arrives, the shared
            // finish steps run.
            if (_p1MapCharacter.name.Equals(_rbMapCharacter.name))
            {
                if (!_p2MapCharacter.AnimatorManager.gameObject.activeSelf)
                {
                    _p2MapCharacter.MapPathWalker.ForceFinishMove(_p1MapCharacter.OtherPlayerPivor.position);
                }
            }
            else
            {
                OnPlayerFinishMove();
            }
        });

        // The same two handlers as for rb, with the roles checked against rg.
        _rgMapCharacter.MapPathWalker.OnMoveStart.Register(() =>
        {
            if (_p1MapCharacter.name.Equals(_rgMapCharacter.name))
            {
                OnPlayerStartMove();
            }
        });

        _rgMapCharacter.MapPathWalker.OnMoveFinish.Register(() =>
        {
            _rgMapCharacter.MapPathWalker.UpdateFlipBehavioursEnabled(false);

            if (_moveBaseMapWayPointData.TargetWayPoint.ForceChangeObjectDirectionOnFinishMove)
            {
                _rgMapCharacter.MapPathWalker.UpdateFlipBehavioursFaceRight(_moveBaseMapWayPointData.TargetWayPoint.ObjectFaceRightAtFinish);
            }

            if (_p1MapCharacter.name.Equals(_rgMapCharacter.name))
            {
                if (!_p2MapCharacter.AnimatorManager.gameObject.activeSelf)
                {
                    _p2MapCharacter.MapPathWalker.ForceFinishMove(_p1MapCharacter.OtherPlayerPivor.position);
                }
            }
            else
            {
                OnPlayerFinishMove();
            }
        });
    }

    public void ChangeCharacter()
    {
        StartCoroutine(nameof(ChangeCharacterRoutine));
    }

    private IEnumerator ChangeCharacterRoutine()
    {
        OnStartChangeCharacter.Trigger();

        // The flag holds the new choice, so the caller flips it first: true moves the leader role
        // to the rb character and false moves it to the rg character.
        if (_player1WithRb.Value)
        {
            yield return ChangePlayer1ToRB();
        }
        else
        {
            yield return ChangePlayer1ToRG();
        }

        OnFinishChangeCharacter.Trigger();
    }

    private IEnumerator ChangePlayer1ToRB()
    {
        OnPlayer1ChangeToRb.Trigger();

        // The incoming leader is first placed at the current leader's follower slot; in single
        // player it is still hidden at this point.
        _rbMapCharacter.transform.position = _rgMapCharacter.OtherPlayerPivor.position;

        // Both characters visible means two players, so they trade places by lerp; otherwise the
        // leader drops out and the other drops in.
        if (_rbMapCharacter.AnimatorManager.gameObject.activeSelf && _rgMapCharacter.AnimatorManager.gameObject.activeSelf)
        {
            yield return ProcessMultiplayerChangeLogic(_rgMapCharacter, _rbMapCharacter);
        }
        else
        {
            yield return ProcessSinglePlayerChangeLogic(_rgMapCharacter, _rbMapCharacter);
        }
    }

    private IEnumerator ChangePlayer1ToRG()
    {
        OnPlayer1ChangeToRg.Trigger();

        _rgMapCharacter.transform.position = _rbMapCharacter.OtherPlayerPivor.position;

        if (_rbMapCharacter.AnimatorManager.gameObject.activeSelf && _rgMapCharacter.AnimatorManager.gameObject.activeSelf)
        {
            yield return ProcessMultiplayerChangeLogic(_rbMapCharacter, _rgMapCharacter);
        }
        else
        {
            yield return ProcessSinglePlayerChangeLogic(_rbMapCharacter, _rgMapCharacter);
        }
    }


    private IEnumerator ProcessSinglePlayerChangeLogic(MapCharacter characterActive, MapCharacter targetCharacter)
    {
        // Buddies are captured by role before the swap and reattached by role afterwards, so the
        // old leader's buddy ends up on the new leader.
        MapBuddy p1MapBuddy = _p1MapCharacter.MapBuddy;
        MapBuddy p2MapBuddy = _p2MapCharacter.MapBuddy;
        RemovePlayersBuddyToChangeCharacter(p1MapBuddy, p2MapBuddy, true);

        bool finished = false;
        // The DropIn wait is registered only once DropOut has finished, so the two animations run
        // in sequence; both registrations share the finished flag that the coroutine polls below.
        characterActive.AnimatorManager.RegisterOnFinishAnimation("DropOut", () =>
        {
            // The incoming character takes the outgoing one's spot, and the outgoing one moves to
            // the follower slot beside it.
            targetCharacter.transform.position = characterActive.transform.position;
            characterActive.transform.position = targetCharacter.OtherPlayerPivor.position;
            targetCharacter.AnimatorManager.gameObject.SetActive(true);
            targetCharacter.AnimatorManager.RegisterOnFinishAnimation("DropIn", () =>
            {
                finished = true;
            }, () => { return finished; });
        }, () => { return finished; });
        characterActive.AnimatorManager._TriggerAnimatorParam("DropOut");

        yield return new WaitWhile(() => { return !finished; });
        // Roles change only after DropIn ends, so until then role-based calls still reach the old
        // leader.
        _p1MapCharacter = targetCharacter;
        _p2MapCharacter = characterActive;
        PutBuddyOnPlayersAfterChangeCharacter(p1MapBuddy, p2MapBuddy, true);
    }

    private IEnumerator ProcessMultiplayerChangeLogic(MapCharacter characterActive, MapCharacter targetCharacter)
    {
        MapBuddy p1MapBuddy = _p1MapCharacter.MapBuddy;
        MapBuddy p2MapBuddy = _p2MapCharacter.MapBuddy;
        RemovePlayersBuddyToChangeCharacter(p1MapBuddy, p2MapBuddy, false);

        Vector3 targetCharacterStartPos = targetCharacter.transform.position;
        Vector3 characterActiveStartPos = characterActive.transform.position;

        float lerpTime = 0;
        while (lerpTime < _lerpDuration)
        {
            // Mathf.Min clamps the last step so the final factor is exactly 1 and both characters
            // land on each other's start; 0.5 s at a 0.02 fixed step takes 25 fixed updates.
            lerpTime = Mathf.Min(lerpTime + Time.fixedDeltaTime, _lerpDuration);
            targetCharacter.transform.position = Vector3.Lerp(targetCharacterStartPos, characterActiveStartPos, lerpTime / _lerpDuration);
            characterActive.transform.position = Vector3.Lerp(characterActiveStartPos, targetCharacterStartPos, lerpTime / _lerpDuration);
            yield return new WaitForFixedUpdate();
        }

        _p1MapCharacter = targetCharacter;
        _p2MapCharacter = characterActive;
        PutBuddyOnPlayersAfterChangeCharacter(p1MapBuddy, p2MapBuddy, false);
    }

    private void RemovePlayersBuddyToChangeCharacter(MapBuddy p1MapBuddy, MapBuddy p2MapBuddy, bool singlePlayerTransition)
    {
        // Buddies are detached from both characters so they are not carried along while the
        // characters move.
        _p1MapCharacter.MapBuddy = null;
        _p2MapCharacter.MapBuddy = null;
        if (p1MapBuddy != null)
        {
            p1MapBuddy.transform.parent = null;
        }
        if (p2MapBuddy != null)
        {
            // In single player the follower is hidden during the change, so its buddy is hidden
            // too and shown again by PutBuddyOnPlayersAfterChangeCharacter.
            if (singlePlayerTransition)
            {
                p2MapBuddy.gameObject.SetActive(false);
            }
            p2MapBuddy.transform.parent = null;
        }
    }

    private void PutBuddyOnPlayersAfterChangeCharacter(MapBuddy p1MapBuddy, MapBuddy p2MapBuddy, bool singlePlayerTransition)
    {
        if (p1MapBuddy != null)
        {
            _p1MapCharacter.MapBuddy = p1MapBuddy;
            p1MapBuddy.transform.parent = _p1MapCharacter.BuddyPivor;
            p1MapBuddy.transform.position = _p1MapCharacter.BuddyPivor.position;
            // Only a mirrored buddy under an unmirrored character is corrected; the opposite case
            // is left as it is.
            if (_p1MapCharacter.transform.localScale.x > 0 && p1MapBuddy.transform.localScale.x < 0)
            {
                p1MapBuddy.transform.localScale = p1MapBuddy.transform.localScale.WithX(p1MapBuddy.transform.localScale.x * -1);
            }
        }
        if (p2MapBuddy != null)
        {
            _p2MapCharacter.MapBuddy = p2MapBuddy;
            p2MapBuddy.transform.parent = _p2MapCharacter.BuddyPivor;
            p2MapBuddy.transform.position = _p2MapCharacter.BuddyPivor.position;
            if (_p2MapCharacter.transform.localScale.x > 0 && p2MapBuddy.transform.localScale.x < 0)
            {
                p2MapBuddy.transform.localScale = p2MapBuddy.transform.localScale.WithX(p2MapBuddy.transform.localScale.x * -1);
            }
            if (singlePlayerTransition)
            {
                p2MapBuddy.gameObject.SetActive(true);
            }
        }
    }

    public bool MovePlayerToLeft(BaseMapWayPoint wayPoint)
    {
        return TryProcessMove(wayPoint, wayPoint.Left);
    }
    public bool MovePlayerToRight(BaseMapWayPoint wayPoint)
    {
        return TryProcessMove(wayPoint, wayPoint.Right);
    }

    public bool MovePlayerToUp(BaseMapWayPoint wayPoint)
    {
        return TryProcessMove(wayPoint, wayPoint.Up);
    }

    public bool MovePlayerToDown(BaseMapWayPoint wayPoint)
    {
        return TryProcessMove(wayPoint, wayPoint.Down);
    }

    private bool TryProcessMove(BaseMapWayPoint wayPoint, MoveBaseMapWayPointData movePointData)
    {
        // A rejected move stores and starts nothing; true means the move has started, not
        // finished.
        if (!movePointData.HasValidValue())
        {
            return false;
        }

        if (!movePointData.TargetWayPoint.IsAvaliable())
        {
            return false;
        }

        _baseMapWayPoint = wayPoint;
        _moveBaseMapWayPointData = movePointData;

        StartCoroutine(ProcessMoveRoutine(wayPoint, movePointData));
        return true;
    }

    private IEnumerator ProcessMoveRoutine(BaseMapWayPoint wayPoint, MoveBaseMapWayPointData movePointData)
    {
        _p1MapCharacter.MapPathWalker.ProcessMoveLogic(wayPoint, movePointData);
        // The follower starts one leader lerp duration later, measured in scaled time.
        yield return new WaitForSeconds(_p1MapCharacter.MapPathWalker.CustomMoveLerpDuration);
        _p2MapCharacter.MapPathWalker.ProcessMoveLogic(wayPoint, movePointData);
    }


    private void OnPlayerFinishMove()
    {
        _p1MapCharacter.MapPathWalker.UpdateFlipBehavioursEnabled(false);
        _p2MapCharacter.MapPathWalker.UpdateFlipBehavioursEnabled(false);

        // The follower slides from where it stands to its slot beside the leader, over the
        // leader's lerp duration.
        StartCoroutine(ProcessPlayer2LerpPosition(_p2MapCharacter.transform.position, _p1MapCharacter.OtherPlayerPivor.position));
        OnMoveFinish.Trigger();
    }

    private IEnumerator ProcessPlayer2LerpPosition(Vector3 startPos, Vector3 targetPos)
    {
        float lerpTime = 0;
        // Start and target are fixed when the call is made, but _p2MapCharacter is read on every
        // step, so a role swap mid-lerp moves the new follower.
        while (lerpTime < _p1MapCharacter.MapPathWalker.CustomMoveLerpDuration)
        {
            lerpTime = Mathf.Min(lerpTime + Time.fixedDeltaTime, _p1MapCharacter.MapPathWalker.CustomMoveLerpDuration);

            _p2MapCharacter.transform.position = Vector3.Lerp(startPos, targetPos, lerpTime / _p1MapCharacter.MapPathWalker.CustomMoveLerpDuration);

            yield return new WaitForFixedUpdate();
        }
    }

    private void OnPlayerStartMove()
    {
        _p1MapCharacter.MapPathWalker.UpdateFlipBehavioursEnabled(true);
        _p2MapCharacter.MapPathWalker.UpdateFlipBehavioursEnabled(true);
        // Aims at the leader's position when the move starts, not at where the leader is walking.
        StartCoroutine(ProcessPlayer2LerpPosition(_p2MapCharacter.transform.position, _p1MapCharacter.transform.position));
        OnMoveStart.Trigger();
    }

    public void ForceChangeObjectDirection(bool faceToRight)
    {
        _p1MapCharacter.MapPathWalker.UpdateFlipBehavioursFaceRight(faceToRight);
        _p2MapCharacter.MapPathWalker.UpdateFlipBehavioursFaceRight(faceToRight);
    }

    public void SetPlayerPosition(BaseMapWayPoint wayPoint)
    {
        // Facing is set before the snap; nothing is animated and no events are raised.
        if (wayPoint.ForceChangeObjectDirectionOnFinishMove)
        {
            ForceChangeObjectDirection(wayPoint.ObjectFaceRightAtFinish);
        }

        _p1MapCharacter.transform.position = wayPoint.PlayerPivot.position;

        _p2MapCharacter.transform.position = _p1MapCharacter.OtherPlayerPivor.position;
    }


    public bool ProcessPlayer2DropIn()
    {
        // Refused while the follower is already shown or its DropIn is still playing.
        if (_p2MapCharacter.AnimatorManager.gameObject.activeSelf || _p2MapCharacter.AnimatorManager.IsPlaying("DropIn"))
        {
            return false;
        }

        OnPlayer2DropIn.Trigger();

        // Drop in and drop out both raise the join start and finish events; the finish comes from
        // the animation callback, after this method has already returned true.
        OnPlayer2StartJoinCommand.Trigger();
        _p2MapCharacter.AnimatorManager.gameObject.SetActive(true);

        bool finished = false;
        _p2MapCharacter.AnimatorManager.RegisterOnFinishAnimation("DropIn", () =>
        {
            finished = true;
            OnPlayer2FinishJoinCommand.Trigger();
        }, () => { return finished; });

        return true;
    }

    public bool ProcessPlayer2DropOut()
    {
        if (!_p2MapCharacter.AnimatorManager.gameObject.activeSelf || _p2MapCharacter.AnimatorManager.IsPlaying("DropOut"))
        {
            return false;
        }

        OnPlayer2DropOut.Trigger();

        OnPlayer2StartJoinCommand.Trigger();
        _p2MapCharacter.AnimatorManager._TriggerAnimatorParam("DropOut");
        bool finished = false;
        _p2MapCharacter.AnimatorManager.RegisterOnFinishAnimation("DropOut", () =>
        {
            finished = true;
            OnPlayer2FinishJoinCommand.Trigger();
        }, () => { return finished; });

        return true;
    }

    public void ProcessPlayer2Racket()
    {
        // Skipped while the follower is hidden or busy with any of these animations.
        if (!_p2MapCharacter.AnimatorManager.gameObject.activeSelf ||
            _p2MapCharacter.AnimatorManager.IsPlaying("Racket") ||
            _p2MapCharacter.AnimatorManager.IsPlaying("DropOut") ||
            _p2MapCharacter.AnimatorManager.IsPlaying("DropIn"))
        {
            return;
        }

        OnPlayer2StartRacketCommand.Trigger();
        _p2MapCharacter.AnimatorManager._TriggerAnimatorParam("Racket");
        bool finished = false;
        _p2MapCharacter.AnimatorManager.RegisterOnFinishAnimation("Racket", () => 
        {
            finished = true;
            OnPlayer2FinishRacketCommand.Trigger();
        }, () => { return finished; });
    }

    public void RemovePlayerBuddy(bool toPlayer1)
    {
        if (toPlayer1)
        {
            RemovePlayerBuddy(_p1MapCharacter);
        }
        else
        {
            RemovePlayerBuddy(_p2MapCharacter);
        }
    }

    private void RemovePlayerBuddy(MapCharacter mapCharacter)
    {
        // An inactive buddy, such as one hidden during a single-player change, is not removed.
        if (mapCharacter.MapBuddy != null && mapCharacter.MapBuddy.gameObject.activeSelf)
        {
            mapCharacter.MapBuddy.DestroyAt._Destroy();
            mapCharacter.MapBuddy = null;
        }
    }
    public void SetPlayerBuddy(bool toPlayer1, string buddyUID, MapBuddy buddyMapPrefab)
    {
        if (toPlayer1)
        {
            SetPlayerBuddy(_p1MapCharacter, buddyUID, buddyMapPrefab);
        }
        else
        {
            SetPlayerBuddy(_p2MapCharacter, buddyUID, buddyMapPrefab);
        }
    }

    private void SetPlayerBuddy(MapCharacter mapCharacter, string buddyUID, MapBuddy buddyMapPrefab)
    {
        if (mapCharacter.MapBuddy != null && mapCharacter.MapBuddy.gameObject.activeSelf)
        {
            // Compares the part of each UID before "lvl"; both UIDs must contain "lvl", because
            // IndexOf gives -1 otherwise and Substring throws.
            if (buddyUID.Substring(0, buddyUID.IndexOf("lvl", System.StringComparison.Ordinal)).Equals(mapCharacter.MapBuddy.BuddyUID.Substring(0, mapCharacter.MapBuddy.BuddyUID.IndexOf("lvl", System.StringComparison.Ordinal))))
            {
                // Within the same prefix, a current buddy ending in lvl02 is never replaced and an
                // identical UID is kept; any other level replaces it, for example a current lvl01
                // with a new lvl02.
                if (mapCharacter.MapBuddy.BuddyUID.EndsWith("lvl02"))
                {
                    return;
                }

                if (buddyUID.Equals(mapCharacter.MapBuddy.BuddyUID))
                {
                    return;
                }
            }
            mapCharacter.MapBuddy.DestroyAt._Destroy();
            mapCharacter.MapBuddy = null;
        }

        // A null prefab leaves the character without a buddy once any replacement above has
        // removed the old one.
        if (buddyMapPrefab == null)
        {
            return;
        }

        // The buddy is created under the pivot and stamped with its UID so that later calls can
        // compare against it.
        mapCharacter.MapBuddy = Instantiate(buddyMapPrefab, mapCharacter.BuddyPivor);
        mapCharacter.MapBuddy.transform.position = mapCharacter.BuddyPivor.position;
        mapCharacter.MapBuddy.BuddyUID = buddyUID;
    }

    public void DoPlayerVictoryAnimation()
    {
        // Only visible characters get the trigger, so a hidden follower stays hidden.
        if (_p1MapCharacter.AnimatorManager.gameObject.activeSelf)
        {
            _p1MapCharacter.AnimatorManager._TriggerAnimatorParam("Victory");
        }

        if (_p2MapCharacter.AnimatorManager.gameObject.activeSelf)
        {
            _p2MapCharacter.AnimatorManager._TriggerAnimatorParam("Victory");
        }
    }

    public void BackToIdleAnimation()
    {
        // Acts only while the leader is in Victory; the follower's state is not checked.
        if (!_p1MapCharacter.AnimatorManager.IsPlaying("Victory"))
        {
            return;
        }

        if (_p1MapCharacter.AnimatorManager.gameObject.activeSelf)
        {
            _p1MapCharacter.AnimatorManager._TriggerAnimatorParam("BackToIdle");
        }

        if (_p2MapCharacter.AnimatorManager.gameObject.activeSelf)
        {
            _p2MapCharacter.AnimatorManager._TriggerAnimatorParam("BackToIdle");
        }
    }
}
