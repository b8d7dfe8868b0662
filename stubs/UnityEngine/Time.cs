// Stand-in for UnityEngine.Time (Unity is not available here): simulated clocks advanced by EngineLoop, one frame at a time.
namespace UnityEngine
{
    /// <summary>
    /// Values change only when EngineLoop sets them; smoothDeltaTime just returns deltaTime, unlike
    /// Unity, which smooths it across frames.
    /// </summary>
    public static class Time
    {
        internal static float _deltaTime;
        internal static bool _inFixedStep;

        public static float time { get; internal set; }

        public static float deltaTime => _inFixedStep ? fixedDeltaTime : _deltaTime;

        public static float unscaledTime { get; internal set; }

        public static float unscaledDeltaTime { get; internal set; }

        public static float fixedTime { get; internal set; }

        public static float fixedUnscaledTime { get; internal set; }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float fixedUnscaledDeltaTime => fixedDeltaTime;

        public static float smoothDeltaTime => deltaTime;

        public static float maximumDeltaTime { get; set; } = 0.3333333f;

        public static float timeScale { get; set; } = 1f;

        public static float realtimeSinceStartup { get; internal set; }

        public static float timeSinceLevelLoad => time - _levelLoadTime;

        internal static float _levelLoadTime;

        public static int frameCount { get; internal set; }

        public static bool inFixedTimeStep => _inFixedStep;

        internal static void Reset()
        {
            _deltaTime = 0f;
            _inFixedStep = false;
            time = unscaledTime = unscaledDeltaTime = fixedTime = fixedUnscaledTime = realtimeSinceStartup = _levelLoadTime = 0f;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
