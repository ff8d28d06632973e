/*
 * Turns game actions into analytics events. Each public Raise method builds a new dictionary of
 * string parameters keyed by stat, tank or answer. It pairs that dictionary with a fixed event
 * name and hands both through the private LogEvent to AnalyticsController.Instance. The class
 * keeps no state of its own, and callers reach it through the single static Instance, created once
 * by the field's initializer.
 */
using System.Collections.Generic;
using PG.Services.Analytics;

namespace Core
{
    /// <summary>
    /// Game events for analytics: each Raise logs one event with its parameters.
    /// </summary>
    public class EventManager
    {
        public static readonly EventManager Instance = new EventManager();

        /// <summary>
        /// Stat and tank are logged exactly as the caller passes them, and all four upgrade events
        /// share these two keys.
        /// </summary>
        public void RaiseUpgradeParam(string stat, string tank)
        {
            LogEvent("UpgradeParam", new Dictionary<string, string> { { "stat", stat }, { "tank", tank } });
        }

        public void RaiseUpgradeParamToMax(string stat, string tank)
        {
            LogEvent("UpgradeParamToMax", new Dictionary<string, string> { { "stat", stat }, { "tank", tank } });
        }

        public void RaiseWatchAdsForUpgrade(string stat, string tank)
        {
            LogEvent("WatchAdsForUpgrade", new Dictionary<string, string> { { "stat", stat }, { "tank", tank } });
        }

        /// <summary>
        /// The event name is a literal, so what analytics receives is WatchAdsForMaxUpgrade
        /// whatever the method is called.
        /// </summary>
        public void RaiseWatchAdsFormMaxUpgrade(string stat, string tank)
        {
            LogEvent("WatchAdsForMaxUpgrade", new Dictionary<string, string> { { "stat", stat }, { "tank", tank } });
        }

        public void RaiseOnBuyTank(string tank)
        {
            LogEvent("BuyTank", new Dictionary<string, string> { { "tank", tank } });
        }

        public void RaiseWatchAdsForTank(string tank)
        {
            LogEvent("WatchAdsForTank", new Dictionary<string, string> { { "tank", tank } });
        }

        public void RaiseRateUsPickAnswer(string answer)
        {
            LogEvent("RateUsPickAnswer", new Dictionary<string, string> { { "answer", answer } });
        }

        /// <summary>
        /// Both Rate Us open events carry an empty parameter set, only their name.
        /// </summary>
        public void RaiseRateUsManualOpen()
        {
            LogEvent("RateUsManualOpen", new Dictionary<string, string>());
        }

        public void RaiseRateUsAutoOpen()
        {
            LogEvent("RateUsAutoOpen", new Dictionary<string, string>());
        }

        private void LogEvent(string name, Dictionary<string, string> parameters)
        {
            AnalyticsController.Instance.LogEvent(name, parameters);
        }
    }
}
