/*
 * Maps an entry of the saints Firestore collection to a model, looks one up by calendar day and
 * month, and writes it back through the base collection reference.
 */
using System;
using System.Threading.Tasks;
using Obvodor.Framework.Google;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;
using Plugin.Multilingual;

namespace Obvodor.Models
{
    [Collection("saints")]
    public class Saint : BaseModel
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("body")]
        public string Body { get; set; }

        /// <summary>
        /// Stored as numbers under day and month because SaintForDate compares them with date.Day
        /// and date.Month; for 5 March the query asks day == 5 and month == 3, so months are
        /// 1-based.
        /// </summary>
        [JsonProperty("day")]
        public int DayOfMonth { get; set; }

        [JsonProperty("month")]
        public int Month { get; set; }

        [JsonProperty("image")]
        public string Image { get; set; }

        /// <summary>
        /// Matches day and month only, ignoring the year, so one saint entry serves every year; the
        /// first match wins, and null when none.
        /// </summary>
        public static async Task<Saint> SaintForDate(DateTime date)
        {
            var saintData = await Framework.Google.Firebase.Firestore.GetCollection<Saint>()
                .Where("day", "==", date.Day)
                .Where("month", "==", date.Month)
                .QueryAsync();
            return saintData.Count > 0 ? saintData.ModelsFromData()[0] : null;
        }

        public override async Task UpsertAsync(bool overwrite = false)
        {
            // AddAsync takes its model by ref, and this cannot be passed by ref inside a class, so
            // a local reference is used.
            var model = this;
            await GetCollectionRef<Saint>().AddAsync(ref model, overwrite);
        }
    }
}
