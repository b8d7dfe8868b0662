// Part of the Unity Analytics stand-in (not a Unity API; the service is not available here): the events the game sent, for the host and tests to read.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class AnalyticsRecorder
    {
        public sealed class Entry
        {
            internal Entry(string name, Dictionary<string, object> data, float time, int frame)
            {
                Name = name;
                Data = data;
                Time = time;
                Frame = frame;
            }

            public string Name { get; }

            /// <summary>A copy of the event data as it was when sent.</summary>
            public IReadOnlyDictionary<string, object> Data { get; }

            /// <summary>Time.time when it was sent.</summary>
            public float Time { get; }

            /// <summary>Time.frameCount when it was sent.</summary>
            public int Frame { get; }
        }

        private static readonly List<Entry> _sent = new List<Entry>();

        static AnalyticsRecorder()
        {
            EngineLoop.Resetting += _sent.Clear;
        }

        /// <summary>Every event sent through AnalyticsEvent.Custom, oldest first; cleared by EngineLoop.Reset.</summary>
        public static IReadOnlyList<Entry> Sent => _sent;

        /// <summary>Host-side: forgets the events recorded so far.</summary>
        public static void Clear() => _sent.Clear();

        internal static void Record(string name, IDictionary<string, object> data)
        {
            var copy = data == null ? new Dictionary<string, object>() : new Dictionary<string, object>(data);
            _sent.Add(new Entry(name, copy, UnityEngine.Time.time, UnityEngine.Time.frameCount));
        }
    }
}
