// Stand-in for the SteamManager script that ships with Steamworks.NET (not served by NuGet; Steam is not available here): Initialized stays false unless the host turns it on.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    private static bool s_HostInitialized;

    static SteamManager()
    {
        EngineLoop.Resetting += () => s_HostInitialized = false;
    }

    /// <summary>True only after the host called HostSetInitialized(true); Steam is never assumed to be present.</summary>
    public static bool Initialized => s_HostInitialized;

    /// <summary>Host-side: pretends the Steam client started (true) or went away (false). Cleared by EngineLoop.Reset.</summary>
    public static void HostSetInitialized(bool initialized)
    {
        s_HostInitialized = initialized;
    }
}

namespace Steamworks
{
    // Steamworks.NET throws when its API is used before SteamAPI.Init succeeded; the stand-in does the same.
    internal static class SteamApiGuard
    {
        internal static void RequireInitialized()
        {
            if (!SteamManager.Initialized)
                throw new System.InvalidOperationException("Steamworks is not initialized (stand-in: call SteamManager.HostSetInitialized(true) first).");
        }
    }
}
