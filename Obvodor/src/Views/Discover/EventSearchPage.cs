/*
 * Finds events near a place chosen in the inherited places picker. It loads every Firestore group
 * document of type Event, keeps those within 20 miles whose end time is still ahead, and returns
 * them nearest first. Opening a result pushes that group's profile page.
 */
using System;
using Obvodor.Framework;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Obvodor.Models.Groups;
using System.Collections.Generic;
using Obvodor.Framework.Google.Response;
using Mivitor.Xampfire.Firestore.Models;
using System.Linq;
using Obvodor.Views.Components;
using Obvodor.Framework.Google;
using System.Threading.Tasks;

namespace Obvodor.Views.Discover
{
    public class EventSearchPage : PlacesPickerPage<Group>
    {
        protected override string EmptyMessage => i18n.EventSearch;
        protected override string InitialEmptyMessage => i18n.EventSearch;

        public EventSearchPage() : base()
        {
            Title = i18n.Events;
        }

        protected override async Task<List<Group>> ResultsForSelection(GeocodeResponse.Result selection)
        {
            var results = new List<Group>();

            // The flag is set before the query and cleared after the try/catch, so it is reset
            // whether the query succeeds or fails.
            IsLoading = true;

            try
            {
                var location = new GeoPoint(selection.Geometry.Location.Latitude, selection.Geometry.Location.Longitude);
                const int radiusInMiles = 20;

                var bounds = Geography.GetBoundingBox(location, radiusInMiles);
                var collection = Firebase.Firestore.GetCollection<Group>();

                // The filter on type is the only one done by the query; distance and end date are
                // checked on the device for each document.
                var snapshots = await collection.Where("type", "==", "Event").QueryAsync();

                foreach (var snap in snapshots.Documents)
                {
                    // The `as` cast yields null when the field is missing or of another type, and
                    // `null > DateTime.Now` is false, so such events are dropped.
                    var endDate = snap.GetField("eventInfo.endsAt") as DateTime?;
                    var geopoint = snap.GetField("location.geopoint") as GeoPoint;

                    var distance = location.DistanceTo(geopoint, UnitOfLength.Miles);
					// Both tests must pass; for example, an event 20.0 miles away that ends
					// tomorrow is kept because the bound is inclusive, while one 12 miles away
					// that ended an hour ago is not.
					if (distance <= radiusInMiles && endDate > DateTime.Now)
					{
                        var group = snap.ModelFromData();
                        // The computed distance is stored on the model so the sort below can use
                        // it.
                        group.Location.GeoPoint.CalcDistance = distance;
                        results.Add(group);
                    }
                }

                results = results.OrderBy(g => g.Location.GeoPoint.CalcDistance).ToList();

            } catch (Exception e) {
                Console.WriteLine(e);
            }

            IsLoading = false;

            return results;
        }

        protected override void OnItemTapped(Group item)
        {
            Navigation.PushAsync(new Groups.GroupProfilePage<Group>(item));
        }
    }
}
