// Stand-in for UnityEngine.Application, RuntimePlatform, QualitySettings, Cursor, Screen and SystemInfo (Unity is not available here).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
        PS4 = 25,
        XboxOne = 27,
        Switch = 32
    }

    public enum SystemLanguage
    {
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Japanese = 22,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        ChineseSimplified = 40,
        Unknown = 42
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static event LogCallback logMessageReceivedThreaded;

        public static event Action quitting;

        public static bool isPlaying { get; internal set; } = true;

        public static bool isEditor => false;

        public static bool isFocused => true;

        public static bool genuine => true;

        public static bool genuineCheckAvailable => true;

        /// <summary>
        /// Fixed to the Linux player and, below, to English, whatever the host machine is; Unity
        /// reports the real platform and system language.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        public static SystemLanguage systemLanguage => SystemLanguage.English;

        public static string version { get; set; } = "1.0";

        public static string productName { get; set; } = "Game";

        public static string companyName { get; set; } = "Studio";

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        /// <summary>The folder of saved files: the environment variable UNITY_PERSISTENT_DATA_PATH, else a folder under the user's data.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), companyName, productName);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath => AppContext.BaseDirectory;

        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

        public static string temporaryCachePath => Path.GetTempPath();

        /// <summary>
        /// Raises quitting and clears isPlaying, but the process keeps running, whereas a Unity
        /// player exits.
        /// </summary>
        public static void Quit()
        {
            quitting?.Invoke();
            isPlaying = false;
        }

        /// <summary>
        /// The exit code is ignored in this stub.
        /// </summary>
        public static void Quit(int exitCode) => Quit();

        /// <summary>
        /// Only logs the address, whereas Unity opens it with the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }

        internal static void ResetEvents()
        {
            logMessageReceived = null;
            logMessageReceivedThreaded = null;
            quitting = null;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }

        public static bool visible { get; set; } = true;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;

        public static int height { get; set; } = 1080;

        public static bool fullScreen { get; set; }

        public static float dpi => 96f;
    }

    public enum DeviceType
    {
        Unknown,
        Handheld,
        Console,
        Desktop
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                uint hash = 2166136261;
                foreach (char c in Environment.MachineName)
                    hash = (hash ^ c) * 16777619;
                return hash.ToString("x8");
            }
        }

        public static string deviceName => Environment.MachineName;

        public static string deviceModel => "PC";

        public static DeviceType deviceType => DeviceType.Desktop;

        public static string operatingSystem => Environment.OSVersion.ToString();

        public static string processorType => Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? "x86_64";

        public static int processorCount => Environment.ProcessorCount;

        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
    }
}
