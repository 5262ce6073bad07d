using Android.Content;

namespace NavigationStarter.Utils
{
    /// <summary>
    /// The app's shared preferences. An unset key gives the default passed in, or null for a string;
    /// putting a null string removes the key.
    /// </summary>
    public class SharedPrefManager
    {
        const string PREFS_NAME = "NavigationStarter";
        readonly ISharedPreferences prefs;

        public SharedPrefManager(Context context)
        {
            prefs = context.GetSharedPreferences(PREFS_NAME, FileCreationMode.Private);
        }

        public string GetString(string key) => prefs.GetString(key, null);

        public bool GetBool(string key, bool defValue) => prefs.GetBoolean(key, defValue);

        public int GetInt(string key, int defValue) => prefs.GetInt(key, defValue);

        public void PutString(string key, string value) => prefs.Edit().PutString(key, value).Apply();

        public void PutBool(string key, bool value) => prefs.Edit().PutBoolean(key, value).Apply();

        public void PutInt(string key, int value) => prefs.Edit().PutInt(key, value).Apply();
    }
}
