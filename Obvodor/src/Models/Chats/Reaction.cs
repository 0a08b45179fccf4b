using System.Threading.Tasks;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;

/// @cond
namespace Obvodor.Models.Chats
{
    /// <summary>
    /// A user's reaction to a message, kept under the message; Type is one of ReactionType.
    /// </summary>
    [Collection("reactions")]
    public class Reaction : BaseModel
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("userName")]
        public string UserName { get; set; }

        [JsonProperty("userThumbnail")]
        public string UserThumbnail { get; set; }

        public Reaction()
        {
        }

        /// <summary>
        /// Not stored; the reaction list shows it above the reactions.
        /// </summary>
        public Reaction(Message message) : this()
        {
            UserName = message.UserName;
            UserThumbnail = message.UserThumbnail;
        }

        /// <summary>
        /// The user's id is the document id, so each user has one reaction per message and a new
        /// instance deletes it.
        /// </summary>
        public Reaction(User user, Message message) : this()
        {
            SetId<Reaction>(user.Id, message.GetSubcollectionRef<Reaction>().GetPath());
            UserName = user.FullName;
            UserThumbnail = user.Thumbnail;
        }

        public override async Task UpsertAsync(bool overwrite = false)
        {
            var model = this;
            await GetCollectionRef<Reaction>().AddAsync(ref model, overwrite);
        }

        public async Task DeleteAsync()
        {
            await GetDocumentRef<Reaction>().DeleteAsync();
        }
    }
}
