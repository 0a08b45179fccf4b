/*
 * Holds one donation record: its creation time, a nonce string, and the amount nested under the
 * donation key.
 */
using Mivitor.Xampfire.Firestore.Models;
using Newtonsoft.Json;
using System;

namespace Obvodor.Models
{
    public class Donation
    {
        [JsonProperty("createdAt")]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("nonce")]
        public string Nonce { get; set; }

        /// <summary>
        /// The amount sits one level down, so JSON like {"donation":{"amount":5}} gives
        /// Details.Amount of 5.
        /// </summary>
        [JsonProperty("donation")]
        public DonationDetails Details { get; set; }

        public class DonationDetails
        {
            [JsonProperty("amount")]
            public double Amount { get; set; }
        }
    }
}
