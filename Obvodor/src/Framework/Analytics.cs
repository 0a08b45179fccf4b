/*
 * Logs a named event to Firebase Analytics and adds the signed-in user's id when one exists; any
 * exception is swallowed, so callers never see a failure.
 */
using System;
using System.Collections.Generic;

namespace Obvodor.Framework
{
    public static class Analytics
    {
        public static async void TrackEvent(string name, Dictionary<string, object> properties = null)
        {
            try
            {
                if (properties == null) { properties = new Dictionary<string, object>(); }
                if (App.State?.AuthUser?.Id != null)
                {
                    // This writes into the caller's dictionary, and an existing userId key makes
                    // Add throw, so the event is dropped.
                    properties.Add("userId", App.State.AuthUser.Id);
                }

                Google.Firebase.Analytics.LogAnalyticsEvent(name, properties);
            }
            catch (Exception)
            {
            }
        }
    }
}
