/*
 * Maps a tweet document from the "tweets" collection to properties through JSON key names, with
 * the posting account held as a nested object.
 */
using System.Threading.Tasks;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;

namespace Obvodor.Models
{
    [Collection("tweets")]
    public class Tweet : BaseModel
    {
        /// <summary>
        /// The JSON key "id" fills TweetId.
        /// </summary>
        [JsonProperty("id")]
        public string TweetId { get; set; }
        [JsonProperty("place")]
        public string Place { get; set; }
        [JsonProperty("lang")]
        public string Language { get; set; }
        [JsonProperty("text")]
        public string Text { get; set; }
        [JsonProperty("user")]
        public TwitterAccount User { get; set; }

        public override Task UpsertAsync(bool overwrite = false)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Account details nested under the tweet's "user" key; the key "image" fills Thumbnail and
        /// "screenName" fills Username.
        /// </summary>
        public class TwitterAccount
        {
            [JsonProperty("banner")]
            public string Banner { get; set; }
            [JsonProperty("image")]
            public string Thumbnail { get; set; }
            [JsonProperty("description")]
            public string Description { get; set; }
            [JsonProperty("location")]
            public string Location { get; set; }
            [JsonProperty("name")]
            public string Name { get; set; }
            [JsonProperty("screenName")]
            public string Username { get; set; }
            [JsonProperty("url")]
            public string Url { get; set; }
        }
    }
}
