/*
 * A waypoint that swaps a player's buddy to the one named by BuddyUID, using a serialized change
 * action.
 */
using UnityEngine;

public class BuddyMapWayPoint : BaseMapWayPoint
{
    [Header("Buddy Config")]
    public string BuddyUID;
    public string BuddyNameKey;
    [SerializeField] private ChangeBuddyAction _changeBuddyAction;

    public VoidGameEvent OnFinishBuddyTalk;

    public void TryChangePlayer1Buddy()
    {
        // The player is chosen before the trigger: true selects player 1 and false selects player
        // 2.
        _changeBuddyAction.SetPlayer(true);
        _changeBuddyAction.SetBuddyAndTrigger(BuddyUID);
    }

    public void TryChangePlayer2Buddy()
    {
        _changeBuddyAction.SetPlayer(false);
        _changeBuddyAction.SetBuddyAndTrigger(BuddyUID);
    }
}
