// Stand-in for Plugin.Geolocator: location is on unless the environment sets BRINOLOR_LOCATION_OFF=1.
using System;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static GeolocatorImplementation Current { get; } = new GeolocatorImplementation();
    }

    public class GeolocatorImplementation
    {
        public bool IsGeolocationEnabled
        {
            get { return Environment.GetEnvironmentVariable("BRINOLOR_LOCATION_OFF") != "1"; }
        }
    }
}
