using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using NavigationStarter.Config;
using NavigationStarter.Utils;

namespace NavigationStarter.Notifications
{
    /// <summary>
    /// A notification of the app's channel: sent for a new call, with sound when PLAY_SOUNDS is on, or
    /// built as the ongoing notification of a foreground service.
    /// </summary>
    public class LocalNotifications : INotification
    {
        public const string CHANNEL_ID = "NavigationStarter";
        const int NEW_CALL_NOTIFICATION_ID = 1000;

        readonly Context context;
        readonly string title;
        readonly string text;

        public LocalNotifications(Context context, string title, string text)
        {
            this.context = context;
            this.title = title;
            this.text = text;
        }

        /// <summary>
        /// The app's channel; channels exist from Android O on, so below it this is null.
        /// </summary>
        public static NotificationChannel CreateNotificationChannel()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return null;
            }
            return new NotificationChannel(CHANNEL_ID, "הזנקות", NotificationImportance.High);
        }

        public void Send()
        {
            var builder = CreateBuilder();
            if (new SharedPrefManager(context).GetBool(Consts.Pref.PLAY_SOUNDS, false))
            {
                builder.SetDefaults(NotificationCompat.DefaultSound);
            }
            var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            notificationManager.Notify(NEW_CALL_NOTIFICATION_ID, builder.Build());
        }

        public NotificationCompat.Builder CreateOngoingNotification()
        {
            return CreateBuilder().SetOngoing(true);
        }

        NotificationCompat.Builder CreateBuilder()
        {
            return new NotificationCompat.Builder(context, CHANNEL_ID)
                .SetContentTitle(title)
                .SetContentText(text)
                .SetSmallIcon(Resource.Drawable.ic_notification);
        }
    }
}
