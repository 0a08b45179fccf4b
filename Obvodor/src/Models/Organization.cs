/*
 * Firestore model for an organization in the organizations collection, tied to a diocese by id,
 * with two nested data holders for its profile and its address.
 */
using System.Threading.Tasks;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;

namespace Obvodor.Models
{
    [Collection("organizations")]
    public class Organization : BaseModel
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("dioceseId")]
        public string DioceseId { get; set; }

        [JsonProperty("profile")]
        public OrganizationProfile Profile { get; set; }

        [JsonProperty("location")]
        public OrganizationLocation Location { get; set; }

        public override async Task UpsertAsync(bool overwrite = false)
        {
            var model = this;
            await GetCollectionRef<Organization>().AddAsync(ref model, overwrite);
        }
    }

    #region Profile
    /// <summary>
    /// Without JsonProperty attributes its keys come from the serializer's naming rules, by default
    /// the PascalCase property names, unlike the explicit camelCase keys elsewhere.
    /// </summary>
    public class OrganizationProfile
    {
        public string Description { get; set; }

        /// <summary>
        /// Fully qualified Types.Location, unrelated to Organization.Location, which is an
        /// OrganizationLocation.
        /// </summary>
        public Obvodor.Models.Types.Location Location { get; set; }
    }
    #endregion

    #region Location
    public class OrganizationLocation
    {
        [JsonProperty("address")]
        public string Address { get; set; }
    }
    #endregion
}
