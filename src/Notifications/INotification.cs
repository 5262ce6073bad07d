/*
 * Contract for sending a notification and building an ongoing one.
 */
using Android.Support.V4.App;

namespace NavigationStarter.Notifications
{
    interface INotification
    {
        void Send();
        NotificationCompat.Builder CreateOngoingNotification();
    }
}
