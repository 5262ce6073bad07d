using System.Text.Json;
using Android.App;
using Device;
using Microsoft.AspNetCore.Builder;
using NavigationStarter.Utils;
using Server;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace NavigationStarter.Tests;

/// The app on the console device, with the server stand-in on this machine serving the test's own data.
public abstract class AppTest : IDisposable
{
    protected static readonly Call Call101 = new(5001, "101", "ישראל ישראלי", "דיזנגוף 50, תל אביב", "2026-12-14 08:15", new(32.0776, 34.7743));
    readonly string dir = Directory.CreateTempSubdirectory("navigation-starter-").FullName;
    readonly StringWriter output = new();
    WebApplication server;
    Phone phone;

    protected SharedPrefManager Prefs => new(Application.Context);

    /// Writes the server's data (two crews and the given calls) and starts the server if it is not running.
    protected void Serve(params Call[] calls)
    {
        var users = new List<User> { new("crew1", "1111", "101"), new("crew2", "2222", "202") };
        File.WriteAllText(Path.Combine(dir, "data.json"), JsonSerializer.Serialize(new Data(users, calls.ToList()), JsonSerializerOptions.Web));
        if (server != null) return;
        server = DispatchServer.Build(["--data", Path.Combine(dir, "data.json")]);
        server.StartAsync().Wait();
    }

    protected void StopServer()
    {
        server.StopAsync().Wait();
        server = null;
    }

    protected string StartPhone()
    {
        phone = new Phone(output, Path.Combine(dir, "phone"));
        return Printed(0);
    }

    /// Runs the commands and returns what the device printed meanwhile.
    protected string Run(params string[] commands)
    {
        var start = Printed(0).Length;
        foreach (var command in commands) phone.Execute(command);
        return Printed(start);
    }

    string Printed(int start)
    {
        lock (output) return output.ToString()[start..];
    }

    /// From a new phone to the main screen of a crew logged in; the usage-access dialog is left open.
    protected string LogIn(string password = "1111")
    {
        StartPhone();
        return Run("ok", "type usernameEditText crew1", "type passwordEditText " + password, "tap loginBtn");
    }

    public void Dispose() => server?.StopAsync().Wait();
}
