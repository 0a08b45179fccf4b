/*
 * Firestore model for a prayer in the prayers collection, storing English and Spanish title and
 * body side by side. Title and Body resolve to one language through App.CurrentLanguage, with
 * English as the fallback. ToResource turns the prayer into a PrayResource tile that links to it
 * by id.
 */
using System.Threading.Tasks;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;
using Plugin.Multilingual;

namespace Obvodor.Models
{
    [Collection("prayers")]
    public class Prayer : BaseModel
    {
        /// <summary>
        /// The stored key title holds the English text; read Title for the text in the current
        /// language.
        /// </summary>
        [JsonProperty("title")]
        public string EnTitle { get; set; }
        
        [JsonProperty("body")]
        public string EnBody { get; set; }

        [JsonProperty("esTitle")]
        public string EsTitle { get; set; }
        
        [JsonProperty("esBody")]
        public string EsBody { get; set; }
        
        [JsonProperty("imageUrl")]
        public string ImageUrl { get; set; }

        [JsonProperty("thumbUrl")]
        public string ThumbUrl { get; set; }

        [JsonProperty("imageOwner")]
        public Attribution ImageOwner { get; set; }

        [JsonProperty("textOwner")]
        public Attribution TextOwner { get; set; }
        
        /// <summary>
        /// Excluded from JSON, so it is never written to or read from the stored document.
        /// </summary>
        [JsonIgnore]
        public string Subtitle { get; set; }

        [JsonIgnore]
        public string Title
        {
            get
            {
                // Any language other than "es" gets English. In Spanish a null or whitespace
                // EsTitle, for example "  ", falls back to EnTitle.
                if (App.CurrentLanguage != "es") return EnTitle;
                else if (!string.IsNullOrWhiteSpace(EsTitle)) return EsTitle;
                else return EnTitle;
            }
            // The setter has no fallback: in Spanish it always writes EsTitle, so a reader in
            // another language still sees the old EnTitle.
            set
            {
                if (App.CurrentLanguage == "es") EsTitle = value;
                else EnTitle = value;
            }
        }

        [JsonIgnore]
        public string Body
        {
            get
            {
                // Same rule as Title: English unless "es", and blank Spanish text falls back to
                // English.
                if (App.CurrentLanguage != "es") return EnBody;
                if (!string.IsNullOrWhiteSpace(EsBody)) return EsBody;
                else return EnBody;
            }
            set
            {
                if (App.CurrentLanguage == "es") EsBody = value;
                else EnBody = value;
            }
        }

        /// <summary>
        /// Title is resolved at call time, so the tile keeps that language's text. A null ThumbUrl
        /// falls back to the default image, but an empty ThumbUrl is kept as is.
        /// </summary>
        public PrayResource ToResource()
        {
            return new PrayResource
            {
                Title = Title,
                Link = "https://app.example/prayers/" + Id,
                Image = ThumbUrl ?? "https://assets.example/resources/pray.png",
                IsPrayer = true
            };
        }

        public override async Task UpsertAsync(bool overwrite = false)
        {
            var model = this;
            await GetCollectionRef<Prayer>().AddAsync(ref model, overwrite);
        }
    }
}
