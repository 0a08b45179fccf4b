/*
 * Records that a user administers a group, with an IsApproved flag, as a Firestore document that
 * embeds a small copy of the user's and the group's details. Create builds one for the signed-in
 * user and a given group, and UpsertAsync writes it to the GroupAdmin collection.
 */
using System.Threading.Tasks;
using Obvodor.Framework;
using Obvodor.Framework.Google;
using Obvodor.Models.Groups;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;

namespace Obvodor.Models
{
    [Collection("groupAdmins")]
    public class GroupAdmin : BaseModel
    {
        public class GroupAdminUserDesc
        {
            [JsonProperty("id")]
            public string Id { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("email")]
            public string Email { get; set; }

            [JsonProperty("thumbnail")]
            public string Thumbnail { get; set; }
        }

        public class GroupAdminGroupDesc
        {
            [JsonProperty("id")]
            public string Id { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }
            
            [JsonProperty("type")]
            public string Type { get; set; }

            /// <summary>
            /// Create never sets Role, so new records carry "Admin" unless a caller changes it.
            /// </summary>
            [JsonProperty("role")]
            public string Role { get; set; } = "Admin";
        }

        [JsonProperty("isApproved")]
        public bool IsApproved { get; set; }

        [JsonProperty("user")]
        public GroupAdminUserDesc User { get; set; }

        [JsonProperty("group")]
        public GroupAdminGroupDesc Group { get; set; }

        public override async Task UpsertAsync(bool overwrite = false)
        {
            // A class's this cannot be passed by ref, so a local copy of the reference is handed
            // to AddAsync. Anything AddAsync assigns to model does not replace this instance.
            var model = this;
            await Firebase.Firestore.GetCollection<GroupAdmin>().AddAsync(ref model, overwrite);
        }

        /// <summary>
        /// The Id joins the signed-in user's id and the group id with an underscore, so user "u1"
        /// and group "g9" give "u1_g9", and the same pair always maps to the same document.
        /// IsApproved is left false. App.State.AuthUser must be set, or this throws.
        /// </summary>
        public static GroupAdmin Create(Group group)
        {
            return new GroupAdmin
            {
                Id = App.State.AuthUser.Id + "_" + group.Id,
                User = new GroupAdminUserDesc
                {
                    Id = App.State.AuthUser.Id,
                    Name = App.State.AuthUser.FullName,
                    Email = App.State.AuthUser.Email,
                    Thumbnail = App.State.AuthUser.Thumbnail
                },
                Group = new GroupAdminGroupDesc
                {
                    Id = group.Id,
                    Name = group.Name,
                    Type = group.Type
                }
            };
        }
    }
}
