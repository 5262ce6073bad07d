/*
 * Logs remotely without waiting. LogInfo and LogExecption both go through Send, with the level
 * Info or Error. Send queues the work with Task.Run and returns at once, so the caller never waits
 * on the network.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using NavigationStarter.Config;
using Newtonsoft.Json;

namespace NavigationStarter.Utils
{
    /// <summary>
    /// Sends log entries to the dispatch server while ALLOW_REMOTE_LOGS is on. Each entry is sent in the
    /// background; a failure goes to the local log and is never thrown to the caller.
    /// </summary>
    public class RemoteLogger
    {
        /// <summary>
        /// One shared instance. It holds no state, so concurrent sends do not interfere.
        /// </summary>
        public static RemoteLogger Instance { get; } = new RemoteLogger();

        public void LogInfo(string msg, string ambulanceNum, string method)
        {
            Send("Info", msg, ambulanceNum, method, null);
        }

        public void LogExecption(string msg, string ambulanceNum, Exception ex, string method)
        {
            Send("Error", msg, ambulanceNum, method, ex);
        }

        void Send(string level, string msg, string ambulanceNum, string method, Exception ex)
        {
            Task.Run(async () =>
            {
                try
                {
                    // The preference is read inside the task, when the entry is sent. An unset key
                    // counts as allowed.
                    if (!new SharedPrefManager(Application.Context).GetBool(Consts.Pref.ALLOW_REMOTE_LOGS, true))
                    {
                        return;
                    }
                    // Time is the device's local clock when the task runs, which can be later than
                    // the call. Exception is null for info entries.
                    var entry = new { Time = DateTime.Now, Level = level, AmbulanceNumber = ambulanceNum, Method = method, Message = msg, Exception = ex?.ToString() };
                    using (var client = App.CreateHttpClient())
                    {
                        var body = new StringContent(JsonConvert.SerializeObject(entry), Encoding.UTF8, "application/json");
                        (await client.PostAsync("api/logs", body)).EnsureSuccessStatusCode();
                    }
                }
                catch (Exception e)
                {
                    // Catches refused requests, raised by EnsureSuccessStatusCode, as well as
                    // network errors. Only the message is kept, and the entry is dropped.
                    Log.LogError("Remote log not sent: " + e.Message);
                }
            });
        }
    }
}
