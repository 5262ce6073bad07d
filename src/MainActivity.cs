/*
 * Main screen of the app. On each resume it first makes sure the mandatory runtime permissions are
 * granted, then runs Init. With no stored token, Init sends the user to LoginActivity; otherwise
 * it builds the screen, registers a connectivity receiver and starts the polling and
 * network-monitor services. Each connectivity change rechecks internet access, swaps the status
 * icon and tells the polling service to start or stop polling. The new-address button fetches the
 * latest call off the UI thread and opens it, and OnDestroy stops both services and unregisters
 * the receiver.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Views;
using Android.Net;
using Android.Support.V4.Content;
using Android;
using Android.Content.PM;
using System.Collections.Generic;
using System.Linq;
using NavigationStarter.Navigaitor;
using Android.Support.V4.App;
using NavigationStarter.Utils;
using NavigationStarter.EventManager;
using System.Threading.Tasks;
using NavigationStarter.Notifications;
using NavigationStarter.Navigators;
using NavigationStarter.Services;
using NavigationStarter.Models;

namespace NavigationStarter
{
    /// <summary>
    /// Launcher activity. Setup waits for runtime permissions: Init runs only from OnResume, once
    /// every mandatory permission is granted.
    /// </summary>
    [Activity(Label = "@string/app_name", MainLauncher = true, Theme = "@style/AppTheme")]
    public class MainActivity : Activity
    {
        /// <summary>
        /// Read from PREF_AMBULANCE_NUM in Init and used by AskForNewAddress to ask for that
        /// ambulance's latest call; it stays null while no value is stored.
        /// </summary>
        String ambulanceNumber;
        SharedPrefManager prefManager;
        ImageView connectedImageView;
        /// <summary>
        /// Set in Init and read by the connectivity handler, which sends polling commands only when
        /// this is true.
        /// </summary>
        bool isUsageStatsPermissionGranted;
        /// <summary>
        /// Set when a denied permission may no longer be asked for. Once true,
        /// OnRequestPermissionsResult is not called again (no new request is made), so nothing
        /// resets it, and Init waits until the user grants the permissions outside the app.
        /// </summary>
        bool permissionsRefused;
        /// <summary>
        /// Held so the same instance can be unregistered before Init registers a new one, and again
        /// in OnDestroy.
        /// </summary>
        NetworkStatusBroadcastReceiver broadcastReceiver;
        /// <summary>
        /// Checked one by one on each resume; only those still missing are requested.
        /// </summary>
        readonly List<string> MandatoryPermissions = new List<string>()
        {
            Manifest.Permission.WriteExternalStorage,
            Manifest.Permission.ReadPhoneState,
        };
        NotificationChannel notificationChannel;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            RemoteLogger.Instance.LogInfo("App started", App.GetAmbulnaceNum(), "OnCreate");
            Log.LogInfo("App started");
        }

        /// <summary>
        /// OnResume follows this callback: it runs Init once everything is granted and asks again
        /// for what is missing. Here a denial shows a toast, and a denied permission with no
        /// rationale to show (the user chose not to be asked again) stops the asking.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode,
            string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            if (grantResults.Any(result => result != Permission.Granted))
            {
                // Pairs each permission with its result by index. For example, if ReadPhoneState
                // comes back denied and ShouldShowRequestPermissionRationale returns false for it,
                // the flag becomes true.
                permissionsRefused = permissions.Where((permission, i) => grantResults[i] != Permission.Granted)
                    .Any(permission => !ShouldShowRequestPermissionRationale(permission));
                Toast.MakeText(this, "יש לאפשר את כל ההרשאות!", ToastLength.Long).Show();
            }

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Returns true only when nothing is missing. Otherwise, unless the user refused to be asked
        /// again, it requests just the missing permissions with request code 1, and the result comes
        /// back through OnRequestPermissionsResult; it returns false.
        /// </summary>
        private bool RequestMandatoryPermissions()
        {
            var permissionToRequest = new List<string>();

            foreach (var permission in MandatoryPermissions)
            {
                if (ContextCompat.CheckSelfPermission(this, permission) != Permission.Granted)
                {
                    permissionToRequest.Add(permission);
                }
            }

            if (permissionToRequest.Count > 0)
            {
                if (!permissionsRefused)
                {
                    // Request code 1 is not examined in OnRequestPermissionsResult, which reads
                    // only the permissions and results.
                    RequestPermissions(permissionToRequest.ToArray(), 1);
                }
                // Also false when asking is suppressed, so OnResume skips Init in both cases.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Init runs on each resume once the permissions are granted, so what it sets up runs again
        /// each time; the connectivity receiver is replaced, not added to.
        /// </summary>
        private void Init()
        {
            Log.LogInfo("Init Started");

            prefManager = new SharedPrefManager(this);
            // Writes the default only when no value exists, so a value already stored is kept.
            if (prefManager.GetString("CONNECTION_LOG") == null)
            {
                // If no connection log preference is selected set default to all.
                prefManager.PutString("CONNECTION_LOG", "הכל");
            }

            // Without a token the login activity is started once and Init stops here; the next
            // Init with a token sets up the rest.
            if (prefManager.GetString("TOKEN") == null)
            {
                // Start login activity
                Log.LogInfo("No token found. Starting login activity");
                RemoteLogger.Instance.LogInfo("No token foudn, Starting login activity", App.GetAmbulnaceNum(), "Init");
                StartActivity(new Intent(this, typeof(LoginActivity)));
                return;
            }

            // SetContentView inflates a fresh view tree on every Init, so the click handlers below
            // attach to new buttons instead of piling up on old ones.
            SetContentView(Resource.Layout.activity_main);
            var toolbar = FindViewById<Android.Widget.Toolbar>(Resource.Id.toolbar);
            SetActionBar(toolbar);
            ActionBar.Title = "ממתין להזנקה";

            var versionTextView = FindViewById<TextView>(Resource.Id.versionTextView);
            string productVersion = App.GetVersionNumber(this);
            // When App.GetVersionNumber returns null, the fallback text is shown, and that text is
            // what gets logged.
            versionTextView.Text = productVersion ?? "Version not found";
            Log.LogInfo("Version: " + versionTextView.Text);

            notificationChannel = LocalNotifications.CreateNotificationChannel();
            // LocalNotifications may return no channel; only a non-null one is registered with the
            // system NotificationManager.
            if(notificationChannel != null)
            {
                NotificationManager notificationManager = (NotificationManager)GetSystemService(NotificationService);
                notificationManager.CreateNotificationChannel(notificationChannel);
            }

            var deviceName = DeviceInfo.GetDeviceName();
            var deviceNameTextView = FindViewById<TextView>(Resource.Id.deviceNameTextView);
            deviceNameTextView.Text = deviceName;

            var ip = DeviceInfo.GetIpAddress(this);
            var ipAddrTextView = FindViewById<TextView>(Resource.Id.ipAddrTextView);
            ipAddrTextView.Text = ip;
            
            var askForNewAddrBtn = FindViewById<Button>(Resource.Id.askForNewAddrBtn);
            askForNewAddrBtn.Click += AskForAddressBtn_OnClick;

            var startWazeBtn = FindViewById<Button>(Resource.Id.startWazeBtn);
            startWazeBtn.Click += StartWazeBtn_Click;

            var navToHospitalBtn = FindViewById<Button>(Resource.Id.navToHospitalBtn);
            navToHospitalBtn.Click += NavToHospitalBtn_Click;

            var navToJalvetraBtn = FindViewById<Button>(Resource.Id.navToJalvetraBtn);
            navToJalvetraBtn.Click += NavToJalvetraBtn_Click;

            connectedImageView = FindViewById<ImageView>(Resource.Id.isConnectedImageView);
            // Registered on the application context; the one from an earlier Init is unregistered
            // first, and the last one in OnDestroy.
            if (broadcastReceiver != null)
            {
                global::Android.App.Application.Context.UnregisterReceiver(broadcastReceiver);
            }
            broadcastReceiver = new NetworkStatusBroadcastReceiver();
            broadcastReceiver.ConnectionStatusChanged += BroadcastRec_ConnectionStatusChanged;
            // The application context outlives this activity, so the receiver keeps firing until
            // one of the unregister calls runs.
            global::Android.App.Application.Context.RegisterReceiver(broadcastReceiver, new IntentFilter(ConnectivityManager.ConnectivityAction));

            if (prefManager.GetString("TOKEN") == null)
            {
                // Start login activity
                Log.LogInfo("No token found. Starting login activity");
                RemoteLogger.Instance.LogInfo("No token found. Starting login activity", App.GetAmbulnaceNum(), "Init");
                StartActivity(new Intent(this, typeof(LoginActivity)));
            }

            ambulanceNumber = prefManager.GetString("PREF_AMBULANCE_NUM");
            // Unlike the token check, a missing ambulance number opens LoginActivity without
            // returning, so the services below are still started.
            if (ambulanceNumber == null)
            {
                // Start login activity
                Log.LogInfo("No ambulance number found. Starting login activity");
                StartActivity(new Intent(this, typeof(LoginActivity)));
            }
            else
            {
                // Display ambulance number
                var ambulanceNumberTextView = FindViewById<TextView>(Resource.Id.ambulanceNumberTextView);
                ambulanceNumberTextView.Text = ambulanceNumber;
            }

            // Usage access is a special permission that runtime requests cannot grant, so it is
            // checked here, and when it is missing the user is offered the system settings page.
            isUsageStatsPermissionGranted = App.IsSpecialPermissionGranted(this, "android.permission.PACKAGE_USAGE_STATS");
            if (isUsageStatsPermissionGranted)
            {
                Intent pollingServiceIntent = new Intent(this, typeof(PollingForegroundService));
                pollingServiceIntent.SetAction(PollingForegroundService.ACTION_START);
                // On API 26 (BuildVersionCodes.O) and above the service is started with
                // StartForegroundService, below that with StartService. The same split repeats in
                // HandlePinging, the connectivity handler and OnDestroy.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    Log.LogInfo("SDK version " + Build.VERSION.Sdk + ". Starting polling service");
                    RemoteLogger.Instance.LogInfo("SDK version " + Build.VERSION.Sdk + ". Starting polling service", App.GetAmbulnaceNum(), "Init");
                    StartForegroundService(pollingServiceIntent);
                }
                else
                {
                    Log.LogInfo("SDK version " + Build.VERSION.Sdk + ". Starting polling service");
                    RemoteLogger.Instance.LogInfo("SDK version " + Build.VERSION.Sdk + ". Starting polling service", App.GetAmbulnaceNum(), "Init");
                    StartService(pollingServiceIntent);
                }
            }
            else
            {
                //user doesn't have the usage stats permission - no need to proceed
                Android.App.AlertDialog.Builder alert = new AlertDialog.Builder(this);
                alert.SetTitle("Permission Required");

                alert.SetMessage("Please allow usage access in the device settings. The app will not work without it");
                alert.SetPositiveButton("Open Settings", (s, e) => {
                    StartActivity(new Intent(Android.Provider.Settings.ActionUsageAccessSettings));
                });

                // Init runs on each resume, so this dialog comes back every time the user returns
                // without having granted usage access.
                Dialog dialog = alert.Create();
                dialog.Show();
            }

            // The network-monitor service is started on each Init whether or not usage access is
            // granted.
            HandlePinging(NetworkMonitorService.ACTION_START);

            Log.LogInfo("Init Ended");
        }

        private void NavToJalvetraBtn_Click(object sender, EventArgs e)
        {
            StartActivity(new Intent(this, typeof(NavigateToJalvetraActivity)));
        }

        /// <summary>
        /// Delivers the given action, ACTION_START from Init or ACTION_STOP from OnDestroy, to
        /// NetworkMonitorService; a start call is used even to carry the stop action.
        /// </summary>
        private void HandlePinging(string action)
        {
            Intent networkMonitorIntent = new Intent(this, typeof(NetworkMonitorService));
            networkMonitorIntent.SetAction(action);
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                Log.LogInfo("SDK version " + Build.VERSION.Sdk + ". Starting pinging service");
                RemoteLogger.Instance.LogInfo("SDK version " + Build.VERSION.Sdk + ". Starting polling service", App.GetAmbulnaceNum(), "HandlePinging");
                StartForegroundService(networkMonitorIntent);
            }
            else
            {
                Log.LogInfo("SDK version " + Build.VERSION.Sdk + ". Starting pinging service");
                RemoteLogger.Instance.LogInfo("SDK version " + Build.VERSION.Sdk + ". Starting polling service", App.GetAmbulnaceNum(), "HandlePinging");
                StartService(networkMonitorIntent);
            }
        }

        private void BroadcastRec_ConnectionStatusChanged(object sender, EventArgs e)
        {
            // The handler does not read the broadcast's EventArgs; it rechecks access through
            // DeviceInfo each time.
            var hasInternet = DeviceInfo.HasInternetAccess(this);

            Log.LogInfo("Internet connection status changed: " + (hasInternet ? "connected" : "disconnected"));
            RemoteLogger.Instance.LogInfo("Internet connection status changed: " + (hasInternet ? "connected" : "disconnected"), App.GetAmbulnaceNum(), "BroadcastRec_ConnectionStatusChanged");

            var imageViewIcon = hasInternet ? Resource.Drawable.ic_connected : Resource.Drawable.ic_disconnected;

            // Without usage access Init started no polling service, so only the icon is updated.
            if (isUsageStatsPermissionGranted)
            {
                Intent pollingServiceIntent = new Intent(this, typeof(PollingForegroundService));
                pollingServiceIntent.SetAction(hasInternet ? PollingForegroundService.ACTION_START_POLLING : PollingForegroundService.ACTION_STOP_POLLING);
                Log.LogError(hasInternet ? "Starting polling" : "Stopping service");
                
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    StartForegroundService(pollingServiceIntent);
                }
                else
                {
                    StartService(pollingServiceIntent);
                }
            }

            // connectedImageView was found in the same Init that registered this receiver, so it
            // exists when the handler runs.
            connectedImageView.SetImageResource(imageViewIcon);
        }

        private void NavToHospitalBtn_Click(object sender, EventArgs e)
        {
            StartActivity(new Intent(this, typeof(NavigateToHospitalActivity)));
        }

        private void StartWazeBtn_Click(object sender, EventArgs e)
        {
            // A new WazeNavigator for each click, started with no location or address arguments.
            WazeNavigator waze = new WazeNavigator();
            waze.StartNavigation();
        }

        protected override void OnResume()
        {
            base.OnResume();

            Log.LogInfo("App resumed");
            if (RequestMandatoryPermissions())
            {
                //Has all permissions:
                Log.LogInfo("All permissions granted. Initializing the app");
                Init();
            }

            var testTextView = FindViewById<TextView>(Resource.Id.testTextView);
            // The view exists only once Init has set the main layout. A resume before that
            // (missing permissions, or no token on the first Init) can get null here.
            if (testTextView != null)
            {
                testTextView.Visibility = App.IsTestMode(this) ? ViewStates.Visible : ViewStates.Invisible;
            }
        }

        protected override void OnDestroy()
        {
            Log.LogInfo("Started");

            Intent intent = new Intent(this, typeof(PollingForegroundService));
            intent.SetAction(PollingForegroundService.ACTION_STOP);
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                StartForegroundService(intent);
            }
            else
            {
                StartService(intent);
            }

            // Stop pinging:
            HandlePinging(NetworkMonitorService.ACTION_STOP);
            // Guarded because the receiver exists only if Init got past the token check.
            if (broadcastReceiver != null)
            {
                global::Android.App.Application.Context.UnregisterReceiver(broadcastReceiver);
            }

            base.OnDestroy();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Inflate the menu; this adds items to the action bar if it is present.
            MenuInflater.Inflate(Resource.Menu.menu_main, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Same handling as in LoginActivity: settings opens, then the base handler
                // supplies the return value.
                case Resource.Id.action_settings:
                    {
                        var intent = new Intent(this, typeof(SettingsActivity));
                        StartActivity(intent);
                        break;
                    }
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Runs on a thread-pool thread started by Task.Run, so every view change goes through
        /// RunOnUiThread, and the finally block hides the progress bar on success, on no call and
        /// on error alike.
        /// </summary>
        async Task AskForNewAddress(bool startWazeNoAddress = false)
        {
            Log.LogInfo("Started");

            var progBar = FindViewById<ProgressBar>(Resource.Id.requestInProgress);
            try
            {
                // Built per request with the ambulance number read in Init.
                AmbulanceEventManager eventManager = new AmbulanceEventManager(ambulanceNumber);
                Log.LogInfo("Requsting event for ambulance " + ambulanceNumber);

                RunOnUiThread(() =>
                {
                    progBar.Visibility = ViewStates.Visible;
                });

                // A null result is treated as no new call and leads to the toast below.
                AmbulanceCall call = await eventManager.GetLatestCall();

                if (call != null)
                {
                    Log.LogInfo($"Found new call with id {call.Id}");
                    RemoteLogger.Instance.LogInfo($"Found new call with id {call.Id}", App.GetAmbulnaceNum(), "AskForNewAddress");
                    // A call found here opens the call screen; no call shows the "no new calls"
                    // toast, and an error shows its message.
                    StartActivity(Activities.CreateNewAmbulanceIntent(this, call));
                }
                else
                {
                    Log.LogInfo("No new calls found");
                    RunOnUiThread(() =>
                    {
                        Toast.MakeText(this, "אין הזנקות חדשות", ToastLength.Long).Show();
                    });
                }
            }
            catch (Exception e)
            {
                Log.LogException("Error fetching new address", e);
                // As in LoginActivity, the remote entry carries the innermost exception's message
                // while the toast shows the outer one.
                RemoteLogger.Instance.LogExecption(e.GetBaseException().Message, App.GetAmbulnaceNum(), e, "AskForNewAddress");
                RunOnUiThread(() =>
                {
                    Toast.MakeText(this, e.Message, ToastLength.Long).Show();
                });
            }
            finally
            {
                RunOnUiThread(() =>
                {
                    progBar.Visibility = ViewStates.Invisible;
                });
            }
        }

        void AskForAddressBtn_OnClick(object sender, EventArgs args)
        {
            // The task is not awaited, so the click handler returns at once. AskForNewAddress
            // catches its own exceptions and reports them by toast.
            Task.Run(() => AskForNewAddress());
        }
    }
}
