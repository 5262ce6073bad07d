// Stand-in for Android: Android.Content (contexts, intents, receivers, preferences, packages, resources).
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using System.Text.Json;
using StandIn;

namespace Android.Content
{
    public class Context
    {
        public const string NotificationService = "notification";
        public const string AppOpsService = "appops";

        public Resources Resources { get; } = new Resources();
        public string PackageName => Host.Manifest.Attribute("package").Value;
        public PackageManager PackageManager { get; } = new PackageManager();
        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public string GetString(int resId) => Resources.GetString(resId);
        /// <summary>
        /// The mode argument is ignored here.
        /// </summary>
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => Host.Prefs(name);
        public void StartActivity(Intent intent) => Host.StartActivity(intent);
        public void StartService(Intent service) => Host.StartService(service);
        /// <summary>
        /// Same as StartService; unlike Android, no call to StartForeground is required afterwards.
        /// </summary>
        public void StartForegroundService(Intent service) => Host.StartService(service);
        public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => Host.RegisterReceiver(receiver, filter);
        public void UnregisterReceiver(BroadcastReceiver receiver) => Host.UnregisterReceiver(receiver);
        /// <summary>
        /// Names other than the notification service give a fresh AppOpsManager, where Android
        /// gives null for an unknown name.
        /// </summary>
        public object GetSystemService(string name) => name == NotificationService ? new NotificationManager() : new AppOpsManager();
    }

    public class ContentResolver { }

    public enum FileCreationMode { Private = 0 }

    [Flags] public enum ActivityFlags { NewTask = 0x10000000 }

    public class Intent
    {
        readonly Dictionary<string, string> extras = new();
        public const string ActionView = "android.intent.action.VIEW";
        internal Type Component;

        public Intent(Context packageContext, Type type) => Component = type;
        public Intent(string action) => Action = action;
        public Intent(string action, Android.Net.Uri uri) : this(action) => Data = uri;

        public string Action { get; set; }
        public Android.Net.Uri Data { get; }
        public ActivityFlags Flags { get; private set; }

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public string GetStringExtra(string name) => extras.GetValueOrDefault(name);
    }

    public class IntentFilter
    {
        public IntentFilter(string action) => Action = action;
        internal string Action;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BroadcastReceiverAttribute : Attribute { }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        void Apply();
    }

    /// Kept as a JSON file of strings in the host's data folder; each edit is written at once.
    class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        readonly string file;
        readonly Dictionary<string, string> values;

        public SharedPreferences(string file)
        {
            this.file = file;
            values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
        }

        string Get(string key) { lock (values) return values.GetValueOrDefault(key); }
        public string GetString(string key, string defValue) => Get(key) ?? defValue;
        public bool GetBoolean(string key, bool defValue) => Get(key) is string v ? bool.Parse(v) : defValue;
        public int GetInt(string key, int defValue) => Get(key) is string v ? int.Parse(v) : defValue;
        /// <summary>
        /// Edit returns this same object, so each Put writes the file at once and Apply does
        /// nothing, where Android holds edits until Apply or Commit.
        /// </summary>
        public ISharedPreferencesEditor Edit() => this;
        public ISharedPreferencesEditor PutBoolean(string key, bool value) => PutString(key, value.ToString());
        public ISharedPreferencesEditor PutInt(string key, int value) => PutString(key, value.ToString());

        public ISharedPreferencesEditor PutString(string key, string value)
        {
            lock (values)
            {
                if (value == null) values.Remove(key); else values[key] = value;
                File.WriteAllText(file, JsonSerializer.Serialize(values));
            }
            return this;
        }

        public void Apply() { }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    public class PackageInfo
    {
        public string VersionName { get; internal set; }
    }

    public class PackageManager
    {
        /// <summary>
        /// Both arguments are ignored, and the app's own manifest version is returned for any
        /// package name, where Android throws for an unknown one.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags) =>
            new PackageInfo { VersionName = Host.Manifest.Attribute(Host.AndroidNs + "versionName")?.Value };
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public string GetString(int id) => (string)Host.Value(id);
        public string[] GetStringArray(int id) => (string[])Host.Value(id);
    }
}
