/*
 * Shows one ambulance call, received as JSON in the "call" intent extra, and hands it to a
 * WazeNavigator. The start button reads the NAV_BY_ADDRESS preference to decide whether
 * coordinates go along with the address. If starting fails, it falls back to opening the navigator
 * with no destination. Both buttons close the screen afterwards, so it is shown once per call.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Newtonsoft.Json;
using NavigationStarter.EventManager;
using NavigationStarter.Navigaitor;
using NavigationStarter.Navigators;
using NavigationStarter.Utils;

namespace NavigationStarter
{
    [Activity(Label = "הזנקה חדשה" , Theme = "@style/AppTheme")]
    public class NewAmbulanceCallActivity : Activity
    {
        /// <summary>
        /// Assigned in OnCreate before either click handler is attached, so both handlers can use
        /// it without a null check.
        /// </summary>
        private INavigator navigator;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Log.LogInfo("Activity is starting");
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.new_ambulnace_call);

            Android.Widget.Toolbar toolbar = (Android.Widget.Toolbar)FindViewById(Resource.Id.navigator_toolbar);
            SetActionBar(toolbar);
            ActionBar.Title = "הזנקה חדשה";
            ActionBar.SetDisplayShowHomeEnabled(true);
            ActionBar.SetDisplayHomeAsUpEnabled(true);

            navigator = new WazeNavigator();

            // The fields read below assume the extra holds a serialized AmbulanceCall.
            AmbulanceCall ambCall = JsonConvert.DeserializeObject<AmbulanceCall>(Intent.GetStringExtra("call"));

            TextView AmbulanceNumberView = FindViewById<TextView>(Resource.Id.textViewAmbulanceNumber);
            TextView PatientNameView = FindViewById<TextView>(Resource.Id.textViewPatientName);
            TextView EventLocationView = FindViewById<TextView>(Resource.Id.textViewEventLocation);
            TextView EventIdView = FindViewById<TextView>(Resource.Id.textViewEventId);
            TextView EventStartTimeView = FindViewById<Android.Widget.TextView>(Resource.Id.textViewEventStartTime);

            AmbulanceNumberView.Text = ambCall.AmbulanceNumber;
            PatientNameView.Text = ambCall.PatientName;
            EventLocationView.Text = ambCall.Address;
            // Only the event id gets a label prefix; the other values are shown as they arrive.
            EventIdView.Text = $"מספר אירוע: {ambCall.Id}";
            EventStartTimeView.Text = ambCall.StartDateTime;

            Android.Widget.Button startNavigationBtn = FindViewById<Android.Widget.Button>(Resource.Id.buttonStartNavigation);
            startNavigationBtn.Click += (sender, e) =>
            {
                try
                {
                    // Defaults to true, so unless the settings screen's switch was turned off,
                    // navigation goes by address alone.
                    bool useAddress = new SharedPrefManager(Android.App.Application.Context).GetBool("NAV_BY_ADDRESS", true);
                    // Example: with NAV_BY_ADDRESS false, destination becomes ambCall.Location and
                    // the address is still passed alongside it; with true, destination is null.
                    var destination = useAddress ? null : ambCall.Location;
                    navigator.StartNavigation(destination, ambCall.Address);
                    this.Finish();
                }
                catch (Exception ex)
                {
                    // Reports the innermost exception's message together with the ambulance number
                    // before falling back.
                    RemoteLogger.Instance.LogExecption(ex.GetBaseException().Message, App.GetAmbulnaceNum(), ex, "OnCreate");
                    // Same call as the map button, so the user still lands in the navigation app,
                    // just without a preset destination.
                    navigator.StartNavigation();
                    this.Finish();
                }
            };
            Android.Widget.Button openOnmapBtn = FindViewById<Android.Widget.Button>(Resource.Id.buttonOpenOnMap);
            openOnmapBtn.Click += (sender, e) =>
            {
                navigator.StartNavigation();
                this.Finish();
            };

            Log.LogInfo("Activity has started");
        }
        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            int id = item.ItemId;
            // Handles the up arrow enabled in OnCreate by simply closing the screen.
            if (id == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
