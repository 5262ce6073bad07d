using System.Collections.Generic;
using Xamarin.Essentials;

namespace NavigationStarter
{
    /// <summary>
    /// Coordinates of the places that crews navigate to, keyed by the names in hospitals_array and
    /// stations_array.
    /// </summary>
    public static class Locator
    {
        public static readonly Dictionary<string, Location> HospitalCoordMap = new Dictionary<string, Location>
        {
            ["איכילוב"] = new Location(32.0809, 34.7895),
            ["שיבא"] = new Location(32.0466, 34.8427),
            ["בילינסון"] = new Location(32.0876, 34.8661),
            ["וולפסון"] = new Location(32.0367, 34.7611),
            ["שערי צדק"] = new Location(31.7738, 35.1802),
            ["סורוקה"] = new Location(31.2587, 34.8003),
        };

        /// <summary>
        /// Sample stations, to be replaced with the real ones.
        /// </summary>
        public static readonly Dictionary<string, Location> StationLocationMap = new Dictionary<string, Location>
        {
            ["תחנה מרכזית"] = new Location(32.0700, 34.7900),
            ["תחנה צפונית"] = new Location(32.1100, 34.8050),
            ["תחנה דרומית"] = new Location(32.0300, 34.7700),
        };
    }
}
