/*
 * Defines the Firestore document used for a search round trip: the request the client writes and
 * the response later read from the same document. Its nested classes mirror an Elasticsearch
 * search request and hit list. Results flattens the hits into their source models, and each hit
 * copies its _id onto its source model's Id, whichever of the two JSON properties is set first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obvodor.Framework.Elasticsearch.Query;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;

namespace Obvodor.Framework.Elasticsearch
{
    [Collection("search")]
    public class Search<TQuery, TResponseModel>: BaseModel where TResponseModel: BaseModel where TQuery: BaseQuery
    {
        [JsonProperty("userId")]
        public string UserId { get; set; }
        [JsonProperty("request")]
        public SearchRequest Request { get; set; }
        [JsonProperty("response")]
        public SearchResponse Response { get; set; }
        
        /// <summary>
        /// Writes this document by adding it to its own collection, passing overwrite through.
        /// </summary>
        public override async Task UpsertAsync(bool overwrite = false)
        {
            var model = this;
            await GetCollectionRef<Search<TQuery, TResponseModel>>().AddAsync(ref model, overwrite);
        }
        
        /// <summary>
        /// Null when Response, Hits or the hit list is null; otherwise each access builds a new
        /// list of the hit sources in order.
        /// </summary>
        [JsonIgnore]
        public List<TResponseModel> Results => Response?.Hits?.Hits?.Select(h => h.Source).ToList();
        
        public class SearchRequest
        {
            [JsonProperty("index")]
            public string Index { get; set; }
            [JsonProperty("type")]
            public string Type { get; set; }
            /// <summary>
            /// Defaults to 100 hits starting at offset 0 unless a caller changes Size or From.
            /// </summary>
            [JsonProperty("size")]
            public int Size { get; set; } = 100;
            [JsonProperty("from")]
            public int From { get; set; }
            /// <summary>
            /// Carries a plain query string; Client fills either this or Body, not both.
            /// </summary>
            [JsonProperty("q")]
            public string Query { get; set; }
            [JsonProperty("body")]
            public TQuery Body { get; set; }
        }
        
        /// <summary>
        /// Holds the timing, shard counts, timeout flag and hits of a completed search.
        /// </summary>
        public class SearchResponse
        {
            [JsonProperty("_shards")]
            public SearchResponseShards Shards { get; set; }
            [JsonProperty("timed_out")]
            public bool TimedOut { get; set; }
            [JsonProperty("hits")]
            public SearchResponseHits Hits { get; set; }
            [JsonProperty("took")]
            public float Took { get; set; }
        }
        
        public class SearchResponseShards
        {
            [JsonProperty("failed")]
            public float Failed { get; set; }
            [JsonProperty("skipped")]
            public float Skipped { get; set; }
            [JsonProperty("successful")]
            public float Successful { get; set; }
            [JsonProperty("total")]
            public float Total { get; set; }
        }
        
        public class SearchResponseHits
        {
            [JsonProperty("max_score")]
            public float? MaxScore { get; set; }
            [JsonProperty("hits")]
            public List<SearchResponseHit> Hits { get; set; }
            [JsonProperty("total")]
            public Total Total { get; set; }
            
        }
        /// <summary>
        /// The hit count comes as a value plus a relation string describing how that count should
        /// be read.
        /// </summary>
        public class Total
        {
            [JsonProperty("relation")]
            public string Relation { get; set; }
            [JsonProperty("value")]
            public float Value { get; set; }
        }

        /// <summary>
        /// The Id and Source setters each copy the id onto the source model, so the result is the
        /// same whether _id or _source is read first. For example, _source set first gives no copy,
        /// then _id "x" sets Source.Id to "x".
        /// </summary>
        public class SearchResponseHit
        {
            private string id;
            private TResponseModel source;

            [JsonProperty("_id")]
            public string Id
            {
                get => id;
                set
                {
                    id = value;
                    if (Source != null)
                        Source.Id = id;
                }
            }
            [JsonProperty("_index")]
            public string Index { get; set; }
            [JsonProperty("_source")]
            public TResponseModel Source {
                get => source;
                set
                {
                    source = value;
                    if (Id != null && source != null)
                        source.Id = Id;
                }
            }
            [JsonProperty("_score")]
            public double Score { get; set; }
        }
    }
}
