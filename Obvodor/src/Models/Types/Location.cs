/*
 * Plain data holder for a point, given as double latitude and longitude, together with the parts
 * of its postal address.
 */
namespace Obvodor.Models.Types
{
    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public string Address { get; set; }
        public string City { get; set; }
        public string Province { get; set; }
        public string Zip { get; set; }
    }
}
