/*
 * Exposes app and device facts from the platform's IEnvironment implementation through static
 * members, and picks dev or production values from its IsDev flag. Each member resolves that
 * implementation again through DependencyService on every access.
 */
using Obvodor.Injections;
using System;
using Xamarin.Forms;

namespace Obvodor
{
    public static class Environment
    {
        private static IEnvironment Instance => DependencyService.Get<IEnvironment>();

        public static string AppId => Instance.AppId;
        public static bool IsDev => Instance.IsDev;

        public static int VersionCode => Instance.VersionCode;
        public static string VersionName => Instance.VersionName;

        public static string ObvodorUid => Instance.IsDev ? "DEV_OFFICIAL_ACCOUNT_UID" : "PROD_OFFICIAL_ACCOUNT_UID";

        /// <summary>
        /// The setter stores an override. While the override is null, the getter returns the dev or
        /// production default chosen by IsDev, so assigning null restores the default.
        /// </summary>
        public static string DynamicLinkDomain { get => dynamicLinkDomain ?? (Instance.IsDev ? "https://dev.obvodor.example" : "https://go.obvodor.example"); set => dynamicLinkDomain = value; }
        private static string dynamicLinkDomain;
        /// <summary>
        /// Follows the same override-or-default rule as DynamicLinkDomain.
        /// </summary>
        public static string CloudFunctionDomain { get => cloudFunctionDomain ?? (Instance.IsDev ? "https://functions-staging.obvodor.example/" : "https://functions.obvodor.example/"); set => cloudFunctionDomain = value; }
        private static string cloudFunctionDomain;

        public static bool OsSupportsDarkMode => Instance.OsSupportsDarkMode;
        public static AppTheme CurrentDeviceTheme => Instance.CurrentDeviceTheme;

        public static bool IsOSVersionAtLeast(int major, int minor) => Instance.IsOSVersionAtLeast(major, minor);
        public static void LaunchStoreRatingDialog() => Instance.LaunchStoreRatingDialog();

        public static string AppStoreUrl => Instance.AppStoreUrl;
    }
}
