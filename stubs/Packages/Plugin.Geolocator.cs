// Stand-in for the Xam.Plugin.Geolocator package, which no registry here serves. It is the device's
// location service: the position comes from the environment variable GEOLOCATOR_POSITION, given as
// "lat,lng", or "none" for a device that has no fix and answers null; without one it fails as a
// device with location off does.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static Geolocator Current { get; } = new Geolocator();
    }

    public class Geolocator
    {
        public double DesiredAccuracy { get; set; }

        public async Task<Position> GetPositionAsync()
        {
            // A device answers later, never within the call.
            await Task.Yield();
            var value = Environment.GetEnvironmentVariable("GEOLOCATOR_POSITION");
            if (string.IsNullOrEmpty(value))
            {
                throw new InvalidOperationException("Location services are off.");
            }
            if (value == "none")
            {
                return null;
            }
            var parts = value.Split(',');
            return new Position
            {
                Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture),
                Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture)
            };
        }
    }
}

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
