// Stand-in for Google Analytics for Firebase: events, user properties and screens are printed.
using System;
using System.Collections.Generic;
using System.Linq;
using Mivitor.Xampfire.Injections.Firebase;

namespace Obvodor.Host.Firebase
{
    public class Analytics : IAnalytics
    {
        public bool IsEnabled { get; set; } = true;

        void Print(string text)
        {
            if (IsEnabled)
                Console.WriteLine($"[Firebase Analytics] {text}");
        }

        public void LogAnalyticsEvent(string name, Dictionary<string, object> parameters = null)
        {
            // Any name or parameter is printed unchecked, whereas Firebase drops events that break
            // its naming limits.
            Print($"event {name}" + (parameters == null ? "" : " " + string.Join(", ", parameters.Select(p => $"{p.Key}={p.Value}"))));
        }

        public void SetAnalyticsUserProperty(string name, string value) => Print($"user property {name}={value}");

        public void SetCurrentScreen(string name, string className) => Print($"screen {name} ({className})");
    }
}
