/*
 * Global event that adds a buddy id to the current story save's open list. SetBuddyAndTrigger
 * stores the id and fires the event. The id must exist in the buddy database, and nothing is
 * unlocked during an arcade session or without a current story save.
 */
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "OpenBuddyAction", menuName = "GlobalEvent/Buddies/OpenBuddyAction")]
public class OpenBuddyAction : GlobalEvent
{
    [SerializeField]
    private string _buddyToOpenId = "buddy01lvl01";
    [SerializeField]
    private ReactiveSavedGame _saveGame;
    [SerializeField]
    private BuddyDataBase _buddies;

    public void SetBuddyToOpenId(string id)
    {
        _buddyToOpenId = id;
    }

    public void SetBuddyAndTrigger(string id)
    {
        SetBuddyToOpenId(id);
        SelfTrigger();
    }

    protected override void OnTriggerLogic(object caller)
    {
        OpenBuddyById(_buddyToOpenId);

        base.OnTriggerLogic(caller);
    }

    private void OpenBuddyById(string id)
    {
        // An id not found case-insensitively in the database logs an error and unlocks nothing.
        if (_buddies.Buddies.FirstOrDefault(x => string.Equals(x.InGamePrefab.Profile.Id, id, System.StringComparison.InvariantCultureIgnoreCase)) == null)
        {
            Debug.LogError("Cannot Open a Null Buddy!");
            return;
        }

        StorySave storyProgress;
        if (_saveGame.Value.TryGetCurrentStorySave(out storyProgress))
        {
            // Arcade sessions never unlock buddies.
            if(storyProgress.ArcadeModeInfo.SessionInfo.InArcadeMode)
            {
                return;
            }

            // The id is stored as given, in its original case, although the lookup above ignored
            // case.
            storyProgress.AddOpenBuddy(id);
        }
    }
}
