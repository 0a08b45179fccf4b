/*
 * Defines the Firestore model for a person enrolled in a pathway track, along with two sets of
 * string constants for its status values. Member writes itself through its collection reference in
 * UpsertAsync and removes itself through its document reference in DeleteAsync. Track.NewMember
 * builds new members with their Firestore path already set and Status set to Unverified.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;

namespace Obvodor.Models.Pathways
{
    /// <summary>
    /// Holds the strings stored in Member.Status.
    /// </summary>
    public static class MemberStatus
    {
        public static string Unverified = "Unverified";
        public static string Invited = "Invited";
        public static string Verified = "Verified";
    }
    /// <summary>
    /// Holds human-readable status strings that contain spaces, such as "Not Started", so they are
    /// compared as exact text.
    /// </summary>
    public static class MemberPlanStatus
    {
        public static string NotStarted = "Not Started";
        public static string Incomplete = "Incomplete";
        public static string Completed = "Completed";
    }
    [Collection("members")]
    public class Member : BaseModel
    {
        [JsonProperty("displayName")]
        public string DisplayName { get; set; }
        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("orgId")]
        public string OrganizationId { get; set; }
        [JsonProperty("orgName")]
        public string OrganizationName { get; set; }
        /// <summary>
        /// Goes through BoolConverter instead of Newtonsoft's default bool handling.
        /// </summary>
        [JsonProperty("isAdmin"), JsonConverter(typeof(BoolConverter))]
        public bool IsAdmin { get; set; }
        /// <summary>
        /// The property name differs from its JSON key, submittedRoles.
        /// </summary>
        [JsonProperty("submittedRoles")]
        public Dictionary<string, string> Roles { get; set; }
        [JsonProperty("planCompletion")]
        public Dictionary<string, bool> PlanCompletion { get; set; }

        /// <summary>
        /// In a class, this cannot be passed by ref, so it is copied into a local first. Any object
        /// AddAsync assigns back ends up in that local.
        /// </summary>
        public override async Task UpsertAsync(bool overwrite = false)
        {
            var member = this;
            await GetCollectionRef<Member>().AddAsync(ref member, overwrite);
        }

        /// <summary>
        /// Deletes the document that the base class resolves for this instance.
        /// </summary>
        public async Task DeleteAsync()
        {
            await GetDocumentRef<Member>().DeleteAsync();
        }
    }
}
