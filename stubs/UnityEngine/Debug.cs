// Stand-in for UnityEngine.Debug and LogType (Unity is not available here): writes to the console and raises Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        /// <summary>
        /// This is fixed at true here, while Unity gives true only in the Editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild => true;

        /// <summary>When false, nothing is written to the console (the log event is still raised).</summary>
        public static bool WriteToConsole { get; set; } = true;

        public static void Log(object message) => Write(LogType.Log, message);

        public static void Log(object message, Object context) => Write(LogType.Log, message);

        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));

        public static void LogWarning(object message) => Write(LogType.Warning, message);

        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);

        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));

        public static void LogError(object message) => Write(LogType.Error, message);

        public static void LogError(object message, Object context) => Write(LogType.Error, message);

        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));

        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);

        public static void LogException(Exception exception, Object context) => LogException(exception);

        public static void LogAssertion(object message) => Write(LogType.Assert, message);

        public static void Assert(bool condition)
        {
            if (!condition)
                Write(LogType.Assert, "Assertion failed");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
                Write(LogType.Assert, message);
        }

        /// <summary>
        /// DrawLine, DrawRay and Break do nothing here; in Unity the lines are drawn in the Scene
        /// view and Break pauses the Editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true)
        {
        }

        public static void Break()
        {
        }

        private static void Write(LogType type, object message, string stackTrace = null)
        {
            string text = message?.ToString() ?? "Null";
            if (WriteToConsole)
            {
                var prefix = type == LogType.Log ? "" : "[" + type + "] ";
                Console.WriteLine(prefix + text);
            }
            Application.RaiseLog(text, stackTrace ?? Environment.StackTrace, type);
        }
    }
}
