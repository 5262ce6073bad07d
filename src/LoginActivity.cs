/*
 * Login screen that reads a user name and password from two text fields, adds the device UID and
 * passes them to App.Login, with a progress bar shown while the request runs. A true result opens
 * MainActivity. A false result or an exception keeps the user here with a toast, and an exception
 * is also logged locally and to RemoteLogger. The options menu opens SettingsActivity, and each
 * resume shows or hides a test-mode label.
 */
using System;

using Android.App;
using Android.OS;
using Android.Widget;
using NavigationStarter.Models;
using NavigationStarter.Utils;
using Android.Content;
using System.Threading.Tasks;
using Android.Support.V4.Content;
using Android;
using Android.Views;

namespace NavigationStarter
{
    [Activity(Label = "LoginActivity")]
    public class LoginActivity : Activity
    {
        /// <summary>
        /// Kept as fields because OnCreate finds them and Login reads their text later.
        /// </summary>
        EditText usernameEditText;
        EditText passwordEditText;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Log.LogInfo("Activity is starting");

            SetContentView(Resource.Layout.activity_login);
            var toolbar = FindViewById<Android.Widget.Toolbar>(Resource.Id.toolbar);
            SetActionBar(toolbar);
            ActionBar.Title = "Login";

            var button = FindViewById<Button>(Resource.Id.loginBtn);
            usernameEditText = FindViewById<EditText>(Resource.Id.usernameEditText);
            passwordEditText = FindViewById<EditText>(Resource.Id.passwordEditText);

            button.Click += LoginButton_Click;

            Log.LogInfo("Activity has started");
        }

        protected override void OnResume()
        {
            var testTextView = FindViewById<TextView>(Resource.Id.testTextView);
            // Checked on each resume rather than once in OnCreate, so the label follows the
            // current App.IsTestMode result whenever the screen comes back to the front.
            testTextView.Visibility = App.IsTestMode(this) ? ViewStates.Visible : ViewStates.Invisible;
            base.OnResume();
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
                // Settings opens, but the switch then falls through to the base handler, so the
                // return value is whatever the base class gives.
                case Resource.Id.action_settings:
                    {
                        var intent = new Intent(this, typeof(SettingsActivity));
                        StartActivity(intent);
                        break;
                    }
            }
            return base.OnOptionsItemSelected(item);
        }


        async void LoginButton_Click(object sender, EventArgs e)
        {
            var progBar = FindViewById<ProgressBar>(Resource.Id.requestInProgress);
            progBar.Visibility = ViewStates.Visible;

            // Login starts on the UI thread, where it reads the views; after its awaits, UI work
            // still goes through RunOnUiThread, as the toast below does.
            await Login();

            // Reached whether Login succeeded, failed or threw, since Login catches its own
            // exceptions; the bar is hidden even after a success that has started MainActivity.
            progBar.Visibility = ViewStates.Invisible;
        }

        async Task Login()
        {
            // Text is read from the EditText views on the UI thread; the device UID is sent with
            // the credentials.
            AR_LoginTablet login = new AR_LoginTablet()
            {
                UserName = usernameEditText.Text,
                Password = passwordEditText.Text,
                AndroidNum = DeviceInfo.GetDeviceUID(global::Android.App.Application.Context, true)
            };

            try
            {
                var loginRet = await App.Login(this, login);
                if (loginRet)
                {
                    Log.LogInfo("Login succeeded. Starting main activity");
                    // This activity is not finished here, so Back from MainActivity can return to
                    // it.
                    StartActivity(new Intent(this, typeof(MainActivity)));
                    return;
                }
                else
                {
                    Log.LogInfo("Login failed");
                    RunOnUiThread(() =>
                    {
                        Toast.MakeText(this, "Wrong username or password", ToastLength.Short).Show();
                    });
                }

            }
            catch (Exception ex)
            {
                Log.LogException("Error logging in", ex);
                // The remote entry uses the innermost exception's message, the local entry the
                // full exception, and the toast the outer message.
                RemoteLogger.Instance.LogExecption(ex.GetBaseException().Message, App.GetAmbulnaceNum(), ex, "Login");
                RunOnUiThread(() =>
                {
                    Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                });
            }
        }
    }
}
