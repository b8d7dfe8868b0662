using System;

/// <summary>
/// A whole-number range, both ends included.
/// </summary>
[Serializable]
public class RangeIntValue
{
    public int Min;
    public int Max;

    public bool Inside(int value)
    {
        return value >= Min && value <= Max;
    }
}
