/*
 * Typed accessors for locally stored user settings. OnVersion goes through the injected IUserPrefs
 * service. The other values use Xamarin.Essentials Preferences keyed by the property's own name,
 * so renaming a property orphans its stored value. Confession is stored as JSON and cached in a
 * static field after the first read.
 */
using Obvodor.Injections;
using Obvodor.Models;
using Newtonsoft.Json;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Obvodor.Framework
{
    public static class UserPrefs
    {
        public static IUserPrefs Instance => DependencyService.Get<IUserPrefs>();

        public static int OnVersion
        {
            get => Instance.GetInteger("onVersion");
            set => Instance.SetInteger("onVersion", value);
        }

        /// <summary>
        /// Defaults apply when nothing is stored: the Light theme, automatic theme selection on,
        /// and null for the deep link, inviter and token strings.
        /// </summary>
        public static string SelectedTheme
        {
            get => Preferences.Get(nameof(SelectedTheme), "Light");
            set => Preferences.Set(nameof(SelectedTheme), value);
        }

        public static bool SelectThemeAutomatically
        {
            get => Preferences.Get(nameof(SelectThemeAutomatically), true);
            set => Preferences.Set(nameof(SelectThemeAutomatically), value);
        }

        public static string StickyDeepLink
        {
            get => Preferences.Get(nameof(StickyDeepLink), null);
            set => Preferences.Set(nameof(StickyDeepLink), value);
        }

        public static string InvitedById
        {
            get => Preferences.Get(nameof(InvitedById), null);
            set => Preferences.Set(nameof(InvitedById), value);
        }

        public static string LastFcmToken
        {
            get => Preferences.Get(nameof(LastFcmToken), null);
            set => Preferences.Set(nameof(LastFcmToken), value);
        }

        private static UserConfession confession;
        /// <summary>
        /// A first read with nothing stored creates a record dated today but persists nothing.
        /// Callers change the returned cached object and must call SaveConfession to keep the
        /// changes.
        /// </summary>
        public static UserConfession Confession
        {
            get
            {
                if (confession != null) return confession;

                var confessionJson = Preferences.Get(nameof(Confession), null);
                if (confessionJson != null)
                {
                    confession = JsonConvert.DeserializeObject<UserConfession>(confessionJson);
                }
                else
                {
                    confession = new UserConfession { ConfessedAt = DateTime.Today };
                }
                return confession;
            }
        }

        /// <summary>
        /// Serializes the cached instance, loading or creating it first if it was never read.
        /// </summary>
        public static void SaveConfession()
        {
            string confessionJson = JsonConvert.SerializeObject(Confession);
            Preferences.Set(nameof(Confession), confessionJson);
        }
    }
}
