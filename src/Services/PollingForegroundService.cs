/*
 * A foreground service that polls for the ambulance's latest call and opens the call screen when a
 * different call id turns up. ACTION_START shows the ongoing notification and starts polling.
 * ACTION_START_POLLING and ACTION_STOP_POLLING switch only the timer and leave the service in the
 * foreground. ACTION_STOP also removes the notification and stops the service. The polling flag
 * keeps one Poll running at a time, and lastCallId, held only in memory, decides which call counts
 * as new.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using NavigationStarter.Config;
using NavigationStarter.EventManager;
using NavigationStarter.Notifications;
using NavigationStarter.Utils;

namespace NavigationStarter.Services
{
    /// <summary>
    /// Foreground service that asks the dispatch server for the ambulance's latest call every
    /// POLLING_INTERVAL seconds, and opens each call that it has not shown yet, with a notification.
    /// </summary>
    [Service]
    public class PollingForegroundService : Service
    {
        public const string ACTION_START = "NavigationStarter.action.START_POLLING_SERVICE";
        public const string ACTION_STOP = "NavigationStarter.action.STOP_POLLING_SERVICE";
        public const string ACTION_START_POLLING = "NavigationStarter.action.START_POLLING";
        public const string ACTION_STOP_POLLING = "NavigationStarter.action.STOP_POLLING";
        const int NOTIFICATION_ID = 1001;

        /// <summary>
        /// Non-null while polling. StartPolling returns early when it is set, so repeated start
        /// actions keep a single timer.
        /// </summary>
        Timer timer;
        /// <summary>
        /// 0 when no poll runs and 1 while one does. Poll sets it with Interlocked.Exchange because
        /// timer ticks arrive on pool threads.
        /// </summary>
        int polling;
        /// <summary>
        /// Id of the last call opened. It is null until the first call, and a recreated service
        /// starts again at null, so the latest call opens again if the server still returns it.
        /// </summary>
        int? lastCallId;

        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // An action that matches no case below is only logged, and the result is still Sticky.
            Log.LogInfo("Action " + intent.Action);
            switch (intent.Action)
            {
                case ACTION_START:
                    var notification = new LocalNotifications(this, GetString(Resource.String.app_name), "ממתין להזנקה");
                    StartForeground(NOTIFICATION_ID, notification.CreateOngoingNotification().Build());
                    StartPolling();
                    break;
                case ACTION_START_POLLING:
                    StartPolling();
                    break;
                case ACTION_STOP_POLLING:
                    StopPolling();
                    break;
                case ACTION_STOP:
                    StopPolling();
                    StopForeground(true);
                    StopSelf();
                    break;
            }
            return StartCommandResult.Sticky;
        }

        public override void OnDestroy()
        {
            StopPolling();
            base.OnDestroy();
        }

        void StartPolling()
        {
            // Lets ACTION_START and ACTION_START_POLLING be sent in any order or repeated without
            // stacking timers.
            if (timer != null)
            {
                return;
            }
            // The interval is read only when a timer is created, so a new POLLING_INTERVAL applies
            // after ACTION_STOP_POLLING followed by a start.
            var interval = TimeSpan.FromSeconds(new SharedPrefManager(this).GetInt(Consts.Pref.POLLING_INTERVAL, 10));
            // The timer callback is synchronous. The discard lets Poll continue on its own after
            // its first await, and Poll catches its own exceptions.
            timer = new Timer(_ => _ = Poll(), null, TimeSpan.Zero, interval);
        }

        void StopPolling()
        {
            timer?.Dispose();
            timer = null;
        }

        /// <summary>
        /// One request at a time: a tick that comes while a request is still open is skipped.
        /// </summary>
        async Task Poll()
        {
            // Exchange sets the flag and returns its old value, so 1 means an earlier request is
            // still open. This check sits outside the try, so a skipped tick does not clear the
            // running poll's flag.
            if (Interlocked.Exchange(ref polling, 1) == 1)
            {
                return;
            }
            try
            {
                // Null after Logout or before any login. In that case no request is made and
                // nothing opens.
                var ambulanceNumber = App.GetAmbulnaceNum();
                var call = ambulanceNumber == null ? null : await new AmbulanceEventManager(ambulanceNumber).GetLatestCall();
                // Example: polls that return ids 7, 7, 8 open the screen for 7 and then for 8. A
                // later 7 opens again, because only the last id is kept.
                if (call != null && call.Id != lastCallId)
                {
                    lastCallId = call.Id;
                    Log.LogInfo($"Found new call with id {call.Id}");
                    RemoteLogger.Instance.LogInfo($"Found new call with id {call.Id}", ambulanceNumber, "Poll");
                    // The call screen opens first, then the notification is sent with the call's
                    // address as its text.
                    StartActivity(Activities.CreateNewAmbulanceIntent(this, call));
                    new LocalNotifications(this, "הזנקה חדשה", call.Address).Send();
                }
            }
            catch (Exception e)
            {
                // The failure is logged locally and the next tick tries again.
                Log.LogException("Error polling for a new call", e);
            }
            finally
            {
                // Cleared in finally so that an exception cannot leave the flag at 1, which would
                // skip every later tick.
                polling = 0;
            }
        }
    }
}
