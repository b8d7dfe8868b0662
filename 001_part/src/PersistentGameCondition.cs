using System;

/// <summary>
/// Saved state of one persistent GameCondition, found again by its UID.
/// </summary>
[Serializable]
public class PersistentGameCondition
{
    public string UID;
    public bool Completed;
}
