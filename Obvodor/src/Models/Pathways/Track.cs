/*
 * Models a pathway track in Firestore and its members, which are stored in a Member subcollection
 * under the track's document. GetMemberAsync reads one member by user id and returns null when
 * none exists. NewMember only builds an unsaved Member whose path already points into that
 * subcollection, so the caller must call UpsertAsync on it to store it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;
using Obvodor.Framework.Google;
using Obvodor.Models.Groups;

namespace Obvodor.Models.Pathways
{
    [Collection("pathwayTracks")]
    public class Track : BaseModel
    {
        [JsonProperty("dioceseId")]
        public string DioceseId { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("orgType")]
        public string OrgType { get; set; }
        [JsonProperty("roles")]
        public Dictionary<string, string> Roles { get; set; }

        public override Task UpsertAsync(bool overwrite = false)
        {
            throw new System.NotImplementedException();
        }

        public async Task<Member> GetMemberAsync(string userId)
        {
            // The user id is used directly as the member document id.
            var doc = await GetSubcollectionRef<Member>().GetDocument(userId).GetAsync();
            if (doc.Exists)
            {
                return doc.ModelFromData();
            }
            else
            {
                return null;
            }
        }

        public Member NewMember(User user, Group organization)
        {
            var displayName = user.FullName;
            // Users without a full name are listed under their email instead.
            if (string.IsNullOrWhiteSpace(displayName))
            {
                displayName = user.Email;
            }
            
            // The path joins the subcollection path, a slash and the user id. For user "u1" it
            // ends in "/u1", so the Id and the document path match.
            return new Member()
            {
                Id = user.Id,
                DocRefPath = GetSubcollectionRef<Member>().GetPath() + $"/{user.Id}",
                DisplayName = displayName,
                OrganizationId = organization.Id,
                OrganizationName = organization.Name,
                Status = MemberStatus.Unverified
            };
        }
    }
}
