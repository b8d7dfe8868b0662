using System;

/// <summary>
/// One named parameter of an analytics event.
/// </summary>
[Serializable]
public class AnalyticsCustomParam
{
    public string Key;
    public string Value;
}
