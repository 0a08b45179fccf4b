/*
 * Holds a chat member's display name and thumbnail for JSON, plus an index flag serialized through
 * BoolConverter. Both constructors leave Index true, and the user overload also copies name and
 * thumbnail from the stub.
 */
using Newtonsoft.Json;
using Mivitor.Xampfire.Firestore.Models;

/// @cond
namespace Obvodor.Models.Chats
{
    public class ChatDirectMember
    {
        [JsonProperty("index")]
        [JsonConverter(typeof(BoolConverter))]
        public bool Index { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }

        public ChatDirectMember()
        {
            Index = true;
        }

        public ChatDirectMember(IUserStub user) : this()
        {
            DisplayName = user.DisplayName;
            Thumbnail = user.Thumbnail;
        }
    }
}
