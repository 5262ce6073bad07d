using System.Collections.Generic;

namespace NavigationStarter
{
    /// <summary>
    /// Street addresses of the stations in stations_array; sample data, to be replaced with the real ones.
    /// </summary>
    public static class StationAddresses
    {
        public static readonly Dictionary<string, string> AddressMap = new Dictionary<string, string>
        {
            ["תחנה מרכזית"] = "אבן גבירול 1, תל אביב",
            ["תחנה צפונית"] = "דרך נמיר 100, תל אביב",
            ["תחנה דרומית"] = "שדרות ירושלים 50, יפו",
        };
    }
}
