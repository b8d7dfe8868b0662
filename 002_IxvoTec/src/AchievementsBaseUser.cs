/*
 * Lazily builds one user record per run from the device's unique identifier and current platform;
 * AchievementsService passes it to its source during initialization.
 */
using System;
using UnityEngine;

[Serializable]
public class AchievementsBaseUser
{
    private static AchievementsBaseUser _currentUser;

    public static AchievementsBaseUser Data
    {
        get
        {
            return _currentUser ?? (_currentUser = Build());
        }
    }

    private static AchievementsBaseUser Build()
    {
        return new AchievementsBaseUser()
        {
            ID = SystemInfo.deviceUniqueIdentifier,
            Platform = Application.platform
        };
    }

    public string ID;
    public RuntimePlatform Platform;
}
