/*
 * Maps an invite to a group, stored in the groupInvites collection, with the inherited document id
 * and name serialized under group-specific keys.
 */
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;

namespace Obvodor.Models.Invites
{
    [Collection("groupInvites")]
    public class GroupInvite: Invite
    {
        [JsonProperty("groupId")]
        public override string DocumentId { get; set; }

        [JsonProperty("groupName")]
        public override string DocumentName { get; set; }

        [JsonProperty("smallGroupChatId")]
        public string SmallGroupChatId {get; set; }
    }
}
