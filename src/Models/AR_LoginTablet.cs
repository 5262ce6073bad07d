namespace NavigationStarter.Models
{
    /// <summary>
    /// The credentials that a tablet logs in with, and the id of the device that sends them.
    /// </summary>
    public class AR_LoginTablet
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string AndroidNum { get; set; }
    }
}
