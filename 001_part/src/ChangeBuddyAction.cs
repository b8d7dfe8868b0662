/*
 * Global event that sets which buddy a player has in the current story save. The id and target
 * player can be set in the inspector or at runtime. SetBuddyAndTrigger stores the id and fires the
 * event, and OnTriggerLogic applies the change before running the base trigger logic.
 */
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "ChangeBuddyAction", menuName = "GlobalEvent/Buddies/ChangeBuddyAction")]
public class ChangeBuddyAction : GlobalEvent
{
    [SerializeField]
    private string _buddyId = "buddy01lvl01";
    [SerializeField]
    private ReactiveSavedGame _saveGame;
    [SerializeField]
    private BuddyDataBase _buddies;

    /// <summary>
    /// True targets player 1; false targets the other player.
    /// </summary>
    [SerializeField]
    private bool _toPlayer1;

    public void SetPlayer(bool toPlayer1)
    {
        _toPlayer1 = toPlayer1;
    }

    public bool ToPlayer1()
    {
        return _toPlayer1;
    }

    public void SetBuddyId(string id)
    {
        _buddyId = id;
    }

    public void SetBuddyAndTrigger(string id)
    {
        SetBuddyId(id);
        SelfTrigger();
    }

    protected override void OnTriggerLogic(object caller)
    {
        ChangeBuddy(_toPlayer1, _buddyId);

        base.OnTriggerLogic(caller);
    }

    private void ChangeBuddy(bool changePlayer1, string id)
    {
        // A null or empty id skips the database check and goes straight to ChangePlayerBuddy. A
        // non-empty id not in the database logs an error and changes nothing.
        if (!string.IsNullOrEmpty(id) && _buddies.Buddies.FirstOrDefault(x => string.Equals(x.InGamePrefab.Profile.Id, id, System.StringComparison.InvariantCultureIgnoreCase)) == null)
        {
            UnityEngine.Debug.LogError("Cannot find buddy whith id \"" + id + "\"");
            return;
        }

        StorySave storyProgress;
        // With no current story save, the trigger has no effect.
        if (_saveGame.Value.TryGetCurrentStorySave(out storyProgress))
        {
            storyProgress.ChangePlayerBuddy(changePlayer1, id);
        }
    }
}
