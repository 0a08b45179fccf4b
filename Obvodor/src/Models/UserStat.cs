/*
 * Models per-user counters kept in the userStats collection, where each document id is a user id.
 * GetAsync takes no argument and always loads the document for the signed-in user.
 */
using System.Threading.Tasks;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;
using Obvodor.Framework.Google;

namespace Obvodor.Models
{
    [Collection("userStats")]
    public class UserStat : BaseModel
    {
        [JsonProperty("userName")]
        public string UserName { get; set; }
        [JsonProperty("userThumbnail")]
        public string UserThumbnail { get; set; }
        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }
        
        [JsonProperty("invitedByid")]
        public string InvitedById { get; set; }
        
        /// <summary>
        /// Each counter below has a plain field and a total field, each bound to its own JSON key.
        /// </summary>
        [JsonProperty("deepestChain")]
        public int DeepestChain { get; set; }
        [JsonProperty("userCount")]
        public int UserCount { get; set; }
        [JsonProperty("totalUserCount")]
        public int TotalUserCount { get; set; }

        [JsonProperty("plogCount")]
        public int PlogCount { get; set; }
        [JsonProperty("totalPlogCount")]
        public int TotalPlogCount { get; set; }
        
        /// <summary>
        /// Stored as a double, so fractional seconds are kept.
        /// </summary>
        [JsonProperty("secondsPrayed")]
        public double SecondsPrayed { get; set; }
        [JsonProperty("totalSecondsPrayed")]
        public double TotalSecondsPrayed { get; set; }
        
        [JsonProperty("chatCount")]
        public int ChatCount { get; set; }
        [JsonProperty("totalChatCount")]
        public int TotalChatCount { get; set; }

        /// <summary>
        /// Only usable after sign-in, because it dereferences App.State.AuthUser to get the
        /// document id.
        /// </summary>
        public static async Task<UserStat> GetAsync()
        {
            var userStatDoc = await Firebase.Firestore.GetCollection<UserStat>().GetDocument(App.State.AuthUser.Id).GetAsync();
            return userStatDoc?.ModelFromData();
        }

        public override Task UpsertAsync(bool overwrite = false)
        {
            throw new System.NotImplementedException();
        }
    }
}
