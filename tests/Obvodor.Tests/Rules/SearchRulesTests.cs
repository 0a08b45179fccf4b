/*
 * Runs the app's search and place lookups and checks what comes back and what is recorded. Await
 * starts each call on the main thread and keeps pumping the main loop so its continuations can
 * run. A group search is also checked through the search document it leaves in Firestore, keyed by
 * the response id.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Mivitor.Xampfire.Firestore.Models;
using Newtonsoft.Json;
using Obvodor.Framework;
using Obvodor.Framework.Elasticsearch;
using Obvodor.Framework.Elasticsearch.Query;
using Obvodor.Framework.Google;
using Obvodor.Framework.Google.Response;
using Obvodor.Host.Firebase;
using Obvodor.Models;
using Xamarin.Forms;
using Xunit;

namespace Obvodor.Tests.Rules
{
    /// <summary>
    /// Searches the app hands to its servers: Elasticsearch through a search document in Firestore, and Google's
    /// places and geocoding services.
    /// </summary>
    [Collection("Phone")]
    public class SearchRulesTests : IClassFixture<AtHome>
    {
        readonly AtHome home;

        public SearchRulesTests(AtHome home) => this.home = home;

        /// <summary>
        /// Starts the call on the main thread and lets the app run until it has answered.
        /// </summary>
        T Await<T>(Func<Task<T>> call)
        {
            Task<T> task = null;
            home.Phone.Do(() => task = call());
            // Each empty Do lets the main loop run pending work; the ten-second deadline stops the
            // pumping, after which Result blocks until the task ends and rethrows any failure
            // wrapped in an AggregateException.
            for (var until = DateTime.Now.AddSeconds(10); !task.IsCompleted && DateTime.Now < until;)
                home.Phone.Do(() => { });
            return task.Result;
        }

        [Fact]
        public void PrayersAreFoundByTextAndGroupsByDistanceWithTheIdsOfTheirHits()
        {
            var prayers = Await(() => Client.QueryPrayers("contrition"));
            var prayer = Assert.Single(prayers.Results);
            Assert.Equal("vyYCQkqmYFgNK32d9SfE", prayer.Id);
            Assert.Equal("Act of Contrition", prayer.Title);

            // Latitude, longitude and a radius of 5, which the stored request carries as 5mi.
            var near = Await(() => Client.QueryGroupsFromPointByDistance(39.7817, -89.6501, 5));
            Assert.Equal(new[] { "diocese-springfield", "holy-family", "st-brendan" }, near.Results.Select(g => g.Id).OrderBy(id => id));
            // The request is saved as search/{response id}, together with the asking user's id.
            var stored = ((Firestore)DependencyService.Get<Mivitor.Xampfire.Injections.Firebase.Firestore.IFirestore>()).Get("search/" + near.Id);
            Assert.Equal(App.State.AuthUser.Id, (string)stored["userId"]);
            Assert.Equal("5mi", (string)stored.SelectToken("request.body.query.bool.filter.geo_distance.distance"));

            // A hit whose source comes before its id still gives the model that id.
            var hit = JsonConvert.DeserializeObject<Search<BaseQuery, Prayer>.SearchResponseHit>("{\"_source\": {\"title\": \"Glory Be\"}, \"_id\": \"gloryBe\"}");
            Assert.Equal("gloryBe", hit.Source.Id);
        }

        [Fact]
        public void PlacesAreReadFromGooglesAnswersAndAnUnreadableAnswerGivesNone()
        {
            var details = Await(() => Places.PlaceDetails("place-chatham-il"));
            Assert.Equal("OK", details.Status);
            Assert.Equal(39.6761, details.Result.Geometry.Location.Latitude);
            // The state is the short name of the component typed as the first-level administrative
            // area.
            Assert.Equal("IL", details.Result.AddressComponents.Single(c => c.Types.Contains(GeocodeResponse.AddressComponents.AdministrativeAreaLevel1)).ShortName);

            var here = Await(() => Places.ReverseGeocode(new GeoPoint(39.70, -89.71)));
            Assert.Equal("Chatham, IL, USA", here.Results.Single().FormattedAddress);
            Assert.Equal("ZERO_RESULTS", Await(() => Places.Geocode("Atlantis")).Status);

            // An unreadable answer makes MakeRequest return null.
            Assert.Null(Await(() => API.MakeRequest<PlaceResponse>(Places.BaseUrl + "nothing/here")));
        }
    }
}
