using System;

// ReSharper disable once CheckNamespace
[Serializable]
public class SaveOpenBuddy
{
    public string         BuddyUID;
    public MapInformation MapInformation;
}
