// Stand-in for the Xamarin.Essentials package (whose netstandard build throws on every device call): the
// phone's position (the one the phone stand-in sets in DeviceLocation; none while unset) and its network.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Geolocation
    {
        public static Location DeviceLocation { get; set; }

        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(DeviceLocation);

        public static Task<Location> GetLocationAsync() => Task.FromResult(DeviceLocation);
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    /// <summary>
    /// Thrown when the user has not granted a permission the call needs.
    /// </summary>
    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message)
        {
        }
    }

    public enum NetworkAccess
    {
        None,
        Internet
    }

    public static class Connectivity
    {
        /// <summary>
        /// The phone stand-in may take the phone off the network.
        /// </summary>
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }
}
