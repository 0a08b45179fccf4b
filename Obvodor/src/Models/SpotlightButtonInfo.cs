/*
 * Maps diocese ids and language codes to the data for a spotlight button and its promo prompt, and
 * picks the entry for a diocese in the current app language.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Mivitor.Xampfire.Firestore.Models;

namespace Obvodor.Models
{
    public class SpotlightButtonInfo
    {
        /// <summary>
        /// Outer key is the diocese id, inner key is the language code.
        /// </summary>
        [JsonProperty("diocese")]
        public Dictionary<string, Dictionary<string, ButtonData>> Diocese { get; set; }

        public ButtonData DataForDiocese(string dioceseId)
        {
            // A null id is swapped for an empty key because Dictionary lookups throw on null. For
            // example, with App.CurrentLanguage "en", DataForDiocese("d1") returns
            // Diocese["d1"]["en"], or null when either key is absent.
            if (Diocese.TryGetValue(dioceseId ?? "", out var dioceseInfo)
                && dioceseInfo.TryGetValue(App.CurrentLanguage, out var data))
            {
                return data;
            }

            return null;
        }

        public class ButtonData
        {
            [JsonProperty("title")]
            public string Title { get; set; }

            [JsonProperty("groupId")]
            public string GroupId { get; set; }

            [JsonProperty("promoText")]
            public string PromoText { get; set; }

            [JsonProperty("promoAccept")]
            public string PromoAccept { get; set; }

            [JsonProperty("promoDecline")]
            public string PromoDecline { get; set; }

            [JsonProperty("promoExpiration")]
            [JsonConverter(typeof(DateTimeConverter))]
            public DateTime PromoExpiration { get; set; }
        }
    }
}
