/*
 * A foreground service whose timer pings the dispatch server and logs the results. ACTION_STOP
 * disposes the timer and ends the service. Any other action starts the ongoing notification and
 * the timer, but only while no timer exists. On each tick CheckConnection compares the new result
 * with lastStatus and passes the mode, the result and whether it changed to ShouldLog, which
 * decides whether Log.LogConnection is called.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using NavigationStarter.Config;
using NavigationStarter.Notifications;
using NavigationStarter.Utils;

namespace NavigationStarter.Services
{
    /// <summary>
    /// Checks the connection to the dispatch server every CONNECTION_INTERVAL seconds and writes the
    /// result to the connection log as the CONNECTION_LOG mode says.
    /// </summary>
    [Service]
    public class NetworkMonitorService : Service
    {
        public const string ACTION_START = "NavigationStarter.action.START_NETWORK_MONITOR";
        public const string ACTION_STOP = "NavigationStarter.action.STOP_NETWORK_MONITOR";
        const int NOTIFICATION_ID = 1002;

        /// <summary>
        /// Null while no checks run. Because start commands create a timer only when this is null,
        /// a repeated ACTION_START keeps a single timer.
        /// </summary>
        Timer timer;
        /// <summary>
        /// Result of the previous check. It is null until the first check, and since a bool never
        /// equals null, the first comparison always counts as a change.
        /// </summary>
        bool? lastStatus;

        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // ACTION_START and any other action that is not ACTION_STOP take the start branch
            // below.
            if (intent.Action == ACTION_STOP)
            {
                StopChecking();
                StopForeground(true);
                StopSelf();
            }
            else if (timer == null)
            {
                var notification = new LocalNotifications(this, GetString(Resource.String.app_name), "בודק חיבור לשרת");
                StartForeground(NOTIFICATION_ID, notification.CreateOngoingNotification().Build());
                // The interval is read once per start, so a new CONNECTION_INTERVAL takes effect
                // only after ACTION_STOP and a fresh start. For example, the default of 20 gives a
                // check every 20 seconds.
                var interval = TimeSpan.FromSeconds(new SharedPrefManager(this).GetInt(Consts.Pref.CONNECTION_INTERVAL, 20));
                // A due time of zero runs the first check at once. The timer runs its callbacks on
                // pool threads.
                timer = new Timer(_ => CheckConnection(), null, TimeSpan.Zero, interval);
            }
            // Sticky lets the system recreate the service after it is killed.
            return StartCommandResult.Sticky;
        }

        public override void OnDestroy()
        {
            StopChecking();
            base.OnDestroy();
        }

        void StopChecking()
        {
            // Disposing stops further ticks. Clearing the field lets a later start command create
            // a new timer.
            timer?.Dispose();
            timer = null;
        }

        void CheckConnection()
        {
            // Blocks this timer thread until the ping answers or the request timeout passes. Any
            // exception counts as not connected.
            var connected = DeviceInfo.HasInternetAccess(this);
            var changed = connected != lastStatus;
            lastStatus = connected;
            // The mode is read on every tick, so a changed CONNECTION_LOG applies from the next
            // check without a restart.
            if (ShouldLog(new SharedPrefManager(this).GetString(Consts.Pref.CONNECTION_LOG), connected, changed))
            {
                Log.LogConnection(connected ? "Connected to the server" : "No connection to the server");
            }
        }

        /// <summary>
        /// Whether a check is logged in the given mode; the first check of the service counts as a change.
        /// </summary>
        internal static bool ShouldLog(string mode, bool connected, bool changed)
        {
            // Example: in STATUS_CHANGED mode, the checks connected, connected, disconnected log
            // only the first and the third.
            switch (mode)
            {
                case Consts.ConnectionLogModes.NONE:
                    return false;
                case Consts.ConnectionLogModes.SUCCESS_ONLY:
                    return connected;
                case Consts.ConnectionLogModes.FAILURE_ONLY:
                    return !connected;
                case Consts.ConnectionLogModes.STATUS_CHANGED:
                    return changed;
                // An unset preference gives null, which matches no case, so every check is logged.
                // Any unknown mode string is handled the same way.
                default:
                    return true;
            }
        }
    }
}
