using System;
using Obvodor.Framework;

namespace Obvodor.Extensions
{
    public static class DateTimeExtension
    {
        /// <summary>
        /// The first date on or after from that falls on the given day, so on a Sunday the next
        /// Sunday is today.
        /// </summary>
        public static DateTime Next(DateTime from, DayOfWeek dayOfWeek) =>
            from.AddDays(((int)dayOfWeek - (int)from.DayOfWeek + 7) % 7);

        /// <summary>
        /// True while today is before the day dayOffset days after date.
        /// </summary>
        public static bool IsDayFuture(this DateTime date, int dayOffset) =>
            DateTime.Now.Date < date.AddDays(dayOffset);

        /// <summary>
        /// "just now", "5 minutes ago", "3 hours ago", then the short date. Unspecified kind is
        /// treated as UTC.
        /// </summary>
        public static string RelativeDate(this DateTime date)
        {
            var local = date.ToLocalTime();
            var elapsed = DateTime.Now - local;
            if (elapsed.TotalMinutes < 1)
            {
                return i18n.JustNow;
            }
            if (elapsed.TotalHours < 1)
            {
                return $"{(int)elapsed.TotalMinutes} {i18n.MinutesAgo}";
            }
            if (elapsed.TotalDays < 1)
            {
                return $"{(int)elapsed.TotalHours} {i18n.HoursAgo}";
            }
            return local.ToString("d");
        }
    }
}
