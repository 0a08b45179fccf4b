/*
 * Models a prayer intention stored in Firestore, with author details copied from a User, a
 * visibility target and a pray count. Instances are written with UpsertAsync and removed with
 * DeleteAsync through the base model's collection and document references. HasCopy checks whether
 * an intention already has an archived copy or a copy owned by the signed-in user.
 */
using System.Threading.Tasks;
using Obvodor.Framework;
using Obvodor.Framework.Google;
using Mivitor.Xampfire.Firestore;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;

namespace Obvodor.Models
{
    [Collection("intentions")]
    public class Intention : BaseModel
    {
        public class VisibilityObject
        {
            [JsonProperty("id")]
            public string Id { get; set; }

            [JsonProperty("type")]
            public string Type { get; set; }

            [JsonProperty("title")]
            public string Title { get; set; }
        }

        [JsonProperty("visibility")]
        public VisibilityObject Visibility { get; set; }

        /// <summary>
        /// Points a copy back at the intention it came from; HasCopy queries on this key.
        /// </summary>
        [JsonProperty("sourceIntentionId")]
        public string SourceIntentionId { get; set; }

        [JsonProperty("request")]
        public string Request { get; set; }

        [JsonProperty("prayCount")]
        public int PrayCount { get; set; }

        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("authorId")]
        public string AuthorId { get; set; }

        [JsonProperty("authorName")]
        public string AuthorName { get; set; }

        [JsonProperty("authorThumbnail")]
        public string AuthorThumbnail { get; set; }

        [JsonProperty("answeredMessage")]
        public string AnsweredMessage { get; set; }

        /// <summary>
        /// Puts the emoji and the count on separate lines, so a PrayCount of 5 gives "🙏\n5".
        /// </summary>
        [JsonIgnore]
        public string PrintedPrayCount => "🙏\n" + PrayCount.ToString();

        public Intention()
        {
        }

        /// <summary>
        /// UserId and AuthorId both start as the given user's id; they are separate fields, so
        /// other records may hold different values in each.
        /// </summary>
        public Intention(User user) : this()
        {
            UserId = user.Id;
            AuthorId = user.Id;
            AuthorName = user.FullName;
            AuthorThumbnail = user.Thumbnail;
        }

        public override async Task UpsertAsync(bool overwrite = false)
        {
            // This uses the same local-copy pattern as GroupAdmin, because this cannot be passed
            // by ref to AddAsync.
            var model = this;
            await GetCollectionRef<Intention>().AddAsync(ref model, overwrite);
        }

        public async Task DeleteAsync()
        {
            // The analytics event is recorded before the delete, so it is sent even if the
            // Firestore delete then fails.
            Analytics.TrackEvent("intention_archived");
            await GetDocumentRef<Intention>().DeleteAsync();
        }

        /// <summary>
        /// Returns true as soon as either check finds something. The first check looks for an
        /// archived intention stored under the same id. The second looks for an intention whose
        /// sourceIntentionId is this id and whose userId is the signed-in user. Otherwise it
        /// returns false.
        /// </summary>
        public static async Task<bool> HasCopy(string intentionId)
        {
            var copy = await Firebase.Firestore.GetCollection<ArchivedIntention>()
                .GetDocument(intentionId).GetAsync();
            if (copy.Exists) return true;

            // Requires a signed-in user; if App.State.AuthUser is null, this line throws.
            var currentUserId = App.State.AuthUser.Id;
            copy = await Firebase.Firestore.GetCollection<ArchivedIntention>()
                                .GetDocument(intentionId).GetAsync();

            // Limit(1) is enough because only the existence of a match matters, not how many there
            // are.
            var userCopies = await Firebase.Firestore.GetCollection<Intention>()
                                  .Where(new WhereClause("sourceIntentionId", "==", intentionId))
                                  .Where(new WhereClause("userId", "==", currentUserId))
                                  .Limit(1).QueryAsync();
            if (userCopies.Documents.Length > 0) return true;

            return false;
        }
    }
}
