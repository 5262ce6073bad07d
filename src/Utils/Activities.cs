using Android.Content;
using NavigationStarter.EventManager;
using Newtonsoft.Json;

namespace NavigationStarter.Utils
{
    public static class Activities
    {
        /// <summary>
        /// Opens the call screen with the call as JSON in its "call" extra; NewTask lets a service start it too.
        /// </summary>
        public static Intent CreateNewAmbulanceIntent(Context context, AmbulanceCall call)
        {
            return new Intent(context, typeof(NewAmbulanceCallActivity))
                .PutExtra("call", JsonConvert.SerializeObject(call))
                .AddFlags(ActivityFlags.NewTask);
        }
    }
}
