/*
 * Asset that lists each buddy's in-game and map prefabs and answers lookups against the current
 * story save. Lookups match the in-game prefab's Profile.Id without regard to case. Queries about
 * unlocked buddies read CurrentSave's current story save and return false, 0 or null when there is
 * none.
 */
using System.Linq;
using UnityEngine;

public class BuddyDataBase : CustomScriptableObject
{
    public BuddyInformation[] Buddies;
    public ReactiveSavedGame CurrentSave;

    public bool AnyBuddyUnlocked
    {
        get
        {
            StorySave storyDataSave;
            if (CurrentSave.Value.TryGetCurrentStorySave(out storyDataSave))
            {
                // True as soon as at least one buddy is in the save's open list.
                return storyDataSave.OpenBuddies.Count > 0;
            }
            return false;
        }
    }

    public int CurrentBuddiesCount
    {
        get
        {
            StorySave storyDataSave;
            if(CurrentSave.Value.TryGetCurrentStorySave(out storyDataSave))
            {
                return storyDataSave.OpenBuddies.Count;
            }
            return 0;
        }
    }
    public BuddyBase GetInGameBuddyById(string buddyId)
    {
        var buddyInformation = GetBuddyInformation(buddyId);
        // A null result means no entry matches the id.
        return buddyInformation == null ? null : buddyInformation.InGamePrefab;
    }

    public MapBuddy GetMapBuddyById(string buddyId)
    {
        var buddyInformation = GetBuddyInformation(buddyId);
        return buddyInformation == null ? null : buddyInformation.MapPrefab;
    }

    public BuddyInformation GetBuddyInformation(string buddyId)
    {
        // Returns the first entry whose in-game id matches case-insensitively, so "Buddy01" finds
        // "buddy01"; returns null when none matches.
        return Buddies.FirstOrDefault(x => string.Equals(x.InGamePrefab.Profile.Id, buddyId, System.StringComparison.InvariantCultureIgnoreCase));
    }

    public BuddyBase GetRandomInGameOpenBuddy()
    {
        StorySave save;
        if (!CurrentSave.Value.TryGetCurrentStorySave(out save))
        {
            return null;
        }

        // Entries without an in-game prefab are dropped, then only buddies the save marks as open
        // are kept.
        var buddyList = Buddies
            .Select(x => x.InGamePrefab)
            .Where(x => x != null)
            .ToList()
            .Where(x => save.BuddyIsOpen(x.Profile.Id))
            .ToList();

        var randomBuddy = buddyList.RandomItem();

        return randomBuddy;
    }

    public BuddyBase GetRandomInGameBuddy()
    {
        // Ignores the save and picks among every entry that has an in-game prefab.
        var buddyList = Buddies
            .Select(x => x.InGamePrefab)
            .Where(x => x != null)
            .ToList();

        var randomBuddy = buddyList.RandomItem();

        return randomBuddy;
    }

    public bool IsBuddyOpen(string profileId)
    {
        StorySave save;
        if (!CurrentSave.Value.TryGetCurrentStorySave(out save))
        {
            return false;
        }

        // Without a current story save, every buddy counts as closed.
        return save.BuddyIsOpen(profileId);
    }
}

/// <summary>
/// Pairs one buddy's in-game prefab with its map prefab; serializable so it can be edited as an
/// array element in the inspector.
/// </summary>
[System.Serializable]
public class BuddyInformation
{
    public BuddyBase InGamePrefab;
    public MapBuddy MapPrefab;
}
