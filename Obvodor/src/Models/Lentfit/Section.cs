/*
 * Describes one section inside a lentfit day: an icon, an action string, and a localized title and
 * body. The title and body are stored as TranslatedString and exposed as plain strings for the
 * current translation.
 */
using System;
using Obvodor.Framework;
using Newtonsoft.Json;

namespace Obvodor.Models.Lentfit
{
    public class Section
    {
        [JsonProperty("headerIcon")]
        public string HeaderIcon { get; set; }

        [JsonProperty("title")]
        protected TranslatedString TitleI18n { get; set; }

        [JsonIgnore]
        public string Title
        {
            // When TitleI18n or ContentI18n is null, the getter returns null and the setter
            // silently drops the value.
            get => TitleI18n?.GetTranslated();
            set => TitleI18n?.SetTranslated(value);

        }

        [JsonProperty("content")]
        protected TranslatedString ContentI18n { get; set; }

        [JsonIgnore]
        public string Content
        {
            get => ContentI18n?.GetTranslated();
            set => ContentI18n?.SetTranslated(value);
        }

        [JsonProperty("action")]
        public string Action { get; set; }
    }
}
