/*
 * Runs two startup checks against the app's build number. One compares it with the minimum in the
 * loaded global settings and sends the user to the store. The other shows release notes once after
 * the app moves to a newer build.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Obvodor.Framework
{
    public static class UpdateManager
    {
        public static async Task CheckNewVersionAsync()
        {
            int currVersion = Environment.VersionCode;

            while (App.State.Globals == null || App.State.Globals.DeviceVersion == 0) await Task.Delay(25);

            // Reached only after the loop above sees Globals loaded with a nonzero DeviceVersion;
            // it polls every 25 ms with no time limit.
            int minVersion = App.State.Globals.DeviceVersion;
            if (minVersion > currVersion)
            {
                bool updateRequired = App.State.Globals.Versions.UpdateRequired;
                if (updateRequired)
                {
                    await App.CurrentPage.DisplayAlert(i18n.UpdateRequiredTitle, i18n.UpdateRequired, i18n.Update);
                    await Launcher.OpenAsync(new Uri(Environment.AppStoreUrl));
                }

                // A required update also falls through to this optional notice if the notice
                // hasn't been shown yet. The flag is set whether the user picks Update or Not now.
                if (!App.Instance.UpdateNoticeSeen)
                {
                    if (await App.CurrentPage.DisplayAlert(i18n.UpdateAvailableTitle, i18n.UpdateAvailable, i18n.Update, i18n.NotNow))
                    {
                        await Launcher.OpenAsync(new Uri(Environment.AppStoreUrl));
                    }

                    App.Instance.UpdateNoticeSeen = true;
                }
            }
        }


        public static async Task CheckUpdatedAsync()
        {
            int currVersion = Environment.VersionCode;
            if (UserPrefs.OnVersion < currVersion)
            {
                // The version is stored before any alert, so the notes show only once per new
                // build even if the alert is dismissed.
                UserPrefs.OnVersion = currVersion;
                // Tries a platform key first, such as ReleaseNotes42iOS for build 42 on iOS, then
                // ReleaseNotes42; if neither exists, nothing is shown.
                string notes = i18n.Translate($"ReleaseNotes{currVersion}{Xamarin.Forms.Device.RuntimePlatform}");
                if (string.IsNullOrEmpty(notes))
                {
                    notes = i18n.Translate($"ReleaseNotes{currVersion}");
                }
                if (!string.IsNullOrEmpty(notes))
                {
                    await App.CurrentPage.DisplayAlert(i18n.UpToDate, $"{i18n.Version} {Environment.VersionName}\n\n{notes}", i18n.Ok);
                }
            }
        }
    }
}
