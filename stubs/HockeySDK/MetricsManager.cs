// Stand-in for HockeyApp's MetricsManager: events are written to standard error instead of the service.
using System;
using System.Collections.Generic;
using System.Linq;

namespace HockeyApp
{
    public static class MetricsManager
    {
        public static void TrackEvent(string eventName)
        {
            Console.Error.WriteLine("[metrics] " + eventName);
        }

        public static void TrackEvent(string eventName, IDictionary<string, string> properties, IDictionary<string, double> measurements)
        {
            var values = properties.Select(p => p.Key + "=" + p.Value).Concat(measurements.Select(m => m.Key + "=" + m.Value));
            Console.Error.WriteLine("[metrics] " + eventName + " {" + string.Join(", ", values) + "}");
        }
    }
}
