// Stand-in for the analytics service's custom events (Unity Analytics' Analytics.CustomEvent, the
// only call the game makes): it prints each event it receives and keeps it. Not the maker's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, InvalidData }

    public static class Analytics
    {
        /// <summary>The events received, name and data, in order.</summary>
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Received = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            if (string.IsNullOrEmpty(customEventName)) return AnalyticsResult.InvalidData;
            eventData = eventData ?? new Dictionary<string, object>();
            Received.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            Console.WriteLine("[Analytics] " + customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
            return AnalyticsResult.Ok;
        }
    }
}
