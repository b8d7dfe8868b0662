using System;

/// <summary>
/// Extra effects a non-strikeable hit can run; several can be combined.
/// </summary>
[Flags]
public enum CustomNonStrikeableEffect
{
    BlinkVisualBase = 1,
    Shake = 2,
    GameObjectEffect = 4,
    PushRacketOwner = 8
}
