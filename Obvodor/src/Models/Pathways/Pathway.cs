/*
 * Models pathways and the user plans built on them in Firestore. Pathway and Plan each load by id
 * with a static GetAsync, which fetches the document from their attributed collection and maps it
 * with ModelFromData. Seasons and plan archives live in subcollections under those documents.
 * Season has no collection attribute, so it needs a DocRefPath before it can be saved.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;
using Obvodor.Framework.Google;

namespace Obvodor.Models.Pathways
{
    [Collection("pathways")]
    public class Pathway : BaseModel
    {
        [JsonProperty("trackId")]
        public string TrackId { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
        /// <summary>
        /// Goes through BoolConverter, like the other flag fields in these models.
        /// </summary>
        [JsonProperty("requiresApproval"), JsonConverter(typeof(BoolConverter))]
        public bool RequiresApproval { get; set; }
        [JsonProperty("dioceseId")]
        public string DioceseId { get; set; }
        
        [JsonProperty("currentSeason")]
        public string CurrentSeason { get; set; }
        [JsonProperty("roles")]
        public Dictionary<string, string> Roles { get; set; }
        /// <summary>
        /// Steps are keyed by string, and each carries its own Order, because dictionary
        /// enumeration order does not guarantee any sort.
        /// </summary>
        [JsonProperty("steps")]
        public Dictionary<string, Step> Steps { get; set; }
        
        
        
        public async Task<IQuerySnapshot<Season>> GetSeasonsAsync()
        {
            // Seasons are read from a subcollection under this pathway's document, resolved
            // through a Pathway-typed reference and Season's collection name.
            return await GetDocumentRef<Pathway>().GetCollection<Season>(GetCollectionName<Season>())
                .QueryAsync();
        }

        /// <summary>
        /// Looks the id up in the pathways collection and maps the snapshot. Unlike
        /// Track.GetMemberAsync, it does not check Exists first.
        /// </summary>
        public static async Task<Pathway> GetAsync(string pathwayId)
        {
            var pathwayDoc = await Firebase.Firestore.GetCollection<Pathway>()
                .GetDocument(pathwayId).GetAsync();
            return pathwayDoc.ModelFromData();
        }

        public override Task UpsertAsync(bool overwrite = false)
        {
            throw new System.NotImplementedException();
        }

        public class Step
        {
            [JsonProperty("title")]
            public string Title { get; set; }
            [JsonProperty("description")]
            public string Description { get; set; }
            [JsonProperty("resourceUrl")]
            public string ResourceUrl { get; set; }
            /// <summary>
            /// A double, so a step can be placed between two others, such as 1.5 between 1 and 2,
            /// without renumbering.
            /// </summary>
            [JsonProperty("order")]
            public double Order { get; set; }
            [JsonProperty("inputType")]
            public string InputType { get; set; }
            [JsonProperty("options")]
            public Dictionary<string, string> Options { get; set; }
            /// <summary>
            /// Options must be non-null, since this reads Options.Values. It builds a new list on
            /// every access, in the dictionary's enumeration order.
            /// </summary>
            [JsonIgnore]
            public List<string> OptionsList => Options.Values.ToList();
        }
    }
    
    /// <summary>
    /// Ties one user to a pathway and its track, and stores copies of the titles and diocese so it
    /// can be shown without loading the pathway.
    /// </summary>
    [Collection("pathwayPlans")]
    public class Plan : BaseModel
    {
        [JsonProperty("userId")]
        public string UserId { get; set; }
        [JsonProperty("userDisplayName")]
        public string UserDisplayName { get; set; }
        [JsonProperty("trackId")]
        public string TrackId { get; set; }
        [JsonProperty("pathwayId")]
        public string PathwayId { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("trackTitle")]
        public string TrackTitle { get; set; }
        [JsonProperty("dioceseId")]
        public string DioceseId { get; set; }
        [JsonProperty("isComplete"), JsonConverter(typeof(BoolConverter))]
        public bool IsComplete { get; set; }
        [JsonProperty("isActive"), JsonConverter(typeof(BoolConverter))]
        public bool IsActive { get; set; }
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("steps")]
        public Dictionary<string, Step> Steps { get; set; }

        public class Step
        {
            [JsonProperty("plan")]
            public string Plan { get; set; }
            [JsonProperty("goalId")]
            public string GoalId { get; set; }
            [JsonProperty("goalDesc")]
            public string GoalDesc { get; set; }
        }

        /// <summary>
        /// Same lookup as Pathway.GetAsync, against the pathwayPlans collection.
        /// </summary>
        public static async Task<Plan> GetAsync(string planId)
        {
            var planDoc = await Firebase.Firestore.GetCollection<Plan>().GetDocument(planId).GetAsync();
            return planDoc.ModelFromData();
        }

        /// <summary>
        /// Queries the PlanArchive subcollection beneath this plan's document.
        /// </summary>
        public async Task<IQuerySnapshot<PlanArchive>> GetArchiveAsync()
        {
            return await GetSubcollectionRef<PlanArchive>().QueryAsync();
        }

        /// <summary>
        /// Uses the same copy-to-local step as Member.UpsertAsync, because this cannot be passed by
        /// ref.
        /// </summary>
        public override async Task UpsertAsync(bool overwrite = false)
        {
            var model = this;
            await GetCollectionRef<Plan>().AddAsync(ref model, overwrite);
        }

        /// <summary>
        /// Holds a stored set of plan steps in the subcollection that GetArchiveAsync reads.
        /// </summary>
        public class PlanArchive : BaseModel
        {
            [JsonProperty("steps")]
            public Dictionary<string, Step> Steps { get; set; }

            public override Task UpsertAsync(bool overwrite = false)
            {
                throw new System.NotImplementedException();
            }
        }
    }

    /// <summary>
    /// Has no collection attribute; it is saved through the path held in DocRefPath.
    /// </summary>
    public class Season : BaseModel
    {
        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// Declared explicitly because the path constructor removes the implicit one. It leaves
        /// DocRefPath unset, so UpsertAsync throws until a path is assigned.
        /// </summary>
        public Season()
        {
            
        }

        /// <summary>
        /// The path is later passed to GetCollection&lt;Season&gt;, so it must name the seasons
        /// collection itself, not a single document.
        /// </summary>
        public Season(string path)
        {
            DocRefPath = path;
        }

        public override async Task UpsertAsync(bool overwrite = false)
        {
            // Null, empty or whitespace paths are rejected before any Firestore call is made.
            if (string.IsNullOrWhiteSpace(DocRefPath))
            {
                throw new System.Exception("Cannot insert to this subcollection without a path!");
            }

            var model = this;
            await Firebase.Firestore.GetCollection<Season>(DocRefPath).AddAsync(ref model, overwrite);
        }
    }
}
