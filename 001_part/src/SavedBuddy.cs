using System;
using Newtonsoft.Json;

/// <summary>
/// The buddy a story player carries; an empty id means none.
/// </summary>
[Serializable]
public class SavedBuddy
{
    public string BuddyUID = "";

    [JsonIgnore]
    public bool HaveBuddy => !string.IsNullOrEmpty(BuddyUID);
}
