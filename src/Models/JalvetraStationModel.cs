/*
 * Plain data for a station: its name, its coordinates and its street address.
 */
using Xamarin.Essentials;

namespace NavigationStarter.Models
{
    public class JalvetraStationModel
    {
        public string Name { get; set; }
        public Location Location { get; set; }
        public string Address { get; set; }
    }
}
