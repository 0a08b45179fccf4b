/*
 * Stores a date and time as separate year-to-second integers and derives a DateTime from them for
 * the date key.
 */
using System;
using Newtonsoft.Json;
using Mivitor.Xampfire.Firestore.Models;

namespace Obvodor.Models
{
    public class DateTimeParts
    {
        [JsonProperty("year")]
        public int Year { get; set; }

        [JsonProperty("month")]
        public int Month { get; set; }

        [JsonProperty("day")]
        public int Day { get; set; }

        [JsonProperty("hour")]
        public int Hour { get; set; }

        [JsonProperty("minute")]
        public int Minute { get; set; }

        [JsonProperty("second")]
        public int Second { get; set; }

        /// <summary>
        /// Get-only, computed from the parts on each read.
        /// </summary>
        [JsonProperty("date")]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime Date
        {
            get
            {
                // A default instance has every part at zero, and DateTime rejects year 0, so a
                // non-positive year yields DateTime.MinValue instead of throwing.
                if (Year <= 0)
                {
                    return DateTime.MinValue;
                }

                // Any other out-of-range part, such as Month 13 or Day 0, throws
                // ArgumentOutOfRangeException here.
                return new DateTime(Year, Month, Day, Hour, Minute, Second);
            }
        }
    }
}
