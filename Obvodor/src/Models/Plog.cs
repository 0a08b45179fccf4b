/*
 * Firestore model for a prayer record in the plogs collection that copies the id, name and
 * thumbnail of both the person who prayed and the recipient into the record, along with the
 * prayer, intention, duration, comment and source path. The constructors fill only the praying
 * user's side, either from a User or from an Intention's author; every other field is left for
 * callers to set.
 */
using System;
using System.Threading.Tasks;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;

namespace Obvodor.Models
{
    [Collection("plogs")]
    public class Plog : BaseModel
    {
        // My Info
        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("userThumbnail")]
        public string UserThumbnail { get; set; }

        [JsonProperty("userName")]
        public string UserName { get; set; }

        // Recipient's Info
        [JsonProperty("recipientId")]
        public string RecipientId { get; set; }

        [JsonProperty("recipientThumbnail")]
        public string RecipientThumbnail { get; set; }

        [JsonProperty("recipientName")]
        public string RecipientName { get; set; }

        [JsonProperty("prayerId")]
        public string PrayerId { get; set; }

        [JsonProperty("prayerTitle")]
        public string PrayerTitle { get; set; }

        [JsonProperty("intentionId")]
        public string IntentionId { get; set; }

        [JsonProperty("duration")]
        public double Duration { get; set; }

        [JsonProperty("comment")]
        public string Comment { get; set; }

        [JsonProperty("sourcePath")]
        public string SourcePath { get; set; }

        public override async Task UpsertAsync(bool overwrite = false)
        {
            var model = this;
            await GetCollectionRef<Plog>().AddAsync(ref model, overwrite);
        }

        public Plog() { }
        /// <summary>
        /// Copies three fields once; later changes to the user are not reflected, and a null user
        /// throws NullReferenceException.
        /// </summary>
        public Plog(User user)
        {
            UserId = user.Id;
            UserName = user.FullName;
            UserThumbnail = user.Thumbnail;
        }
        
        /// <summary>
        /// Takes the user side from the intention's author fields, so the author counts as the one
        /// who prayed; a null intention throws.
        /// </summary>
        public Plog(Intention intention)
        {
            UserId = intention.AuthorId;
            UserName = intention.AuthorName;
            UserThumbnail = intention.AuthorThumbnail;
        }
    }
}
