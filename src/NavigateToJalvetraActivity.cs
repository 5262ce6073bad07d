/*
 * Shows the stations from the stations_array string resource in resource order. Each station is
 * paired with coordinates from Locator.StationLocationMap and an address from
 * StationAddresses.AddressMap. Tapping a station starts navigation through a WazeNavigator with
 * both values, and the screen stays open afterwards; the up arrow closes it.
 */
using System;

using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Views;
using System.Collections.Generic;
using NavigationStarter.Navigaitor;
using NavigationStarter.Models;
using NavigationStarter.Navigators;
using System.Linq;

namespace NavigationStarter
{
    [Activity(Label = "NavigateToJalvetraActivity")]
    public class NavigateToJalvetraActivity : Activity
    {
        string[] stationNames;
        INavigator navigator;
        List<JalvetraStationModel> stations;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Log.LogInfo("activity is starting");

            SetContentView(Resource.Layout.activity_navigate_to_jalvetra);

            var toolbar = FindViewById<Android.Widget.Toolbar>(Resource.Id.toolbar);
            SetActionBar(toolbar);
            ActionBar.Title = "ניווט לשחל";
            ActionBar.SetDisplayShowHomeEnabled(true);
            ActionBar.SetDisplayHomeAsUpEnabled(true);

            navigator = new WazeNavigator();
            var listView = FindViewById<ListView>(Resource.Id.jalvetraListView);
            listView.TextFilterEnabled = true;
            listView.ItemClick += ListView_ItemClick;

            stations = new List<JalvetraStationModel>();
            stationNames = Resources.GetStringArray(Resource.Array.stations_array);
            // Each station name must be a key in both maps. The list keeps resource order, so a
            // row's position is its index in stations.
            foreach (var s in stationNames)
            {
                stations.Add(new JalvetraStationModel
                {
                    Name = s,
                    Location = Locator.StationLocationMap[s],
                    Address = StationAddresses.AddressMap[s]
                });
            }

            listView.Adapter = new ArrayAdapter<string>(this,
                Android.Resource.Layout.SimpleListItem1, stations.Select(s => s.Name).ToArray());
        }

        void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var station = stations[e.Position];
            // Unlike the hospital list, both the coordinates and the address go to the navigator.
            navigator.StartNavigation(station.Location, station.Address);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            // Handled as in the hospital list: the up arrow finishes this activity.
            if (id == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
