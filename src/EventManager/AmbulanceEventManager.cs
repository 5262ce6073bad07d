using System;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace NavigationStarter.EventManager
{
    /// <summary>
    /// Asks the dispatch server about the calls of one ambulance.
    /// </summary>
    public class AmbulanceEventManager
    {
        readonly string ambulanceNumber;

        public AmbulanceEventManager(string ambulanceNumber)
        {
            this.ambulanceNumber = ambulanceNumber;
        }

        /// <summary>
        /// The ambulance's latest call, or null when it has none; a failed request throws.
        /// </summary>
        public async Task<AmbulanceCall> GetLatestCall()
        {
            using (var client = App.CreateHttpClient())
            {
                var response = await client.GetAsync("api/calls/latest?ambulanceNumber=" + Uri.EscapeDataString(ambulanceNumber));
                if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    return null;
                }
                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<AmbulanceCall>(await response.Content.ReadAsStringAsync());
            }
        }
    }
}
