// Stand-ins for Unity's ad and analytics services (UnityEngine.Advertisements, UnityEngine.Analytics):
// an ad is always ready, and showing one or sending an event prints one line.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool IsReady(string placementId) => true;

        public static void Show(string placementId) => Console.WriteLine("Advertisement: showing " + placementId);
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
            Console.WriteLine($"Analytics: {customEventName} ({string.Join(", ", eventData.Select(e => e.Key + ": " + e.Value))})");
    }
}
