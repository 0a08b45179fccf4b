/*
 * Maps an invite to a chat, stored in the chatInvites collection, with the inherited document id
 * and name serialized under chat-specific keys.
 */
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;

namespace Obvodor.Models.Invites
{
    [Collection("chatInvites")]
    public class ChatInvite: Invite
    {
        [JsonProperty("chatId")]
        public override string DocumentId { get; set; }

        [JsonProperty("chatName")]
        public override string DocumentName { get; set; }

        [JsonProperty("journeyId")]
        public string JourneyId {get; set; }
    }
}
