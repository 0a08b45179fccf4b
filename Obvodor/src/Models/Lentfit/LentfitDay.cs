/*
 * Models one day's record in the lentfit collection. Each piece of localized text is serialized as
 * a TranslatedString under its JSON key. A matching JSON-ignored string property reads or writes
 * the current translation, so callers work with plain strings. The day's sections are kept in a
 * dictionary keyed by string. UpsertAsync writes the whole object back through the typed
 * collection reference.
 */
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using Obvodor.Framework;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;

namespace Obvodor.Models.Lentfit
{
    [Collection("lentfit")]
    public class LentfitDay: BaseModel
    {
        [JsonProperty("title")]
        protected TranslatedString TitleI18n { get; set; }

        /// <summary>
        /// Because of the null-conditional, a missing title yields null and assigning Title does
        /// nothing until TitleI18n exists. The same holds for NavName, Focus and Offering.
        /// </summary>
        [JsonIgnore]
        public string Title
        {
            get => TitleI18n?.GetTranslated();
            set => TitleI18n?.SetTranslated(value);
        }

        [JsonProperty("navName")]
        protected TranslatedString NavNameI18n { get; set; }

        [JsonIgnore]
        public string NavName
        {
            get => NavNameI18n?.GetTranslated();
            set => NavNameI18n?.SetTranslated(value);
        }

        /// <summary>
        /// Serialized through DateTimeConverter rather than Json.NET's default date handling.
        /// </summary>
        [JsonProperty("date"), JsonConverter(typeof(DateTimeConverter))]
        public DateTime Date { get; set; }

        [JsonProperty("focus")]
        protected TranslatedString FocusI18n { get; set; }

        [JsonIgnore]
        public string Focus
        {
            get => FocusI18n?.GetTranslated();
            set => FocusI18n?.SetTranslated(value);
        }

        [JsonProperty("focusIcon")]
        public string FocusIcon { get; set; }

        [JsonProperty("offering")]
        protected TranslatedString OfferingI18n { get; set; }

        [JsonIgnore]
        public string Offering
        {
            get => OfferingI18n?.GetTranslated();
            set => OfferingI18n?.SetTranslated(value);
        }

        [JsonProperty("offeringIcon")]
        public string OfferingIcon { get; set; }

        [JsonProperty("sections")]
        public Dictionary<string, Section> Sections {get; set; }

        public override async Task UpsertAsync(bool overwrite = false)
        {
            // The instance is copied into a local because `this` cannot be passed by ref in a
            // class. If AddAsync reassigns the reference, only the local changes.
            var model = this;
            await GetCollectionRef<LentfitDay>().AddAsync(ref model, overwrite);
        }
    }
}
