using System;

/// <summary>
/// The arcade run in progress: 1-based level, score and HP carried between stages (HP -1 keeps the
/// hero's default, 0 means dead), and each player's buddy.
/// </summary>
[Serializable]
public class SavedArcadeSessionInfo
{
    public bool InArcadeMode;
    public int CurrentLevel;
    public bool LastLevel;
    public long CurrentScore;
    public int P1HP = -1;
    public int P2HP = -1;
    public string P1Buddy = "";
    public string P2Buddy = "";

    public void Reset()
    {
        InArcadeMode = false;
        CurrentLevel = 0;
        LastLevel = false;
        CurrentScore = 0;
        P1HP = -1;
        P2HP = -1;
        P1Buddy = "";
        P2Buddy = "";
    }
}
