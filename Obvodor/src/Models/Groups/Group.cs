/*
 * Maps a Firestore group document to Json.NET properties, with its profile and location kept as
 * nested objects rather than subcollections. The unread counts compare the group's stored counters
 * with the signed-in user's read counts. They fall back to the full count when there is no user or
 * no entry. GetAsync reads one group by id, and UpsertAsync writes the instance back through the
 * collection reference for its type.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Obvodor.Framework.Google;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;

namespace Obvodor.Models.Groups
{
    /// <summary>
    /// A parish, diocese or other community; its posts, messages and followers are subcollections.
    /// </summary>
    [Collection("groups")]
    public class Group : BaseModel
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("dioceseId")]
        public string DioceseId { get; set; }

        /// <summary>
        /// The getter passes the backing field by reference to GetOrInit, and the setter stores
        /// whatever it is given, null included. Profile, CustomLinks, ProfileFields and Tabs follow
        /// the same pattern.
        /// </summary>
        GroupLocation location;
        [JsonProperty("location")]
        public GroupLocation Location
        {
            get => GetOrInit(ref location);
            set => location = value;
        }

        GroupProfile profile;
        [JsonProperty("profile")]
        public GroupProfile Profile
        {
            get => GetOrInit(ref profile);
            set => profile = value;
        }

        [JsonProperty("lastMessage")]
        public string LastMessage { get; set; }

        Dictionary<string, string> customLinks;
        [JsonProperty("customLinks")]
        public Dictionary<string, string> CustomLinks
        {
            get => GetOrInit(ref customLinks);
            set => customLinks = value;
        }

        ObservableCollection<ProfileField> profileFields;
        [JsonProperty("profileFields")]
        public ObservableCollection<ProfileField> ProfileFields
        {
            get => GetOrInit(ref profileFields);
            set => profileFields = value;
        }

        ObservableCollection<GroupTab> tabs;
        [JsonProperty("tabs")]
        public ObservableCollection<GroupTab> Tabs
        {
            get => GetOrInit(ref tabs);
            set => tabs = value;
        }

        [JsonProperty("isPrivate"), JsonConverter(typeof(BoolConverter))]
        public bool IsPrivate { get; set; }

        [JsonProperty("onlyAdminsCanInvite"), JsonConverter(typeof(BoolConverter))]
        public bool OnlyAdminsCanInvite { get; set; }

        [JsonProperty("hideCommunity"), JsonConverter(typeof(BoolConverter))]
        public bool HideCommunity { get; set; }

        /// <summary>
        /// UnreadCount and MessageUnreadCount subtract the user's read counts from PostCount and
        /// MessageCount; with 12 posts and 9 read, UnreadCount is 3.
        /// </summary>
        [JsonProperty("postCount")]
        public int PostCount { get; set; }

        [JsonProperty("messageCount")]
        public int MessageCount { get; set; }

        [JsonProperty("followerCount")]
        public int FollowerCount { get; set; }

        /// <summary>
        /// ImageUrl and ThumbUrl both return the profile's thumbnail; PhotoUrl is used for neither.
        /// </summary>
        [JsonIgnore]
        public string ImageUrl => Profile.ThumbnailUrl;

        /// <summary>
        /// Same path as a chat's, so groups pinned in the inbox show their picture.
        /// </summary>
        [JsonIgnore]
        public string ThumbUrl => Profile.ThumbnailUrl;

        /// <summary>
        /// Posts not yet read, against the count stored by User.SetGroupPostReadCount.
        /// </summary>
        [JsonIgnore]
        public int UnreadCount => Id != null && App.State?.AuthUser?.GroupPostReadCounts.TryGetValue(Id, out var read) == true ? PostCount - read : PostCount;

        /// <summary>
        /// Community messages not yet read, against the count stored by
        /// User.SetGroupMessageReadCount.
        /// </summary>
        [JsonIgnore]
        public int MessageUnreadCount => Id != null && App.State?.AuthUser?.GroupMessageReadCounts.TryGetValue(Id, out var read) == true ? MessageCount - read : MessageCount;

        /// <summary>
        /// Fetches the document with this id from the group collection; a null snapshot gives null
        /// instead of a model.
        /// </summary>
        public static async Task<Group> GetAsync(string id)
        {
            var snap = await Firebase.Firestore.GetCollection<Group>().GetDocument(id).GetAsync();
            return snap?.ModelFromData();
        }

        /// <summary>
        /// The local copy exists because this cannot be passed by ref in a class. AddAsync takes
        /// the model by ref and receives overwrite unchanged. Journey overrides this method with
        /// its own type argument.
        /// </summary>
        public override async Task UpsertAsync(bool overwrite = false)
        {
            var model = this;
            await GetCollectionRef<Group>().AddAsync(ref model, overwrite);
        }
    }

    #region Profile
    /// <summary>
    /// Not a BaseModel and carries no Collection attribute, so it only lives inside a group
    /// document under profile.
    /// </summary>
    public class GroupProfile
    {
        [JsonProperty("thumbnailUrl")]
        public string ThumbnailUrl { get; set; }

        [JsonProperty("photoUrl")]
        public string PhotoUrl { get; set; }

        [JsonProperty("pastor")]
        public string Pastor { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("website")]
        public string Website { get; set; }
    }
    #endregion

    #region Location
    /// <summary>
    /// Stored inside the group document under location, pairing the address text with a GeoPoint.
    /// </summary>
    public class GroupLocation
    {
        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("geopoint")]
        public GeoPoint GeoPoint { get; set; }
    }
    #endregion
}
