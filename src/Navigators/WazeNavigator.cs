using System.Globalization;
using Android.App;
using Android.Content;
using NavigationStarter.Config;
using NavigationStarter.Navigaitor;
using Xamarin.Essentials;

namespace NavigationStarter.Navigators
{
    /// <summary>
    /// Hands the destination to Waze through its waze:// link, started from the application context.
    /// </summary>
    public class WazeNavigator : INavigator
    {
        /// <summary>
        /// Navigates to the location, with the address as the search text; without a location, to the address.
        /// </summary>
        public void StartNavigation(Location location, string address)
        {
            var query = "q=" + Android.Net.Uri.Encode(address ?? "") + "&navigate=yes";
            if (location != null)
            {
                query = string.Format(CultureInfo.InvariantCulture, "ll={0},{1}&", location.Latitude, location.Longitude) + query;
            }
            Open("?" + query);
        }

        /// <summary>
        /// Opens Waze with no destination.
        /// </summary>
        public void StartNavigation()
        {
            Open("");
        }

        static void Open(string query)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(Consts.NAVIGATION_PROVIDER + "://" + query));
            intent.AddFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
        }
    }
}
