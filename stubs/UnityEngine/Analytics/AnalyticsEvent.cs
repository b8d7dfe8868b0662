// Stand-in for UnityEngine.Analytics.AnalyticsEvent (Unity Analytics is a web service not available here): nothing is sent; each event is kept in AnalyticsRecorder.Sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized,
        AnalyticsDisabled,
        TooManyItems,
        SizeLimitReached,
        TooManyRequests,
        InvalidData,
        UnsupportedPlatform
    }

    public static class AnalyticsEvent
    {
        /// <summary>Records a custom event; an empty name is refused as InvalidData and not recorded.</summary>
        public static AnalyticsResult Custom(string customEventName, IDictionary<string, object> eventData = null)
        {
            if (string.IsNullOrEmpty(customEventName))
                return AnalyticsResult.InvalidData;
            AnalyticsRecorder.Record(customEventName, eventData);
            return AnalyticsResult.Ok;
        }
    }
}
