/*
 * Models the JSON body of an Elasticsearch bool query: a query.bool object with a must clause and
 * a filter clause, plus a result size. Filter and MatchAll have no fields, so an empty MatchAll
 * serializes as {} under match_all. Subclasses of Filter add their own fields, which Json.NET
 * writes because it serializes the runtime type.
 */
using Newtonsoft.Json;

namespace Obvodor.Framework.Elasticsearch.Query
{
    public abstract class BaseQuery
    {
        [JsonProperty("query")]
        public Query Root { get; set; }
        
        [JsonProperty("size")]
        public int Size { get; set; }
        
        public class Query
        {
            [JsonProperty("bool")]
            public Bool Bool { get; set; }
        }
        
        public class Bool
        {
            [JsonProperty("must")]
            public Must Must { get; set; }
            [JsonProperty("filter")]
            public Filter Filter { get; set; }
        }
        
        public class Filter
        {
            
        }
        
        public class Must
        {
            [JsonProperty("match_all")]
            public MatchAll MatchAll { get; set; }
        }
        
        public class MatchAll
        {
            
        }
    }
}
