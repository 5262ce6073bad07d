/*
 * A named hospital and its coordinates, as plain data.
 */
using Xamarin.Essentials;

namespace NavigationStarter.Models
{
    public class Hospital
    {
        public string Name { get; set; }
        public Location Location { get; set; }
    }
}
