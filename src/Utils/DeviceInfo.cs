using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Provider;
using NavigationStarter.Config;

namespace NavigationStarter.Utils
{
    public static class DeviceInfo
    {
        /// <summary>
        /// The id of this installation, sent with the login; made and saved on first use when create is set.
        /// </summary>
        public static string GetDeviceUID(Context context, bool create)
        {
            var prefManager = new SharedPrefManager(context);
            var uid = prefManager.GetString(Consts.PREF_UID);
            if (uid == null && create)
            {
                uid = Guid.NewGuid().ToString();
                prefManager.PutString(Consts.PREF_UID, uid);
            }
            return uid;
        }

        /// <summary>
        /// The name that the user gave the device, which is its Bluetooth name.
        /// </summary>
        public static string GetDeviceName()
        {
            return Settings.Secure.GetString(Application.Context.ContentResolver, Consts.CONTENT_RESOLVER_BLUETOOTH_NAME);
        }

        /// <summary>
        /// The first IPv4 address of a network interface that is up, loopback aside.
        /// </summary>
        public static string GetIpAddress(Context context)
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(a => a.Address)
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork)?.ToString();
        }

        /// <summary>
        /// Whether the dispatch server answers within the request timeout. The request runs on a pool
        /// thread, so the UI thread may call this.
        /// </summary>
        public static bool HasInternetAccess(Context context)
        {
            return Task.Run(async () =>
            {
                try
                {
                    using (var client = App.CreateHttpClient())
                    {
                        return (await client.GetAsync("api/ping")).IsSuccessStatusCode;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }).Result;
        }
    }
}
