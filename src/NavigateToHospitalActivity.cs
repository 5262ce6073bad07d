/*
 * Lists the hospitals from the hospitals_array string resource in name order. Tapping one starts
 * navigation through a WazeNavigator to a text address made of a fixed Hebrew prefix and the
 * hospital name, then closes the screen. Each hospital also gets coordinates from
 * Locator.HospitalCoordMap, and the action-bar up arrow closes the screen.
 */
using System;

using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using NavigationStarter.Navigaitor;
using System.Collections.Generic;
using Xamarin.Essentials;
using NavigationStarter.Models;
using NavigationStarter.Utils;
using NavigationStarter.Navigators;
using Android.Content;
using System.Text;
using System.Linq;

namespace NavigationStarter
{
    [Activity(Label = "NavigateToHospitalActivity")]
    public class NavigateToHospitalActivity : Activity
    {
        string[] hospitalNames;
        List<Hospital> hospitals;
        INavigator navigator;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Log.LogInfo("activity is starting");

            SetContentView(Resource.Layout.activity_navigate_to_hospital);
            
            var toolbar = FindViewById<Android.Widget.Toolbar>(Resource.Id.toolbar);
            SetActionBar(toolbar);
            ActionBar.Title = "ניווט לבית חולים";
            ActionBar.SetDisplayShowHomeEnabled(true);
            ActionBar.SetDisplayHomeAsUpEnabled(true);

            navigator = new WazeNavigator();
            var listView = FindViewById<ListView>(Resource.Id.hospitalsListView);
            listView.TextFilterEnabled = true;
            listView.ItemClick += ListView_ItemClick;

            // Every name in the resource must be a key of Locator.HospitalCoordMap, since each one
            // is looked up directly while the list is built.
            hospitalNames = Resources.GetStringArray(Resource.Array.hospitals_array);
            hospitals = new List<Hospital>();

            foreach(var h in hospitalNames)
            {
                hospitals.Add(new Hospital
                {
                    Name = h,
                    Location = Locator.HospitalCoordMap[h]
                });
            }

            // The adapter is built from this sorted list, so a row's position is also its index in
            // hospitals. OrderBy compares the names with the current culture's string rules.
            hospitals = SortHospitalsByName(hospitals);

            listView.Adapter = new ArrayAdapter<string>(this,
                Android.Resource.Layout.SimpleListItem1, hospitals.Select(h => h.Name).ToArray());
        }

        List<Hospital> SortHospitalsByName(List<Hospital> hospitals)
        {
            return hospitals.OrderBy(h => h.Name).ToList();
        }

        void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            Log.LogInfo($"Hospital in position {e.Position} clicked. Hospital name: {hospitals[e.Position].Name}");
            var name = hospitals[e.Position].Name;
            StringBuilder addressBuilder = new StringBuilder();
            addressBuilder.Append("בית חולים ").Append(name);
            // Location is passed as null, so the navigator gets only the address text. For
            // example, a row named X yields the prefix, a space, then X.
            navigator.StartNavigation(location: null, address: addressBuilder.ToString());
            // The list closes right after navigation starts, unlike the station list, which stays
            // open.
            Finish();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            // The action-bar up arrow arrives as Android.Resource.Id.Home and simply finishes this
            // activity.
            if(id == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
