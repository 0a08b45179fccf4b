using System.Threading.Tasks;
using Obvodor.Framework.Google;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;

/// @cond
namespace Obvodor.Models.Chats
{
    /// <summary>
    /// A user's membership of a chat, kept under the chat with the user's id as document id.
    /// </summary>
    [Collection("members")]
    public class Member : BaseModel, IUserStub
    {
        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }

        [JsonProperty("isAdmin"), JsonConverter(typeof(BoolConverter))]
        public bool IsAdmin { get; set; }

        [JsonProperty("isMuted"), JsonConverter(typeof(BoolConverter))]
        public bool IsMuted { get; set; }

        [JsonProperty("inviteId")]
        public string InviteId { get; set; }

        public Member()
        {
        }

        public Member(User user) : this()
        {
            Id = user.Id;
            DisplayName = user.FullName;
            Thumbnail = user.Thumbnail;
        }

        /// <summary>
        /// The signed-in user's membership of the chat, or null when not a member.
        /// </summary>
        public static async Task<Member> GetForChat(string chatId)
        {
            var snap = await Firebase.Firestore.GetCollection<Chat>().GetDocument(chatId)
                .GetCollection<Member>().GetDocument(App.State.AuthUser.Id).GetAsync();
            return snap?.ModelFromData();
        }

        public override async Task UpsertAsync(bool overwrite = false)
        {
            var model = this;
            await GetCollectionRef<Member>().AddAsync(ref model, overwrite);
        }

        string IUserStub.Id => Id;
    }
}
