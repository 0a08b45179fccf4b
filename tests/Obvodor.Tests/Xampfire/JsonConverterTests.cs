/*
 * Reads small JSON documents into a minimal model derived from BaseModel, to check how
 * BoolConverter reads the "on" flag and how the inherited CreatedAt property reads blank, null and
 * UTC date text.
 */
using System;
using System.Threading.Tasks;
using Mivitor.Xampfire.Firestore.Models;
using Newtonsoft.Json;
using Xunit;
using CollectionAttribute = Mivitor.Xampfire.Injections.Firebase.Firestore.CollectionAttribute;

namespace Obvodor.Tests.Xampfire
{
    /// <summary>
    /// Stored flags and dates come back in whatever form the console or an older client wrote them.
    /// </summary>
    public class JsonConverterTests
    {
        [Collection("flags")]
        class Flag : BaseModel
        {
            [JsonProperty("on"), JsonConverter(typeof(BoolConverter))]
            public bool On { get; set; }

            /// <summary>
            /// Returns an already finished task, so reading a model in these tests never writes it
            /// anywhere.
            /// </summary>
            public override Task UpsertAsync(bool overwrite = false) => Task.CompletedTask;
        }

        static Flag Read(string json) => JsonConvert.DeserializeObject<Flag>(json);

        [Fact]
        public void FlagsReadTrueFromBoolsQuotedTextAndOne()
        {
            Assert.True(Read("{\"on\": true}").On);
            Assert.True(Read("{\"on\": \"TRUE\"}").On);
            Assert.True(Read("{\"on\": 1}").On);
            Assert.False(Read("{\"on\": \"false\"}").On);
            // Text other than true in any casing, such as yes, reads as false instead of failing.
            Assert.False(Read("{\"on\": \"yes\"}").On);
            // A null flag reads as false, the default of a bool.
            Assert.False(Read("{\"on\": null}").On);
        }

        [Fact]
        public void BlankOrMissingDatesReadAsNoDate()
        {
            // An empty string yields DateTime.MinValue, the same value an unset DateTime holds.
            Assert.Equal(DateTime.MinValue, Read("{\"createdAt\": \"\"}").CreatedAt);
            Assert.Equal(DateTime.MinValue, Read("{\"createdAt\": null}").CreatedAt);
            // The trailing Z marks the text as UTC, so the value must read 09:30 without a shift
            // to local time.
            Assert.Equal(new DateTime(2024, 3, 17, 9, 30, 0, DateTimeKind.Utc), Read("{\"createdAt\": \"2024-03-17T09:30:00Z\"}").CreatedAt);
        }
    }
}
