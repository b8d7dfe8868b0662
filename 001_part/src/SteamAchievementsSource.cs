/*
 * Unlocks and clears Steam achievements by key for the achievements service, synchronously,
 * returning completed tasks.
 */
using Steamworks;
using UniRx.Async;
using UnityEngine;

public class SteamAchievementsSource : IAchievementsSource
{
    private bool _initialized;

    public override void Initialize(AchievementsBaseUser user)
    {
        if (!SteamManager.Initialized)
        {
            return;
        }

        // Only set when Steam is already up; otherwise later calls retry through
        // CanUseSteamServices.
        _initialized = true;
    }

    public override UniTask Process(AchievementsEvent achievementEvent)
    {
        if (!CanUseSteamServices())
        {
            return UniTask.CompletedTask;
        }

        ProcessSimpleAchievementEvent(achievementEvent);

        return UniTask.CompletedTask;
    }

    private bool CanUseSteamServices()
    {
        if (AchievementsService.Instance == null)
        {
            return false;
        }

        if (!SteamManager.Initialized)
        {
            return false;
        }

        // Asks the service to rerun initialization, then checks the flag again, which only
        // Initialize sets.
        if (!_initialized)
        {
            AchievementsService.RefreshInitialize();

            if (!_initialized)
            {
                return false;
            }
        }

        return true;
    }

    protected virtual void ProcessSimpleAchievementEvent(AchievementsEvent achievementsEvent)
    {
        // StoreStats is called only when SetAchievement reports success, so a failed key sends
        // nothing.
        if (SteamUserStats.SetAchievement(achievementsEvent.Key))
        {
            SteamUserStats.StoreStats();
        }
    }

    public override UniTask Clear(AchievementsEvent achievementEvent)
    {
        if (!CanUseSteamServices())
        {
            return UniTask.CompletedTask;
        }

        ClearSimpleAchievementEvent(achievementEvent);

        return UniTask.CompletedTask;
    }

    protected virtual void ClearSimpleAchievementEvent(AchievementsEvent achievementsEvent)
    {
        // Same pattern as unlocking: stats are stored only after a successful clear.
        if (SteamUserStats.ClearAchievement(achievementsEvent.Key))
        {
            SteamUserStats.StoreStats();
        }
    }
}
