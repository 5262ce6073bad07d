using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using NavigationStarter.Config;
using NavigationStarter.Models;
using NavigationStarter.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NavigationStarter
{
    /// <summary>
    /// The app's session with the dispatch server and the device state that the screens ask about.
    /// </summary>
    public static class App
    {
        /// <summary>
        /// Logs in at the dispatch server. On success the token and the ambulance number are saved and
        /// true is returned; a refused login gives false, and any other failure throws.
        /// </summary>
        public static async Task<bool> Login(Context context, AR_LoginTablet login)
        {
            using (var client = CreateHttpClient())
            {
                var body = new StringContent(JsonConvert.SerializeObject(login), Encoding.UTF8, "application/json");
                var response = await client.PostAsync("api/login", body);
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    return false;
                }
                response.EnsureSuccessStatusCode();

                var answer = JObject.Parse(await response.Content.ReadAsStringAsync());
                var prefManager = new SharedPrefManager(context);
                prefManager.PutString(Consts.Pref.TOKEN, (string)answer["token"]);
                prefManager.PutString(Consts.PREF_AMBULANCE_NUM, (string)answer["ambulanceNumber"]);
                return true;
            }
        }

        public static void Logout()
        {
            var prefManager = new SharedPrefManager(Application.Context);
            prefManager.PutString(Consts.Pref.TOKEN, null);
            prefManager.PutString(Consts.PREF_AMBULANCE_NUM, null);
        }

        public static string GetAmbulnaceNum()
        {
            return new SharedPrefManager(Application.Context).GetString(Consts.PREF_AMBULANCE_NUM);
        }

        public static bool IsTestMode(Context context)
        {
            return new SharedPrefManager(context).GetBool(Consts.Pref.IS_TEST_MODE, false);
        }

        public static string GetVersionNumber(Context context)
        {
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
        }

        /// <summary>
        /// Special permissions, such as usage access, are granted by the user in the system settings and
        /// checked through AppOpsManager rather than as runtime permissions.
        /// </summary>
        public static bool IsSpecialPermissionGranted(Context context, string permission)
        {
            var appOps = (AppOpsManager)context.GetSystemService(Context.AppOpsService);
            var mode = appOps.CheckOpNoThrow(AppOpsManager.PermissionToOp(permission), Android.OS.Process.MyUid(), context.PackageName);
            return mode == AppOpsManagerMode.Allowed;
        }

        /// <summary>
        /// A client for the dispatch server at server_url, with the saved token in the authorization
        /// header and WEB_REQUEST_TIMEOUT seconds as its timeout.
        /// </summary>
        internal static HttpClient CreateHttpClient()
        {
            var prefManager = new SharedPrefManager(Application.Context);
            var client = new HttpClient
            {
                BaseAddress = new Uri(Application.Context.GetString(Resource.String.server_url)),
                Timeout = TimeSpan.FromSeconds(prefManager.GetInt(Consts.Pref.WEB_REQUEST_TIMEOUT, 30))
            };
            var token = prefManager.GetString(Consts.Pref.TOKEN);
            if (token != null)
            {
                client.DefaultRequestHeaders.Add(Consts.HTTPHeaders.AUTH, token);
            }
            return client;
        }
    }
}
