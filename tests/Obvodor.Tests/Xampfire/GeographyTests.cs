using Mivitor.Xampfire.Firestore.Models;
using Xunit;

namespace Obvodor.Tests.Xampfire
{
    /// <summary>
    /// Distances sort the parishes and events near a city; the bounding box frames a search around it.
    /// </summary>
    public class GeographyTests
    {
        static readonly GeoPoint Springfield = new GeoPoint(39.7817, -89.6501);

        [Fact]
        public void DistancesFollowTheGreatCircleAndStayDefinedAtTheEnds()
        {
            var degreeNorth = new GeoPoint(1, 0);
            Assert.Equal(69.09, GeoPoint.DistanceTo(new GeoPoint(0, 0), degreeNorth, UnitOfLength.Miles), 2);
            Assert.Equal(111.19, GeoPoint.DistanceTo(new GeoPoint(0, 0), degreeNorth, UnitOfLength.Kilometers), 2);

            // Chatham lies about 7.8 miles south-south-west of Springfield.
            Assert.Equal(7.8, GeoPoint.DistanceTo(Springfield, new GeoPoint(39.6761, -89.7043), UnitOfLength.Miles), 1);

            // Rounding must not push the cosine outside [-1, 1]: the same point is 0 away, the far side of the
            // earth half the circle.
            Assert.Equal(0, GeoPoint.DistanceTo(Springfield, new GeoPoint(39.7817, -89.6501), UnitOfLength.Miles), 3);
            Assert.Equal(180 * 69.09, GeoPoint.DistanceTo(new GeoPoint(0, 0), new GeoPoint(0, 180), UnitOfLength.Miles), 0);

            var here = new GeoPoint(39.7817, -89.6501) { CalcDistance = 5 };
            Assert.Equal(0, here.DistanceTo(null, UnitOfLength.Miles));
            Assert.Equal(5, here.CalcDistance);
        }

        [Fact]
        public void TheBoundingBoxReachesTheRadiusNorthSouthEastAndWest()
        {
            var box = Geography.GetBoundingBox(Springfield, 20);

            Assert.Equal(20, GeoPoint.DistanceTo(Springfield, new GeoPoint(box.MaxPoint.Latitude, Springfield.Longitude), UnitOfLength.Miles), 0);
            Assert.Equal(20, GeoPoint.DistanceTo(Springfield, new GeoPoint(box.MinPoint.Latitude, Springfield.Longitude), UnitOfLength.Miles), 0);
            Assert.Equal(20, GeoPoint.DistanceTo(Springfield, new GeoPoint(Springfield.Latitude, box.MaxPoint.Longitude), UnitOfLength.Miles), 0);
            Assert.Equal(20, GeoPoint.DistanceTo(Springfield, new GeoPoint(Springfield.Latitude, box.MinPoint.Longitude), UnitOfLength.Miles), 0);
            // A degree of longitude is shorter away from the equator, so the box is wider than it is tall.
            Assert.True(box.MaxPoint.Longitude - box.MinPoint.Longitude > box.MaxPoint.Latitude - box.MinPoint.Latitude);
        }
    }
}
