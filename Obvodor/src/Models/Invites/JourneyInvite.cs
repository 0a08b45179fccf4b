/*
 * Journey invite stored in journeyInvites, serializing the inherited document id and name as
 * journeyId and journeyName, with an optional small group chat to join.
 */
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;

namespace Obvodor.Models.Invites
{
    [Collection("journeyInvites")]
    public class JourneyInvite : Invite
    {
        [JsonProperty("journeyId")]
        public override string DocumentId { get; set; }

        [JsonProperty("journeyName")]
        public override string DocumentName { get; set; }

        [JsonProperty("smallGroupChatId")]
        public string SmallGroupChatId { get; set; }
    }
}
