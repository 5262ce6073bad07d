/*
 * Password-gated settings screen. Four switches and four spinners are loaded from
 * SharedPrefManager on create, and all of them are written back on every pause. Each spinner is
 * filled from a string-array resource and preselected by matching its item text against the stored
 * value. Until the correct password is entered, each resume shows a non-cancelable prompt whose
 * cancel button closes the screen. The menu's logout sends a stop action to the polling foreground
 * service before calling App.Logout.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using NavigationStarter.Models;
using NavigationStarter.Services;
using NavigationStarter.Utils;

namespace NavigationStarter
{
    [Activity(Label = "SettingsActivity")]
    public class SettingsActivity : Activity
    {
        private Android.Widget.Switch playSoundSwitch;
        private Android.Widget.Switch isTestModeSwitch;
        private Android.Widget.Switch remoteLoggingSwitch;
        private Android.Widget.Switch navByAddressSwitch;
        private Android.Widget.Spinner connectionLogSpinner;
        private SharedPrefManager prefManager;
        private Android.Widget.Spinner pollingIntervalSpinner;
        private Android.Widget.Spinner connectionIntevalSpinner;
        private Android.Widget.Spinner timeoutSpinner;
        /// <summary>
        /// Set only by a correct password and never reset, so it lasts for the life of this
        /// activity instance.
        /// </summary>
        private bool isAuthed;
        /// <summary>
        /// Holds the most recently created prompt; OnResume checks it so a second prompt is not
        /// stacked on an open one.
        /// </summary>
        private Dialog passwordDialog;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Log.LogInfo("Activity is starting");
            SetContentView(Resource.Layout.settings);

            Android.Widget.Toolbar toolbar = (Android.Widget.Toolbar)FindViewById(Resource.Id.navigator_toolbar);
            SetActionBar(toolbar);
            ActionBar.Title = "הגדרות";
            ActionBar.SetDisplayShowHomeEnabled(true);
            ActionBar.SetDisplayHomeAsUpEnabled(true);

            // Must exist before the switches and spinners read their values and before OnPause
            // writes them back.
            prefManager = new SharedPrefManager(this);

            playSoundSwitch = FindViewById<Android.Widget.Switch>(Resource.Id.playSoundSwitch);
            playSoundSwitch.Checked = prefManager.GetBool("PLAY_SOUNDS", false);

            isTestModeSwitch = this.FindViewById<Android.Widget.Switch>(Resource.Id.testModeSwitch);
            isTestModeSwitch.Checked = prefManager.GetBool("IS_TEST_MODE", false);

            remoteLoggingSwitch = FindViewById<Android.Widget.Switch>(Resource.Id.remoteLoggingSwitch);
            remoteLoggingSwitch.Checked = prefManager.GetBool("ALLOW_REMOTE_LOGS", true);

            navByAddressSwitch = FindViewById<Android.Widget.Switch>(Resource.Id.navByAddressSwitch);
            // Defaults to true, the same default the call screen uses when reading this key.
            navByAddressSwitch.Checked = prefManager.GetBool("NAV_BY_ADDRESS", true);

            SetSpinners();

            Log.LogInfo("Activity has started");
        }

        private void SetSpinners()
        {
            // The only string-typed spinner, so it is preselected by exact text rather than by
            // number.
            connectionLogSpinner = SetSpinner(new SpinnerModel<string>
            {
                DefaultValue = "הכל",
                SharedPrefKey = "CONNECTION_LOG",
                OptionsArrayId = Resource.Array.connection_logs,
                ResourceId = Resource.Id.connectionLogSpinner,
                Spinner = connectionLogSpinner
            });
            // The default applies only when no int is stored. Example: nothing saved gives 10, and
            // the item whose text parses to 10 is selected. If no item matches, the spinner stays
            // on its first item.
            pollingIntervalSpinner = SetSpinner(new SpinnerModel<int>
            {
                Spinner = pollingIntervalSpinner,
                DefaultValue = 10,
                OptionsArrayId = Resource.Array.polling_intervals,
                ResourceId = Resource.Id.pollingIntervalSpinner,
                SharedPrefKey = "POLLING_INTERVAL"
            });
            connectionIntevalSpinner = SetSpinner(new SpinnerModel<int>
            {
                Spinner = connectionIntevalSpinner,
                OptionsArrayId = Resource.Array.connection_intervals,
                DefaultValue = 20,
                ResourceId = Resource.Id.connectionIntervalSpinner,
                SharedPrefKey = "CONNECTION_INTERVAL"
            });
            timeoutSpinner = SetSpinner(new SpinnerModel<int>
            {
                Spinner = timeoutSpinner,
                OptionsArrayId = Resource.Array.timeouts,
                DefaultValue = 30,
                ResourceId = Resource.Id.timeoutSpinner,
                SharedPrefKey = "WEB_REQUEST_TIMEOUT"
            });
        }

        /// <summary>
        /// Finds the spinner by its resource id and overwrites whatever Spinner the model carried.
        /// It attaches an adapter built from the options array, preselects the saved value, and
        /// returns the spinner so the caller can keep it in a field.
        /// </summary>
        private Android.Widget.Spinner SetSpinner<T>(SpinnerModel<T> spinnerModel)
        {
            spinnerModel.Spinner = FindViewById<Android.Widget.Spinner>(spinnerModel.ResourceId);
            var adapter = Android.Widget.ArrayAdapter.CreateFromResource(this, spinnerModel.OptionsArrayId, Android.Resource.Layout.SimpleSpinnerItem);
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            spinnerModel.Spinner.Adapter = adapter;
            SetSpinnerDefaultValue(spinnerModel);
            return spinnerModel.Spinner;
        }

        private void SetSpinnerDefaultValue<T>(SpinnerModel<T> spinnerModel)
        {
            // Branches on T at runtime; any type other than int or string gets no preselection.
            if (typeof(T) == typeof(int))
            {
                // Converts the boxed generic default into an int for the preference lookup.
                int defaultValue = (int)Convert.ChangeType(spinnerModel.DefaultValue, typeof(int));
                int savedValue = prefManager.GetInt(spinnerModel.SharedPrefKey, defaultValue);
                for (int i = 0; i < spinnerModel.Spinner.Count; i++)
                {
                    // Every item in the options array must be numeric text, or int.Parse throws.
                    int itemValue = int.Parse(spinnerModel.Spinner.GetItemAtPosition(i).ToString());
                    // The loop does not stop at a match, so if several items match, the last one
                    // stays selected.
                    if (itemValue == savedValue)
                    {
                        spinnerModel.Spinner.SetSelection(i);
                    }
                }
                return;
            }

            if (typeof(T) == typeof(string))
            {
                // Compared as exact text with each item's ToString().
                string savedValue = prefManager.GetString(spinnerModel.SharedPrefKey);
                for (int i = 0; i < spinnerModel.Spinner.Count; i++)
                {
                    var item = spinnerModel.Spinner.GetItemAtPosition(i);
                    if (item.ToString() == savedValue)
                    {
                        spinnerModel.Spinner.SetSelection(i);
                    }
                }
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Runs on every resume, so returning from another app prompts again, unless the prompt
            // is still open, until a correct password has been given in this instance.
            if (!isAuthed && passwordDialog?.IsShowing != true)
            {
                ShowPasswordDialog(false);
            }
        }

        public override bool OnCreateOptionsMenu(Android.Views.IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.settings_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        protected override void OnPause()
        {
            // Everything is saved on every pause, so changes persist when leaving by the up arrow,
            // logout or another app.
            prefManager.PutBool("PLAY_SOUNDS", playSoundSwitch.Checked);
            prefManager.PutBool("IS_TEST_MODE", isTestModeSwitch.Checked);
            prefManager.PutString("CONNECTION_LOG", connectionLogSpinner.SelectedItem.ToString());
            prefManager.PutBool("ALLOW_REMOTE_LOGS", remoteLoggingSwitch.Checked);
            prefManager.PutBool("NAV_BY_ADDRESS", navByAddressSwitch.Checked);
            // Spinner text is parsed back to an int, so the stored number round-trips through
            // SetSpinnerDefaultValue on the next create.
            prefManager.PutInt("POLLING_INTERVAL", int.Parse(pollingIntervalSpinner.SelectedItem.ToString()));
            prefManager.PutInt("CONNECTION_INTERVAL", int.Parse(connectionIntevalSpinner.SelectedItem.ToString()));
            prefManager.PutInt("WEB_REQUEST_TIMEOUT", int.Parse(timeoutSpinner.SelectedItem.ToString()));

            base.OnPause();
        }
        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    Finish();
                    return true;
                case Resource.Id.logout:
                    Log.LogInfo("Starting logout");
                    // The polling service is told to stop through StartService with ACTION_STOP
                    // before the app logs out.
                    Intent i = new Intent(this, typeof(PollingForegroundService));
                    i.SetAction(PollingForegroundService.ACTION_STOP);
                    StartService(i);
                    App.Logout();
                    Finish();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        private void ShowPasswordDialog(bool wrongPassword = false)
        {
            var passwordEditText = new Android.Widget.EditText(this);
            // Masks the typed characters.
            passwordEditText.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword;

            var titleView = new Android.Widget.TextView(this);
            int titleId = wrongPassword ? Resource.String.password_wrong : Resource.String.password_prompt;
            titleView.SetText(titleId);
            titleView.SetPadding(10, 10, 10, 10);
            titleView.SetTextSize(Android.Util.ComplexUnitType.Dip, 20f);
            // Centering the title is applied only above API level 22.
            if (Build.VERSION.SdkInt > BuildVersionCodes.LollipopMr1)
            {
                titleView.SetForegroundGravity(Android.Views.GravityFlags.Center);
            }

            string inputText = "";
            // The expected password comes from a string resource and is compared as an exact,
            // case-sensitive match.
            string password = Resources.GetString(Resource.String.admin_password);

            var builder = new AlertDialog.Builder(this);
            builder.SetCustomTitle(titleView);
            builder.SetView(passwordEditText);
            // Back presses and outside taps cannot dismiss the prompt, so the user has to either
            // confirm or cancel.
            builder.SetCancelable(false);
            builder.SetPositiveButton("אישור", (sender, e) =>
            {
                inputText = passwordEditText.Text;
                // A wrong entry opens a fresh prompt with the wrong-password title, replacing
                // passwordDialog, while the old one closes on its button press.
                if (inputText != password)
                {
                    Log.LogInfo("Wrong password");
                    ShowPasswordDialog(true);
                    return;
                }
                // OnResume stops prompting from here on.
                isAuthed = true;
                Log.LogInfo("Password is correct");
            });
            builder.SetNegativeButton("ביטול", (sender, e) =>
            {
                // Cancelling leaves the settings unseen by closing the screen.
                Finish();
            });
            builder.NothingSelected += (sender, e) =>
            {
                // Re-prompts with the normal title when the builder's NothingSelected event fires.
                ShowPasswordDialog(false);
            };

            // Kept in the field so OnResume can check IsShowing.
            passwordDialog = builder.Create();
            passwordDialog.Show();
        }
    }
}
