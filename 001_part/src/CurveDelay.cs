using System;

/// <summary>
/// Wait before (in) and after (out) a path. UseCustomDelay marks a delay set for the path itself,
/// which then wins over the wave defaults.
/// </summary>
[Serializable]
public struct CurveDelay
{
    public float InDealy;
    public float OutDelay;
    public bool UseCustomDelay;

    public float TotalDelay => InDealy + OutDelay;

    public CurveDelay(float inDelay, float outDelay, bool useCustomDelay)
    {
        InDealy = inDelay;
        OutDelay = outDelay;
        UseCustomDelay = useCustomDelay;
    }

    public static CurveDelay operator +(CurveDelay a, CurveDelay b)
    {
        return new CurveDelay(a.InDealy + b.InDealy, a.OutDelay + b.OutDelay, a.UseCustomDelay || b.UseCustomDelay);
    }

    /// <summary>
    /// Scales both waits, e.g. the accumulative spawn delay times the tile index.
    /// </summary>
    public static CurveDelay operator *(CurveDelay delay, int times)
    {
        return new CurveDelay(delay.InDealy * times, delay.OutDelay * times, delay.UseCustomDelay);
    }
}
