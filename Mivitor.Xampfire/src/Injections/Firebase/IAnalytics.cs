/*
 * Platform analytics service for events, user properties and screen tracking.
 */
using System.Collections.Generic;

namespace Mivitor.Xampfire.Injections.Firebase
{
    public interface IAnalytics
    {
        /// <summary>
        /// Read and write, so callers can turn analytics collection on or off.
        /// </summary>
        bool IsEnabled { get; set; }
        void LogAnalyticsEvent(string name, Dictionary<string, object> parameters = null);
        void SetAnalyticsUserProperty(string name, string value);
        void SetCurrentScreen(string name, string className);
    }
}
