using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obvodor.Framework.Google;
using Obvodor.Models.Groups;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;

/// @cond
namespace Obvodor.Models.Chats
{
    /// <summary>
    /// A group or direct chat; its messages, members and admins are subcollections.
    /// </summary>
    [Collection("chats")]
    public class Chat : BaseModel
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("thumbUrl")]
        public string ThumbUrl { get; set; }

        [JsonProperty("imageUrl")]
        public string ImageUrl { get; set; }

        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("dioceseId")]
        public string DioceseId { get; set; }

        [JsonProperty("lastMessage")]
        public string LastMessage { get; set; }

        [JsonProperty("messageCount")]
        public int MessageCount { get; set; }

        /// <summary>
        /// The inbox lists the chats whose memberIndex holds the user's id.
        /// </summary>
        Dictionary<string, bool> memberIndex;
        [JsonProperty("memberIndex")]
        public Dictionary<string, bool> MemberIndex
        {
            get => GetOrInit(ref memberIndex);
            set => memberIndex = value;
        }

        Dictionary<string, ChatDirectMember> directMembers;
        [JsonProperty("directMembers")]
        public Dictionary<string, ChatDirectMember> DirectMembers
        {
            get => GetOrInit(ref directMembers);
            set => directMembers = value;
        }

        [JsonProperty("isDirectMessage"), JsonConverter(typeof(BoolConverter))]
        public bool IsDirectMessage { get; set; }

        [JsonProperty("onlyAdminsCanInvite"), JsonConverter(typeof(BoolConverter))]
        public bool OnlyAdminsCanInvite { get; set; }

        [JsonProperty("isReadOnly"), JsonConverter(typeof(BoolConverter))]
        public bool IsReadOnly { get; set; }

        [JsonProperty("activeJourney")]
        public JourneyStub ActiveJourney { get; set; }

        /// <summary>
        /// A read-only chat takes messages from its admins only.
        /// </summary>
        [JsonIgnore]
        public bool CanWrite => !IsReadOnly || User.HasAccess(Id, "Admin");

        /// <summary>
        /// Messages not yet read, against the count stored by User.SetChatReadCount.
        /// </summary>
        [JsonIgnore]
        public int UnreadCount => Id != null && App.State?.AuthUser?.ChatReadCounts.TryGetValue(Id, out var read) == true ? MessageCount - read : MessageCount;

        public override async Task UpsertAsync(bool overwrite = false)
        {
            var model = this;
            await GetCollectionRef<Chat>().AddAsync(ref model, overwrite);
        }

        public async Task DeleteAsync()
        {
            await GetDocumentRef<Chat>().DeleteAsync();
        }

        /// <summary>
        /// The direct chat between the signed-in user and another user. Its id is made of both
        /// user ids in order, so both sides find the same chat; it is created when missing.
        /// </summary>
        public static async Task<Chat> GetOrCreateDmAsync(IUserStub other)
        {
            var me = App.State.AuthUser;
            var chatId = string.Join("_", new[] { me.Id, other.Id }.OrderBy(id => id, System.StringComparer.Ordinal));
            var chat = await GetModelAsync<Chat>(chatId);
            if (chat != null)
            {
                return chat;
            }

            chat = new Chat
            {
                Name = other.DisplayName,
                ThumbUrl = other.Thumbnail,
                UserId = me.Id,
                IsDirectMessage = true,
                MemberIndex = new Dictionary<string, bool> { { me.Id, true }, { other.Id, true } },
                DirectMembers = new Dictionary<string, ChatDirectMember>
                {
                    { me.Id, new ChatDirectMember(me) },
                    { other.Id, new ChatDirectMember(other) }
                }
            };
            chat.SetId<Chat>(chatId);
            await chat.UpsertAsync();
            return chat;
        }
    }
}
