/*
 * Reads and rotates donor records in the donors collection, each carrying a display name,
 * location, thumbnail and the time it was last assigned. GetNextAsync picks the donor with the
 * oldest assignedAt and restamps it at once through UpsertAsync, so successive calls cycle through
 * the donors. GetAsync loads one donor by id, defaulting to the signed-in user. NeedsRefresh tells
 * callers when the held donor is stale, and GiveTitle and GiveBody format localized text with its
 * name and location.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Mivitor.Xampfire.Firestore.Models;
using Obvodor.Framework;
using Obvodor.Framework.Google;
using Firestore = Mivitor.Xampfire.Injections.Firebase.Firestore;

namespace Obvodor.Models
{
    [Firestore.Collection("donors")]
    public class Donor: BaseModel, IUserStub
    {
        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        [JsonProperty("location")]
        public string Location { get; set; }

        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }

        [JsonProperty("assignedAt")]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime AssignedAt { get; set; }

        /// <summary>
        /// Explicit implementation so IUserStub.Id returns the BaseModel document id.
        /// </summary>
        string IUserStub.Id => base.Id;

        [JsonIgnore]
        public bool NeedsRefresh => string.IsNullOrWhiteSpace(DisplayName) || AssignedAt.Date != DateTime.Now.Date;

        [JsonIgnore]
        public string GiveTitle => string.Format(i18n.PaidForYouToday, DisplayName);

        [JsonIgnore]
        public string GiveBody => string.Format(i18n.WillYouPayItForward, DisplayName, Location);

        /// <summary>
        /// Only stamps assignedAt in the store; other fields are never written, and overwrite is
        /// ignored.
        /// </summary>
        public override async Task UpsertAsync(bool overwrite = false)
        {
            // Without an id there is no document to update.
            if (string.IsNullOrWhiteSpace(base.Id))
            {
                return;
            }

            var dataRef = GetDocumentRef<Donor>();

            // Writing now puts this donor last in GetNextAsync's ordering, so the next pick moves
            // on to the donor assigned longest ago.
            await dataRef.UpdateAsync(new Dictionary<string, object>
            {
                { "assignedAt", DateTime.Now }
            });

            // The local copy shows today too, so NeedsRefresh is false.
            AssignedAt = DateTime.Now;
        }

        public static async Task<Donor> GetAsync(string userId = null)
        {
            // A null argument falls back to the signed-in user's id.
            userId = userId ?? App.State.AuthUser.Id;

            var docSnap = await Firebase.Firestore.GetCollection<Donor>()
                    .GetDocument(userId)
                    .GetAsync();

            // A null snapshot gives null rather than throwing.
            return docSnap?.ModelFromData();
        }

        public static async Task<Donor> GetNextAsync()
        {
            var donorsRef = Firebase.Firestore.GetCollection<Donor>();
            var query = await donorsRef.OrderBy("assignedAt", false).Limit(1).QueryAsync();

            if (query.Count > 0)
            {
                var donor = query.Documents[0].ModelFromData();

                // Stamping before returning moves this donor to the end of the order, so the next
                // call picks a different one.
                await donor.UpsertAsync();
                return donor;
            }

            return null;
        }
    }
}
