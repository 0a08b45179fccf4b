/*
 * Collects app-wide constants: culture-dependent day and month names, push-notification topic
 * names, a Google browser key field, themed colours and fixed numeric limits. Day and month names
 * are rebuilt from App.CurrentCulture on each call. Colour properties resolve through
 * App.Instance.CurrentThemeResource on each read, so both follow the current settings instead of
 * caching them. Topic names are built from literal fragments, and the values in Values are
 * compile-time constants that need no app state.
 */
using Obvodor.Resources;
using System;
using Xamarin.Forms;

namespace Obvodor
{
    public static class Constants
    {

        /// <summary>
        /// Culture is read on every call, so a change to App.CurrentCulture shows up without a
        /// restart.
        /// </summary>
        public static string[] DayNames()
        {
            // The format object is captured once, so all seven names come from one culture even if
            // App.CurrentCulture changes during the call. Each call allocates a fresh array, so a
            // caller may change its copy without affecting other callers.
            var f = App.CurrentCulture.DateTimeFormat;
            // Index 0 is Sunday, matching the numeric value of DayOfWeek, so
            // names[(int)date.DayOfWeek] picks the right entry.
            return new string[] { f.GetDayName(DayOfWeek.Sunday), f.GetDayName(DayOfWeek.Monday), f.GetDayName(DayOfWeek.Tuesday), f.GetDayName(DayOfWeek.Wednesday), f.GetDayName(DayOfWeek.Thursday), f.GetDayName(DayOfWeek.Friday), f.GetDayName(DayOfWeek.Saturday) };
        }

        /// <summary>
        /// Only months 1 to 12 are read, so a calendar's thirteenth month, if it has one, is left
        /// out of the result.
        /// </summary>
        public static string[] MonthNames()
        {
            // As with DayNames, the array is new on every call and every name comes from the same
            // captured format object.
            var f = App.CurrentCulture.DateTimeFormat;
            // GetMonthName is 1-based, so index 0 holds January: MonthNames()[month - 1] gives the
            // name for a DateTime.Month value.
            return new string[]{ f.GetMonthName(1), f.GetMonthName(2), f.GetMonthName(3), f.GetMonthName(4), f.GetMonthName(5), f.GetMonthName(6), f.GetMonthName(7), f.GetMonthName(8), f.GetMonthName(9), f.GetMonthName(10), f.GetMonthName(11), f.GetMonthName(12) };
        }


        /// <summary>
        /// Topic names are built by string concatenation; a group id of "abc" gives
        /// "groups_abc_posts" and "groups_abc_messages".
        /// </summary>
        public static class PushTopics
        {
            /// <summary>
            /// Announcements reuse the group-post format, so this is "groups_obvodor_posts" and
            /// follows any change to GroupPosts.
            /// </summary>
            public static string ObvodorAnnouncements { get { return GroupPosts("obvodor"); } }
            /// <summary>
            /// The platform topics are fixed literals and do not go through GroupPosts, so changing
            /// the group format leaves them unchanged.
            /// </summary>
            public static string ObvodorIos { get { return "obvodor_ios"; } }
            public static string ObvodorAndroid { get { return "obvodor_android"; } }
            /// <summary>
            /// The id is not checked. A null id concatenates as empty and gives "groups__posts",
            /// and an empty id gives the same string.
            /// </summary>
            public static string GroupPosts(string groupId) { return "groups_" + groupId + "_posts"; }
            /// <summary>
            /// Ids may contain underscores: "a_b" gives "groups_a_b_messages". Splitting a topic
            /// name on "_" therefore cannot reliably recover the group id.
            /// </summary>
            public static string GroupMessages(string groupId) { return "groups_" + groupId + "_messages"; }
        }

        public static class GoogleApiCredentials
        {
            /// <summary>
            /// This is a mutable static field, not a const. It can be reassigned at runtime, and
            /// each later read sees the newest value.
            /// </summary>
            public static string BrowserKey = "YOUR_GOOGLE_BROWSER_KEY";
        }


