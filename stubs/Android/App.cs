// Stand-in for Android: Android.App (activities, services, dialogs, notifications), run by StandIn.Host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using StandIn;

namespace Android.App;

[AttributeUsage(AttributeTargets.Class)]
public class ActivityAttribute : Attribute
{
    public string Label { get; set; }
    public bool MainLauncher { get; set; }
    public string Theme { get; set; }
}

[AttributeUsage(AttributeTargets.Class)]
public class ServiceAttribute : Attribute { }

public class Application : Context
{
    public static Context Context { get; internal set; }
}

public class Activity : Context
{
    internal List<View> Views = new();
    internal List<AlertDialog> Dialogs = new();
    internal Menu Menu;

    public Intent Intent { get; set; }
    public ActionBar ActionBar { get; private set; }
    public MenuInflater MenuInflater => new MenuInflater(this);

    protected virtual void OnCreate(Bundle savedInstanceState) { }
    protected virtual void OnResume() { }
    protected virtual void OnPause() { }
    protected virtual void OnDestroy() { }
    public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
    public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

    internal void Create()
    {
        ActionBar = new ActionBar { Title = Host.Text(GetType().GetCustomAttribute<ActivityAttribute>().Label) };
        OnCreate(null);
        OnCreateOptionsMenu(Menu = new Menu());
    }
    internal void Resume() => OnResume();
    internal void Pause() => OnPause();
    internal void Destroy() => OnDestroy();

    public void SetContentView(int layoutResID) => Views = Host.Inflate(this, layoutResID);
    public View FindViewById(int id) => Views.FirstOrDefault(v => v.Id == id);
    public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
    public void SetActionBar(Toolbar toolbar) { }
    public void RunOnUiThread(Action action) => Host.Post(action);
    public void Finish() => Host.Finish(this);
    public void RequestPermissions(string[] permissions, int requestCode) => Host.RequestPermissions(this, permissions, requestCode);
    public bool ShouldShowRequestPermissionRationale(string permission) => Host.Denials(permission) == 1;
}

public enum StartCommandResult { Sticky = 1, NotSticky = 2 }
[Flags] public enum StartCommandFlags { Redelivery = 1, Retry = 2 }

public abstract class Service : Context
{
    public virtual void OnCreate() { }
    public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
    public abstract IBinder OnBind(Intent intent);
    public virtual void OnDestroy() { }
    Notification foreground;

    /// Prints the notification when it is new; starting again with the same one changes nothing on screen.
    public void StartForeground(int id, Notification notification)
    {
        if (foreground?.ToString() != notification.ToString()) Host.Print($"foreground: {notification}");
        foreground = notification;
    }

    /// <summary>
    /// The argument is ignored and nothing is printed. This stub only forgets the current
    /// notification, while Android with true also removes it from the status bar.
    /// </summary>
    public void StopForeground(bool removeNotification) => foreground = null;
    public void StopSelf() => Host.StopService(this);
}

public class ActionBar
{
    public string Title { get; set; }
    public void SetDisplayShowHomeEnabled(bool showHome) { }
    public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
}

public class Dialog
{
    internal Context Owner;
    public void Show() => (Owner as Activity)?.Dialogs.Add((AlertDialog)this);
    public bool IsShowing => (Owner as Activity)?.Dialogs.Contains(this) == true;
}

public class AlertDialog : Dialog
{
    internal string Title, Message, Positive, Negative;
    internal View CustomTitle, View;
    internal EventHandler<DialogClickEventArgs> OnPositive, OnNegative;

    public class Builder
    {
        readonly AlertDialog dialog = new AlertDialog();
        public Builder(Context context) => dialog.Owner = context;
        public event EventHandler NothingSelected { add { } remove { } }
        public Builder SetTitle(string title) { dialog.Title = title; return this; }
        public Builder SetMessage(string message) { dialog.Message = message; return this; }
        public Builder SetCustomTitle(View view) { dialog.CustomTitle = view; return this; }
        public Builder SetView(View view) { dialog.View = view; return this; }
        /// <summary>
        /// Ignored in this stub. In Android it decides whether the back key or a touch outside the
        /// dialog dismisses it.
        /// </summary>
        public Builder SetCancelable(bool cancelable) => this;
        public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.Positive = text; dialog.OnPositive = handler; return this; }
        public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.Negative = text; dialog.OnNegative = handler; return this; }
        public AlertDialog Create() => dialog;
    }
}

public class DialogClickEventArgs : EventArgs { }

public class Notification
{
    internal string Title, Text;
    internal bool Sound;
    public override string ToString() => $"{Title}: {Text}" + (Sound ? " (sound)" : "");
}

public enum NotificationImportance { Low = 2, Default = 3, High = 4 }

public class NotificationChannel
{
    public NotificationChannel(string id, string name, NotificationImportance importance) { }
}

public class NotificationManager
{
    /// <summary>
    /// Does nothing in this stub. Android registers the channel so that notifications posted with
    /// its id can be shown.
    /// </summary>
    public void CreateNotificationChannel(NotificationChannel channel) { }
    public void Notify(int id, Notification notification) => Host.Print($"notification: {notification}");
}

public enum AppOpsManagerMode { Allowed = 0, Ignored = 1 }

public class AppOpsManager
{
    public static string PermissionToOp(string permission) => permission == "android.permission.PACKAGE_USAGE_STATS" ? "android:get_usage_stats" : null;
    public AppOpsManagerMode CheckOpNoThrow(string op, int uid, string packageName) =>
        Host.Prefs("host").GetBoolean(op, false) ? AppOpsManagerMode.Allowed : AppOpsManagerMode.Ignored;
}
