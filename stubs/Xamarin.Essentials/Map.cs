// Stand-in for Xamarin.Essentials.Map: "opens" the maps app by showing the coordinates and name on the host's screen.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Writes "opened: LAT,LON NAME" to standard output, the host's screen.
    /// </summary>
    public static class Map
    {
        public static Task OpenAsync(double latitude, double longitude, MapLaunchOptions options)
        {
            if (options == null)
                throw new ArgumentNullException(nameof(options));
            var text = "opened: " + latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture);
            if (!string.IsNullOrEmpty(options.Name))
                text += " " + options.Name;
            Console.Out.WriteLine(text);
            return Task.CompletedTask;
        }
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
    }
}
