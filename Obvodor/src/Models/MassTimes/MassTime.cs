/*
 * Holds one mass-time entry deserialized from snake_case JSON, keeping the service type, day and
 * times as raw strings. Three JSON-ignored properties turn those strings into display text. Type
 * maps known service names to localized labels. DisplayTime formats the start and optional end as
 * 12-hour times. LocalizedDayOfWeek renders an English day name in the app's current culture. Each
 * property falls back to the raw stored string when it cannot interpret it.
 */
using System;
using Obvodor.Framework;
using Newtonsoft.Json;
using Plugin.Multilingual;

namespace Obvodor.Models.MassTimes
{
    public class MassTime
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("service_typename")]
        public string ServiceTypename { get; set; }

        [JsonProperty("comment")]
        public string Comment { get; set; }

        [JsonProperty("day_of_week")]
        public string DayOfWeek { get; set; }

        [JsonProperty("is_perpetual")]
        public bool IsPerpetual { get; set; }

        [JsonProperty("language")]
        public string Language { get; set; }

        [JsonProperty("time_end")]
        public string TimeEnd { get; set; }

        [JsonProperty("time_start")]
        public string TimeStart { get; set; }

        [JsonIgnore]
        public string Type
        {
            get
            {
                // Both "Week Days" and "Weekend" show as Mass. Any unlisted name, including null,
                // is returned unchanged through default.
                switch (ServiceTypename)
                {
                    case "Week Days":
                    case "Weekend": return i18n.Mass;
                    case "Confessions": return i18n.Confession;
                    case "Adorations": return i18n.Adoration;
                    case "Holy Days": return i18n.HolyDay;
                    case "Vigil for Holy Days": return i18n.HolyDayVigil;
                    default: return ServiceTypename;
                }
            }
        }

        [JsonIgnore]
        public string DisplayTime
        {
            get
            {
                // Parsing uses the current thread culture. For example, "18:30" becomes "6:30 PM"
                // in en-US, while text that does not parse is shown as stored.
                string displayTime = DateTime.TryParse(TimeStart, out DateTime start) ? start.ToString("h:mm tt") : TimeStart;
                // The end is appended only when it is non-blank and differs textually from the
                // start, so "09:00" to "09:00" displays as a single time.
                if (!string.IsNullOrWhiteSpace(TimeEnd)
                    && TimeStart != TimeEnd) {
                    string end = DateTime.TryParse(TimeEnd, out DateTime endVal) ? endVal.ToString("h:mm tt") : TimeEnd;
                    displayTime += $" – {end}";
                }

                return displayTime;
            }
        }

        [JsonIgnore]
        public string LocalizedDayOfWeek
        {
            get {
                // Only an enum name such as "Sunday" parses, and matching is case-sensitive. That
                // name is then localized with the culture held by CrossMultilingual, not the
                // thread culture, and an unparsed value is returned as stored.
                if (Enum.TryParse<DayOfWeek>(DayOfWeek, out DayOfWeek dow)) {
                    return CrossMultilingual.Current
                                            .CurrentCultureInfo
                                            .DateTimeFormat
                                            .GetDayName(dow);
                }
                return DayOfWeek;
            }
        }
    }
}