        /// <summary>
        /// Each property looks the colour up in the current theme on every read, so values follow a
        /// theme switch.
        /// </summary>
        public static class Colors
        {
            /// <summary>
            /// PrimaryColor is also the fallback for every failed lookup. If its key is missing
            /// from the current theme, every colour that fails to resolve ends up as Color.Default.
            /// </summary>
            public static Color PrimaryColor { get { return GetColor("PrimaryColor"); } }
            /// <summary>
            /// Each property passes its own name as a string key. A mistyped key throws no error
            /// and returns PrimaryColor, which can hide the mistake.
            /// </summary>
            public static Color SecondaryColor { get { return GetColor("SecondaryColor"); } }
            public static Color TertiaryColor { get { return GetColor("TertiaryColor"); } }
            public static Color HighlightColor { get { return GetColor("HighlightColor"); } }
            public static Color SecondaryButtonColor { get { return GetColor("SecondaryButtonColor"); } }
            public static Color TertiaryButtonColor { get { return GetColor("TertiaryButtonColor"); } }
            public static Color WarningColor { get { return GetColor("WarningColor"); } }
            public static Color SuccessColor { get { return GetColor("SuccessColor"); } }
            public static Color PrimaryTextColor { get { return GetColor("PrimaryTextColor"); } }
            public static Color SecondaryTextColor { get { return GetColor("SecondaryTextColor"); } }
            public static Color TertiaryTextColor { get { return GetColor("TertiaryTextColor"); } }
            public static Color HighlightTextColor { get { return GetColor("HighlightTextColor"); } }
            public static Color WarningTextColor { get { return GetColor("WarningTextColor"); } }
            public static Color FadedTextColor { get { return GetColor("FadedTextColor"); } }
            public static Color InvertedPrimaryTextColor { get { return GetColor("InvertedPrimaryTextColor"); } }
            public static Color InvertedSecondaryTextColor { get { return GetColor("InvertedSecondaryTextColor"); } }
            public static Color InvertedTertiaryTextColor { get { return GetColor("InvertedTertiaryTextColor"); } }
            public static Color InvertedHighlightTextColor { get { return GetColor("InvertedHighlightTextColor"); } }
            public static Color TitleColor { get { return GetColor("TitleColor"); } }
            public static Color SubtitleColor { get { return GetColor("SubtitleColor"); } }
            public static Color PrimaryBackgroundColor { get { return GetColor("PrimaryBackgroundColor"); } }
            public static Color SecondaryBackgroundColor { get { return GetColor("SecondaryBackgroundColor"); } }
            public static Color MenuPopupBackgroundColor { get { return GetColor("MenuPopupBackgroundColor"); } }
            public static Color NavigationBarColor { get { return GetColor("NavigationBarColor"); } }
            public static Color NavigationBarTextColor { get { return GetColor("NavigationBarTextColor"); } }
            public static Color TabBarColor { get { return GetColor("TabBarColor"); } }
            public static Color TabBarSelectedColor { get { return GetColor("TabBarSelectedColor"); } }
            public static Color TabBarUnselectedColor { get { return GetColor("TabBarUnselectedColor"); } }
            public static Color OutboundChatBubbleColor { get { return GetColor("OutboundChatBubbleColor"); } }
            public static Color OutboundChatTextColor { get { return GetColor("OutboundChatTextColor"); } }
            public static Color InboundChatBubbleColor { get { return GetColor("InboundChatBubbleColor"); } }
            public static Color InboundChatTextColor { get { return GetColor("InboundChatTextColor"); } }

            /// <summary>
            /// Colours named after hues still come from the theme. A theme can map "White" to any
            /// colour, because the value is only read from the resource.
            /// </summary>
            public static Color White { get { return GetColor("White"); } }
            public static Color OffWhite { get { return GetColor("OffWhite"); } }
            public static Color LightGray { get { return GetColor("LightGray"); } }
            public static Color Gray { get { return GetColor("Gray"); } }
            public static Color DarkGray { get { return GetColor("DarkGray"); } }
            public static Color Blackish { get { return GetColor("Blackish"); } }
            public static Color Black { get { return GetColor("Black"); } }
            public static Color Blue { get { return GetColor("Blue"); } }
            public static Color LightBlue { get { return GetColor("LightBlue"); } }
            public static Color Green { get { return GetColor("Green"); } }
            public static Color Purple { get { return GetColor("Purple"); } }
            public static Color Red { get { return GetColor("Red"); } }
            public static Color Yellow { get { return GetColor("Yellow"); } }

            /// <summary>
            /// Accent colours resolve through the same lookup. A theme without these keys shows
            /// them in PrimaryColor.
            /// </summary>
            public static Color AccentBlue { get { return GetColor("AccentBlue"); } }
            public static Color AccentYellow { get { return GetColor("AccentYellow"); } }
            public static Color AccentGreen { get { return GetColor("AccentGreen"); } }
            public static Color AccentPurple { get { return GetColor("AccentPurple"); } }
            public static Color AccentRed { get { return GetColor("AccentRed"); } }

            public static Color BlueWhite { get { return GetColor("BlueWhite"); } }


            /// <summary>
            /// Any failed lookup (missing key, wrong type, no theme) falls back to PrimaryColor. If
            /// "PrimaryColor" itself fails, Color.Default is returned.
            /// </summary>
            public static Color GetColor(string v) { try { return (Color)App.Instance.CurrentThemeResource[v]; } catch { return v == "PrimaryColor" ? Color.Default : PrimaryColor; } }
        }

        /// <summary>
        /// All members are const, so their values are copied into the code that uses them at
        /// compile time. Changing one takes effect only once that code is rebuilt.
        /// </summary>
        public static class Values
        {
            // Account
            public const int MinimumAge = 13;
            /// <summary>
            /// MinimumAge and AdultAge are year counts compared against a member's age.
            /// </summary>
            public const int AdultAge = 18;

            // Catechism
            public const int CatechismParagraphCount = 2865;

            // Images
            public const int ImageCompressionQuality = 80;
            /// <summary>
            /// ImageSize and ThumbnailSize are pixel dimensions; ImageCompressionQuality is on a 0
            /// to 100 scale.
            /// </summary>
            public const int ImageSize = 1024;
            /// <summary>
            /// ThumbnailSize is a quarter of ImageSize: 1024 / 4 = 256.
            /// </summary>
            public const int ThumbnailSize = 256;
            /// <summary>
            /// FixedRowHeight sits under the Images heading but is a separate value. Nothing here
            /// derives it from ImageSize or ThumbnailSize.
            /// </summary>
            public const int FixedRowHeight = 70;
        }

    }
}
