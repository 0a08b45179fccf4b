/*
 * Models a user's public profile in Firestore. GetAsync reads a fixed per-user document path
 * instead of looking up by collection name, and DisplayName joins the two name parts for display.
 */
using System.Threading.Tasks;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;
using Obvodor.Framework.Google;

namespace Obvodor.Models
{
    [Collection("profile")]
    public class UserProfile : BaseModel
    {
        [JsonProperty("firstName")]
        public string FirstName { get; set; }
        [JsonProperty("lastName")]
        public string LastName { get; set; }
        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }
        [JsonProperty("image")]
        public string Image { get; set; }
        [JsonProperty("homeParishId")]
        public string HomeParishId { get; set; }
        [JsonProperty("homeParishName")]
        public string HomeParishName { get; set; }

        /// <summary>
        /// A null part becomes empty text, so FirstName "Ann" with a null LastName gives "Ann "
        /// with a trailing space.
        /// </summary>
        [JsonIgnore]
        public string DisplayName
        {
            get { return $"{FirstName} {LastName}"; }
        }

        public static async Task<UserProfile> GetAsync(string userId)
        {
            // For user id "u1" the path is "users/u1/public/profile". The null-conditional call
            // returns null when the snapshot itself is null.
            var profileDoc = await Firebase.Firestore.GetDocument<UserProfile>($"users/{userId}/public/profile").GetAsync();
            return profileDoc?.ModelFromData();
        }

        public override Task UpsertAsync(bool overwrite = false)
        {
            throw new System.NotImplementedException();
        }
    }
}
