using Xamarin.Essentials;

namespace NavigationStarter.EventManager
{
    /// <summary>
    /// A call that dispatch sent to an ambulance.
    /// </summary>
    public class AmbulanceCall
    {
        public int Id { get; set; }
        public string AmbulanceNumber { get; set; }
        public string PatientName { get; set; }
        public string Address { get; set; }
        public string StartDateTime { get; set; }
        public Location Location { get; set; }
    }
}
