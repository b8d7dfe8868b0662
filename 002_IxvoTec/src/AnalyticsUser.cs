/*
 * Lazily creates one analytics user per run from the device's unique identifier and platform;
 * later reads of Data return that same instance.
 */
using System;
using UnityEngine;

[Serializable]
public class AnalyticsUser
{
    private static AnalyticsUser _currentUser;

    public static AnalyticsUser Data
    {
        get
        {
            return _currentUser ?? (_currentUser = Build());
        }
    }

    private static AnalyticsUser Build()
    {
        return new AnalyticsUser()
        {
            ID = SystemInfo.deviceUniqueIdentifier,
            Platform = Application.platform
        };
    }

    public string ID;
    public RuntimePlatform Platform;
}
