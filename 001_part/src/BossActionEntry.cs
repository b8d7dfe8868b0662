using System;

/// <summary>
/// An action slot in a boss routine.
/// </summary>
[Serializable]
public class BossActionEntry
{
    public BossAction Action;
}
