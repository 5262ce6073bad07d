using System;
using Android.Content;

namespace NavigationStarter.Services
{
    /// <summary>
    /// Hears the connectivity broadcast and tells the screen that registered it.
    /// </summary>
    [BroadcastReceiver]
    public class NetworkStatusBroadcastReceiver : BroadcastReceiver
    {
        public event EventHandler ConnectionStatusChanged;

        public override void OnReceive(Context context, Intent intent)
        {
            ConnectionStatusChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
