using System;

// ReSharper disable once CheckNamespace
[Serializable]
public class SaveOpenLevel
{
    public string         LevelUID;
    public MapInformation MapInformation;
}
