/*
 * Starts navigation toward a Location with an address, or without arguments.
 */
using Xamarin.Essentials;

namespace NavigationStarter.Navigaitor
{
    public interface INavigator
    {
        void StartNavigation(Location location, string address);
        void StartNavigation();
    }
}
