using System;

/// <summary>
/// One player of a story save: Rewired id, chosen character (-1 none, 0 RB, 1 RG) and buddy.
/// </summary>
[Serializable]
public class SavedPlayerInfo
{
    public string PlayerId;
    public int CurrentCharacter = -1;
    public SavedBuddy Buddy = new SavedBuddy();
}
