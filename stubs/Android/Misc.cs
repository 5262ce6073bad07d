// Stand-in for Android: the small namespaces (OS, Net, Provider, Runtime, Text, Util, Manifest, Resource)
// and the Android Support library's ContextCompat and NotificationCompat.
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using StandIn;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }

    public class Resource
    {
        public class Id
        {
            public const int Home = 16908332;
        }

        public class Layout
        {
            public const int SimpleListItem1 = 17367043;
            public const int SimpleSpinnerItem = 17367048;
            public const int SimpleSpinnerDropDownItem = 17367049;
        }
    }
}

namespace Android.OS
{
    public class Bundle { }

    public interface IBinder { }

    public enum BuildVersionCodes { LollipopMr1 = 22, O = 26, Q = 29 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always reports Q, whatever machine runs it.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
            public static string Sdk => ((int)SdkInt).ToString();
        }
    }

    public static class Process
    {
        /// <summary>
        /// Gives the process id, where Android returns the app's Linux user id.
        /// </summary>
        public static int MyUid() => Environment.ProcessId;
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;
        Uri(string text) => this.text = text;
        public static Uri Parse(string uriString) => new Uri(uriString);
        /// <summary>
        /// EscapeDataString also escapes ! ' ( ) and *, which Android's Uri.Encode leaves as they
        /// are.
        /// </summary>
        public static string Encode(string s) => System.Uri.EscapeDataString(s);
        public override string ToString() => text;
    }

    public class ConnectivityManager
    {
        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionUsageAccessSettings = "android.settings.USAGE_ACCESS_SETTINGS";

        public static class Secure
        {
            /// <summary>
            /// Only bluetooth_name has a value, the machine name; every other setting gives null.
            /// </summary>
            public static string GetString(ContentResolver resolver, string name) => name == "bluetooth_name" ? Environment.MachineName : null;
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class ResourceDesignerAttribute(string fullName) : Attribute
    {
        public string FullName { get; } = fullName;
        public bool IsApplication { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute { }
}

namespace Android.Text
{
    [Flags] public enum InputTypes { ClassText = 1, TextVariationPassword = 128 }
}

namespace Android.Util
{
    public enum ComplexUnitType { Px = 0, Dip = 1 }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) =>
            Host.Prefs("host").GetBoolean(permission, false) ? Permission.Granted : Permission.Denied;
    }
}

namespace Android.Support.V4.App
{
    public static class NotificationCompat
    {
        public const int DefaultSound = 1;

        public class Builder
        {
            readonly Notification notification = new Notification();
            public Builder(Context context, string channelId) { }
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            /// <summary>
            /// The icon and the ongoing flag are ignored.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetOngoing(bool ongoing) => this;
            public Builder SetDefaults(int defaults) { notification.Sound = (defaults & DefaultSound) != 0; return this; }
            public Notification Build() => notification;
        }
    }
}
