using System;

/// <summary>
/// Level state flags; Day and Night exclude each other, Alert combines with either.
/// </summary>
[Flags]
public enum LevelState
{
    Day = 1 << 0,
    Night = 1 << 1,
    Alert = 1 << 2
}
