/*
 * Firestore model for one day's mass readings in the massReadings collection, with the date stored
 * as a string and parsed only when Date is read. ReadingsForDate looks a day up by that string.
 * The readings are nested three deep: groups, readings and citations, each level held in a
 * dictionary keyed by the stored map's keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;

namespace Obvodor.Models
{
    [Collection("massReadings")]
    public class MassReading : BaseModel
    {
        [JsonProperty("color")]
        public string Color { get; set; }

        [JsonProperty("date")]
        public string DateStr { get; set; }

        /// <summary>
        /// Not serialized; derived from DateStr on each read using the current culture's parsing
        /// rules.
        /// </summary>
        [JsonIgnore]
        public DateTime Date
        {
            get
            {
                // A null, empty or unparseable DateStr gives DateTime.MinValue rather than
                // throwing, so callers must treat MinValue as "no date".
                if (!DateTime.TryParse(DateStr, out DateTime date)) return DateTime.MinValue;
                return date;
            }
        }

        [JsonProperty("note")]
        public string Note { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("fullTitle")]
        public string FullTitle { get; set; }

        [JsonProperty("subtitle")]
        public string Subtitle { get; set; }

        [JsonProperty("readingGroups")]
        public Dictionary<string, ReadingGroup> ReadingGroups { get; set; }

        public override async Task UpsertAsync(bool overwrite = false)
        {
            var model = this;
            await GetCollectionRef<MassReading>().AddAsync(ref model, overwrite);
        }

        /// <summary>
        /// The stored date field must equal the zero-padded yyyy-MM-dd text exactly, and the time
        /// part of date is dropped. Returns null when nothing matches, and only the first result
        /// when several documents share the day.
        /// </summary>
        public static async Task<MassReading> ReadingsForDate(DateTime date)
        {
            IQuerySnapshot<MassReading> readingData = await Framework.Google.Firebase.Firestore.GetCollection<MassReading>().Where("date", "==", date.ToString("yyyy-MM-dd")).QueryAsync();
            return readingData.Count > 0 ? readingData.ModelsFromData()[0] : null;
        }

        /// <summary>
        /// A named group with its own note, holding readings keyed by the stored map's keys.
        /// </summary>
        public class ReadingGroup
        {
            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("note")]
            public string Note { get; set; }

            [JsonProperty("readings")]
            public Dictionary<string, Reading> Readings { get; set; }
        }

        /// <summary>
        /// One reading of a given type, with its citations keyed by the stored map's keys.
        /// </summary>
        public class Reading
        {
            [JsonProperty("type")]
            public string Type { get; set; }

            [JsonProperty("citations")]
            public Dictionary<string, Citation> Citations { get; set; }
        }

        /// <summary>
        /// A reference string with a note, as stored.
        /// </summary>
        public class Citation
        {
            [JsonProperty("note")]
            public string Note { get; set; }
            
            [JsonProperty("reference")]
            public string Reference { get; set; }
        }
    }
}
