// Stand-in for Android: the in-process host that a phone would be. It runs the UI thread, the activity back
// stack and its lifecycle calls, services, broadcast receivers, permissions, shared preferences kept in a data
// folder, and the app's resources read by name, and it prints what the user would see.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace StandIn;

public static class Host
{
    internal const string AndroidNs = "{http://schemas.android.com/apk/res/android}";
    static readonly BlockingCollection<Action> queue = new();
    static readonly Dictionary<string, SharedPreferences> prefs = new();
    static readonly Dictionary<Type, Service> services = new();
    static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> receivers = new();
    static readonly Dictionary<int, string> names = new();
    static readonly Dictionary<string, int> ids = new();
    static readonly Dictionary<string, object> values = new();
    static Thread ui;
    static int pending, operations;
    static long lastWork;
    static TextWriter output;
    static string dataDir;
    static Activity resumed;
    internal static readonly List<Activity> Stack = new();
    internal static bool Away;
    internal static XElement Manifest;
    internal static Activity Top => Stack.LastOrDefault();
    static string ResourceDir => Path.Combine(AppContext.BaseDirectory, "Resources");

    /// Forgets any earlier run (activities, services, receivers) and starts the app's launcher activity.
    public static void Start(Assembly app, string data, TextWriter writer)
    {
        if (ui == null)
        {
            ui = new Thread(Loop) { IsBackground = true };
            ui.Start();
        }
        Invoke(() =>
        {
            foreach (var service in services.Values) service.OnDestroy();
            services.Clear(); receivers.Clear(); Stack.Clear(); prefs.Clear();
            resumed = null; Away = false;
        });
        output = writer;
        dataDir = Path.GetFullPath(data);
        Directory.CreateDirectory(dataDir);
        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        Manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml")).Root;
        LoadResources(app);
        Application.Context = new Application();
        StartActivity(new Intent(Application.Context, app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)));
    }

    static void Loop()
    {
        SynchronizationContext.SetSynchronizationContext(new Looper());
        foreach (var work in queue.GetConsumingEnumerable())
        {
            // An exception from queued work is printed as a crash and the loop goes on, where
            // Android would end the app's process.
            try { work(); }
            catch (Exception e) { Print("crash: " + e); }
            lastWork = Environment.TickCount64;
            Interlocked.Decrement(ref pending);
        }
    }

    class Looper : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => Host.Post(() => d(state));
        public override void OperationStarted() => Interlocked.Increment(ref operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref operations);
    }

    public static void Post(Action work)
    {
        Interlocked.Increment(ref pending);
        queue.Add(work);
    }

    public static void Invoke(Action work)
    {
        if (Thread.CurrentThread == ui) { work(); return; }
        using var done = new ManualResetEventSlim();
        Post(() => { try { work(); } finally { done.Set(); } });
        done.Wait();
    }

    /// Waits until the UI thread has had nothing to do for a moment and no async handler is still running.
    public static void Settle()
    {
        var end = Environment.TickCount64 + 15000;
        while ((pending > 0 || operations > 0 || Environment.TickCount64 - lastWork < 300) && Environment.TickCount64 < end)
            Thread.Sleep(20);
    }

    internal static void Print(string line)
    {
        lock (output) output.WriteLine(line);
    }

    internal static void StartActivity(Intent intent) => Post(() =>
    {
        // An implicit intent is never resolved: it is printed and the app is marked away, where
        // Android would start a matching activity or throw ActivityNotFoundException.
        if (intent.Component == null)
        {
            var uri = intent.Data?.ToString();
            var decoded = uri == null ? null : Uri.UnescapeDataString(uri);
            Print($"open: {intent.Action} {uri}" + (decoded != uri ? $"  ({decoded})" : ""));
            // Opening the usage-access settings grants it, as the user's switch there would.
            if (intent.Action == Settings.ActionUsageAccessSettings) Prefs("host").PutBoolean("android:get_usage_stats", true);
            Pause();
            Away = true;
            return;
        }
        var activity = (Activity)Activator.CreateInstance(intent.Component);
        activity.Intent = intent;
        Pause();
        Away = false;
        Stack.Add(activity);
        activity.Create();
        Resume();
    });

    internal static void Finish(Activity activity) => Post(() =>
    {
        if (!Stack.Remove(activity)) return;
        if (activity == resumed) Pause();
        activity.Destroy();
        Resume();
    });

    internal static void Back()
    {
        if (!Away)
        {
            Top?.Finish();
            return;
        }
        Away = false;
        Resume();
    }

    static void Pause()
    {
        resumed?.Pause();
        resumed = null;
    }

    static void Resume()
    {
        if (Away || resumed != null || Top == null) return;
        resumed = Top;
        resumed.Resume();
    }

    internal static void StartService(Intent intent) => Post(() =>
    {
        if (!services.TryGetValue(intent.Component, out var service))
        {
            services[intent.Component] = service = (Service)Activator.CreateInstance(intent.Component);
            service.OnCreate();
        }
        // Android passes a new start id on each start; here the flags and start id are always
        // zero.
        service.OnStartCommand(intent, 0, 0);
    });

    internal static void StopService(Service service) => Post(() =>
    {
        if (services.GetValueOrDefault(service.GetType()) != service) return;
        services.Remove(service.GetType());
        service.OnDestroy();
    });

    internal static void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
    {
        // Every registration gets the immediate replay below, whatever its action, while Android
        // replays only sticky broadcasts.
        receivers.Add((receiver, filter));
        // The connectivity broadcast is sticky: a receiver registered for it hears the current state at once.
        Post(() => receiver.OnReceive(Application.Context, new Intent(filter.Action)));
    }

    internal static void Broadcast(string action) => Post(() =>
    {
        foreach (var (receiver, filter) in receivers.ToList())
            if (filter.Action == action) receiver.OnReceive(Application.Context, new Intent(action));
    });

    /// <summary>
    /// Removing a receiver that was never registered does nothing here; Android throws
    /// IllegalArgumentException.
    /// </summary>
    internal static void UnregisterReceiver(BroadcastReceiver receiver) => receivers.RemoveAll(r => r.Receiver == receiver);

    /// The system's request screen covers the activity until it answers; the activity then resumes. As on Android
    /// 11, a permission denied twice is not asked for again, and the answer comes at once.
    internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode) => Post(() =>
    {
        var host = Prefs("host");
        void Answer(bool allow)
        {
            foreach (var permission in permissions)
                if (allow) host.PutBoolean(permission, true);
                else host.PutInt("denials:" + permission, Denials(permission) + 1);
            activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(_ => allow ? Permission.Granted : Permission.Denied).ToArray());
            Resume();
        }
        Pause();
        if (permissions.All(permission => Denials(permission) >= 2)) Answer(false);
        else new AlertDialog.Builder(activity)
            .SetTitle($"Allow {activity.PackageName} to use {string.Join(", ", permissions)}?")
            .SetPositiveButton("Allow", (s, e) => Answer(true))
            .SetNegativeButton("Deny", (s, e) => Answer(false))
            .Create().Show();
    });

    internal static int Denials(string permission) => Prefs("host").GetInt("denials:" + permission, 0);

    internal static SharedPreferences Prefs(string name)
    {
        lock (prefs)
        {
            if (!prefs.TryGetValue(name, out var found))
                prefs[name] = found = new SharedPreferences(Path.Combine(dataDir, name + ".json"));
            return found;
        }
    }

    static void LoadResources(Assembly app)
    {
        names.Clear(); ids.Clear(); values.Clear();
        var designer = app.GetType(app.GetCustomAttribute<ResourceDesignerAttribute>().FullName);
        foreach (var kind in designer.GetNestedTypes())
            foreach (var field in kind.GetFields())
            {
                var id = (int)field.GetValue(null);
                names[id] = field.Name;
                ids[kind.Name.ToLowerInvariant() + "/" + field.Name] = id;
            }
        foreach (var file in Directory.GetFiles(Path.Combine(ResourceDir, "values"), "*.xml"))
            foreach (var e in XDocument.Load(file).Root.Elements())
                values[(string)e.Attribute("name")] = e.Name == "string-array" ? e.Elements("item").Select(i => i.Value).ToArray() : e.Value;
    }

    internal static string Name(int id) => id == Android.Resource.Id.Home ? "home" : names.GetValueOrDefault(id);
    internal static object Value(int id) => values[names[id]];
    internal static string Text(string value) => value != null && value.StartsWith("@string/") ? (string)values[value.Substring(8)] : value;
    static int Id(string reference) => ids[reference.TrimStart('@', '+')];

    internal static List<View> Inflate(Context context, int layout)
    {
        var views = new List<View>();
        foreach (var e in XDocument.Load(Path.Combine(ResourceDir, "layout", names[layout] + ".xml")).Root.DescendantsAndSelf())
        {
            var id = (string)e.Attribute(AndroidNs + "id");
            if (id == null) continue;
            // Only elements carrying an android:id become views, and an unknown tag becomes a
            // plain View; Android's inflater builds every element and fails on an unknown class.
            var type = typeof(View).Assembly.GetType("Android.Widget." + e.Name.LocalName) ?? typeof(View);
            var view = (View)Activator.CreateInstance(type, context);
            view.Id = Id(id);
            if (view is TextView text) text.Text = Text((string)e.Attribute(AndroidNs + "text"));
            if (view is ImageView image && e.Attribute(AndroidNs + "src") is XAttribute src) image.Resource = Id(src.Value);
            view.Visibility = (string)e.Attribute(AndroidNs + "visibility") switch
            {
                "invisible" => ViewStates.Invisible,
                "gone" => ViewStates.Gone,
                _ => ViewStates.Visible
            };
            views.Add(view);
        }
        return views;
    }

    internal static IEnumerable<MenuItem> InflateMenu(int menu) =>
        XDocument.Load(Path.Combine(ResourceDir, "menu", names[menu] + ".xml")).Root.Elements("item")
            .Select(e => new MenuItem { ItemId = Id((string)e.Attribute(AndroidNs + "id")) }).ToList();
}
