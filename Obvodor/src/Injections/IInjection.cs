/*
 * Contracts for device-dependent services that shared code calls without knowing the platform,
 * each in its own region. They cover the base URL, contacts, environment and theme, file paths,
 * haptics, image resizing, goal reminders, PDF viewing, text measurement and typed user
 * preferences. Only interfaces and their enums are declared here.
 */
using System;
using Obvodor.Views.CustomRenderers;
using System.Threading.Tasks;
using System.Collections.Generic;
using Xamarin.Forms;
using Obvodor.Models;

namespace Obvodor.Injections
{
    #region BaseUrl
    public interface IBaseUrl
    {
        string Get ();
    }
    #endregion

    #region Contacts
    public interface IContacts
    {
        Task<IEnumerable<Contact>> GetContactListAsync(Func<Contact, bool> filter = null);
    }
    #endregion

    #region Environment
    public enum AppTheme
    {
       Light,
       Dark
    }

    public interface IEnvironment
    {
        string AppId { get; }
        bool IsDev { get; }
        int VersionCode { get; }
        string VersionName { get; }

        string AppStoreUrl { get; }

        bool OsSupportsDarkMode { get; }
        /// <summary>
        /// The device theme is reported as one of the two AppTheme values, next to a flag for
        /// whether the OS supports dark mode at all.
        /// </summary>
        AppTheme CurrentDeviceTheme { get; }

        void LaunchStoreRatingDialog ();

        bool IsOSVersionAtLeast (int major, int minor);
    }
    #endregion

    #region FileHelper
    public interface IFileHelper
    {
        /// <summary>
        /// This is the only path lookup whose file name is optional.
        /// </summary>
        string GetAssetPath (string filename = null);
        string GetDatabasePath (string filename);
        string GetLibraryPath (string filename);
        string GetCachePath (string filename);
        bool FileExists (string directory, string filename);
        bool PathExists (string path);
    }
    #endregion

    #region HapticFeedback
    /// <summary>
    /// Five impact styles are passed to Impact, while HapticNotificationType lists the three
    /// outcomes passed to Notification.
    /// </summary>
    public enum HapticImpactType {
        Soft,
        Light,
        Medium,
        Heavy,
        Rigid
    }

    public enum HapticNotificationType {
        Error,
        Success,
        Warning
    }

    public interface IHapticFeedback
    {
        void Impact (HapticImpactType type);
        void Notification (HapticNotificationType type);
        void Selection ();
    }
    #endregion

    #region ImageHelper
    public interface IImageHelper
    {
        /// <summary>
        /// Both methods return image bytes asynchronously, one from a video file and one from an
        /// image file, each given a largestSide size.
        /// </summary>
        Task<byte[]> ImageDataFromVideoAsync (string videoPath, float largestSide);
        Task<byte[]> ResizedImageFromFileAsync (string imagePath, float largestSide);
    }
    #endregion

    #region NotifScheduler
    public interface INotifScheduler
    {
        /// <summary>
        /// Reminders are set and cancelled per Goal.
        /// </summary>
        void SetGoalReminder (Goal goal);
        void CancelGoalReminder (Goal goal);
    }
    #endregion

    #region PdfViewer
    public interface IPdfViewer
    {
        ZoomableWebView OpenPdf (string filename);
    }
    #endregion

    #region StringHelper
    /// <summary>
    /// IStringHelper and ITextMeter declare the same measurement signature, differing only in the
    /// name of the width parameter.
    /// </summary>
    public interface IStringHelper
    {
        Size MeasureTextSize(string text, double maxWidth, double fontSize, string fontName = null);
    }
    #endregion

    #region TextMeter
    public interface ITextMeter
    {
        Size MeasureTextSize(string text, double width, double fontSize, string fontName = null);
    }
    #endregion

    #region UserPrefs
    /// <summary>
    /// Typed key-value preferences: five getters and five matching setters, one pair each for bool,
    /// int, float, double and string.
    /// </summary>
    public interface IUserPrefs
    {
        bool GetBoolean (string key);
        int GetInteger (string key);
        float GetFloat (string key);
        double GetDouble (string key);
        string GetString (string key);
        void SetBoolean (string key, bool val);
        void SetInteger (string key, int val);
        void SetFloat (string key, float val);
        void SetDouble (string key, double val);
        void SetString (string key, string val);
    }
    #endregion
} 
