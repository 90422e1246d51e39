// Stand-in for the Xamarin.Essentials device APIs the app calls: the device model, and the links and
// maps it opens, recorded as the phone would receive them.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        /// <summary>
        /// Fixed and settable in this stub; in Xamarin.Essentials this property is read-only and
        /// reports the real device's model.
        /// </summary>
        public static string Model { get; set; } = "Pixel 4a";
    }

    public static class Launcher
    {
        public static List<Uri> Abertos { get; } = new List<Uri>();

        public static Task OpenAsync(Uri uri)
        {
            Abertos.Add(uri ?? throw new ArgumentNullException(nameof(uri)));
            return Task.CompletedTask;
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
    }

    public static class Map
    {
        public static List<(Location Local, MapLaunchOptions Opcoes)> Abertos { get; } = new List<(Location, MapLaunchOptions)>();

        public static Task OpenAsync(Location location, MapLaunchOptions options)
        {
            Abertos.Add((location ?? throw new ArgumentNullException(nameof(location)), options));
            return Task.CompletedTask;
        }
    }
}
