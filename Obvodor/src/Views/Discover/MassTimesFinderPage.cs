/*
 * Fills a place picker with churches. Once a place is chosen, ResultsForSelection sends its
 * coordinates to ChurchesUrl and returns the churches the service lists. The page also gives the
 * base page its two empty-list messages, one for before any search and one for a search with no
 * results. Tapping a church opens an alert with its mass times, one per line.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Obvodor.Framework;
using Obvodor.Framework.Google.Response;
using Obvodor.Models.MassTimes;
using Obvodor.Views.Components;
using Xamarin.Forms;

namespace Obvodor.Views.Discover
{
    /// <summary>
    /// Churches near a chosen place, from the MassTimes.org web service; a tapped church shows its
    /// mass times.
    /// </summary>
    public class MassTimesFinderPage : PlacesPickerPage<Church>
    {
        /// <summary>
        /// The mass times web service that lists churches near a point.
        /// </summary>
        public static string ChurchesUrl { get; set; } = "https://apiv4.updateparishdata.com/Churchs/";

        protected override string EmptyMessage => i18n.NoResultsFound;
        protected override string InitialEmptyMessage => i18n.MassTimesSearch;

        public MassTimesFinderPage() : base()
        {
            Title = i18n.FindMassTimes;
            // The mass-times attribution view is added to the base page's items layout.
            ItemsInnerLayout.Children.Add(new MassTimesAttributionView());
        }

        protected override async Task<List<Church>> ResultsForSelection(GeocodeResponse.Result selection)
        {
            var location = selection.Geometry.Location;
            // The invariant culture keeps a decimal comma out of the coordinates, and only pg 1 is
            // requested. A null response becomes an empty list, never null.
            return await API.MakeRequest<List<Church>>(ChurchesUrl, null, new Dictionary<string, string>
            {
                { "lat", location.Latitude.ToString(CultureInfo.InvariantCulture) },
                { "long", location.Longitude.ToString(CultureInfo.InvariantCulture) },
                { "pg", "1" }
            }) ?? new List<Church>();
        }

        protected override void OnItemTapped(Church item)
        {
            // Each line reads as day, time and type separated by spaces. A church without
            // MassTimes gets an empty array, so the alert shows only its name.
            var times = item.MassTimes?.Select(t => $"{t.LocalizedDayOfWeek} {t.DisplayTime} {t.Type}") ?? new string[0];
            DisplayAlert(item.Name, string.Join("\n", times), i18n.Ok);
        }
    }
}
