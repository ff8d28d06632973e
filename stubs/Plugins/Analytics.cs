// Stand-in for the PG analytics service: each event is written to the log with its parameters.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PG.Services.Analytics
{
    public class AnalyticsController
    {
        public static AnalyticsController Instance { get; } = new AnalyticsController();

        public void LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            string values = parameters == null ? "" : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
            Debug.Log("Analytics: " + eventName + " {" + values + "}");
        }
    }
}
