using System;
using UnityEngine;

/// <summary>
/// Rating shown when a hit streak ends: the hit count range it covers, its bonus points and sprite.
/// </summary>
[Serializable]
public class ComboHitMessage
{
    public RangeValue Range;
    public int ScorePoints;
    public Sprite MessageSprite;
}
