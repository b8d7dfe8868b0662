// Stand-in for Steamworks.NET's SteamUserStats (not served by NuGet; Steam is not available here): records the achievements set and cleared and each StoreStats call.
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private static readonly HashSet<string> _unlocked = new HashSet<string>();
        private static readonly List<string> _calls = new List<string>();

        static SteamUserStats()
        {
            EngineLoop.Resetting += () =>
            {
                _unlocked.Clear();
                _calls.Clear();
                StoreStatsCount = 0;
            };
        }

        /// <summary>The achievements currently set (set and not cleared since).</summary>
        public static IReadOnlyCollection<string> Unlocked => _unlocked;

        /// <summary>Every call in order, e.g. "SetAchievement(ACH_X)", "ClearAchievement(ACH_X)", "StoreStats()".</summary>
        public static IReadOnlyList<string> Calls => _calls;

        /// <summary>How many times StoreStats was called.</summary>
        public static int StoreStatsCount { get; private set; }

        public static bool SetAchievement(string pchName)
        {
            SteamApiGuard.RequireInitialized();
            _calls.Add("SetAchievement(" + pchName + ")");
            if (string.IsNullOrEmpty(pchName))
                return false;
            _unlocked.Add(pchName);
            return true;
        }

        public static bool ClearAchievement(string pchName)
        {
            SteamApiGuard.RequireInitialized();
            _calls.Add("ClearAchievement(" + pchName + ")");
            if (string.IsNullOrEmpty(pchName))
                return false;
            _unlocked.Remove(pchName);
            return true;
        }

        public static bool StoreStats()
        {
            SteamApiGuard.RequireInitialized();
            _calls.Add("StoreStats()");
            StoreStatsCount++;
            return true;
        }
    }
}
