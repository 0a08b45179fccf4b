using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obvodor.Framework.Google;
using Obvodor.Models.Groups;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;
using Xamarin.Forms;

/// @cond
namespace Obvodor.Models.Chats
{
    /// <summary>
    /// A message in a chat, a group's community chat or a post's comments; Type is "Text" or
    /// "Intention" (TypeSourceId is then the intention's id).
    /// </summary>
    [Collection("messages")]
    public class Message : BaseModel
    {
        [JsonProperty("content")]
        public string Content { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("typeSourceId")]
        public string TypeSourceId { get; set; }

        [JsonProperty("tags")]
        public List<TagIndex> Tags { get; set; }

        [JsonProperty("customLinks")]
        public Dictionary<string, string> CustomLinks { get; set; }

        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("userName")]
        public string UserName { get; set; }

        [JsonProperty("userThumbnail")]
        public string UserThumbnail { get; set; }

        /// <summary>
        /// User id to reaction type.
        /// </summary>
        Dictionary<string, string> reactionsIndex;
        [JsonProperty("reactionsIndex")]
        public Dictionary<string, string> ReactionsIndex
        {
            get => GetOrInit(ref reactionsIndex);
            set => reactionsIndex = value;
        }

        /// <summary>
        /// User id to the number of times that user prayed for this intention.
        /// </summary>
        Dictionary<string, int> plogsIndex;
        [JsonProperty("plogsIndex")]
        public Dictionary<string, int> PlogsIndex
        {
            get => GetOrInit(ref plogsIndex);
            set => plogsIndex = value;
        }

        [JsonIgnore]
        bool IsIntention => Type == "Intention";

        /// <summary>
        /// Prayers for an intention, reactions for any other message.
        /// </summary>
        [JsonIgnore]
        public int ReactionCount => IsIntention ? PlogsIndex.Values.Sum() : ReactionsIndex.Count;

        [JsonIgnore]
        public bool HasReacted => App.State.AuthUser != null && (IsIntention ? PlogsIndex.ContainsKey(App.State.AuthUser.Id) : ReactionsIndex.ContainsKey(App.State.AuthUser.Id));

        [JsonIgnore]
        public TaggedText TaggedText => new TaggedText { Text = TagIndex.StripMarkdown(Content), Tags = Tags };

        [JsonIgnore]
        bool IsMine => UserId == App.State.AuthUser?.Id;

        [JsonIgnore]
        public Color TextColor => IsMine ? Constants.Colors.OutboundChatTextColor : Constants.Colors.InboundChatTextColor;

        [JsonIgnore]
        public Color BubbleBackgroundColor => IsMine ? Constants.Colors.OutboundChatBubbleColor : Constants.Colors.InboundChatBubbleColor;

        public Message()
        {
        }

        public Message(User user) : this()
        {
            UserId = user.Id;
            UserName = user.FullName;
            UserThumbnail = user.Thumbnail;
        }

        public override async Task UpsertAsync(bool overwrite = false)
        {
            var model = this;
            await GetCollectionRef<Message>().AddAsync(ref model, overwrite);
        }

        public async Task DeleteAsync()
        {
            await GetDocumentRef<Message>().DeleteAsync();
        }

        /// <summary>
        /// The author's membership of the chat the message is in ("chats/{id}/messages/...").
        /// </summary>
        public async Task<Member> ToMemberAsync()
        {
            var path = string.Join("/", DocRefPath.Split('/').Take(2));
            var snap = await Firebase.Firestore.GetDocument<Member>($"{path}/{GetCollectionName<Member>()}/{UserId}").GetAsync();
            return snap?.ModelFromData();
        }

        /// <summary>
        /// The author's follower record of the group the message is in, whether in its community
        /// chat or under one of its posts ("groups/{id}/..." or "journeys/{id}/...").
        /// </summary>
        public async Task<Follower> ToFollowerAsync()
        {
            var path = string.Join("/", DocRefPath.Split('/').Take(2));
            var snap = await Firebase.Firestore.GetDocument<Follower>($"{path}/{GetCollectionName<Follower>()}/{UserId}").GetAsync();
            return snap?.ModelFromData();
        }
    }
}
