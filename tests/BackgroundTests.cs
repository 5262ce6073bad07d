/*
 * Drives the app's background behaviour through the phone: polling that opens a newly served call,
 * and the connection log under each logging mode. The first two tests read log files under the
 * test's base directory from an offset taken before they act, so lines from earlier runs are not
 * counted. The last test calls NetworkMonitorService.ShouldLog directly over a table of cases.
 */
using NavigationStarter.Config;
using NavigationStarter.Services;
using Modes = NavigationStarter.Config.Consts.ConnectionLogModes;

namespace NavigationStarter.Tests;

public class BackgroundTests : AppTest
{
    [Fact]
    public void PolledNewCallOpensOnceWithNotification()
    {
        Serve();
        LogIn();
        // A short polling interval is stored before the app goes to the background, so polls
        // happen within the waits below.
        Prefs.PutInt(Consts.Pref.POLLING_INTERVAL, 1);
        Assert.Contains("open: android.settings.USAGE_ACCESS_SETTINGS", Run("ok"));
        Assert.Contains("foreground: NavigationStarter: ממתין להזנקה", Run("back"));
        var log = Path.Combine(AppContext.BaseDirectory, "logs", "app.log");
        // Only log text written after this offset is checked, since the same file can already hold
        // entries.
        var start = File.ReadAllText(log).Length;
        Run("network", "wait 0.5");
        // Splitting on the phrase and skipping the first piece counts its occurrences: one network
        // event must give exactly one status-change entry.
        Assert.Single(File.ReadAllText(log)[start..].Split("connection status changed").Skip(1));

        // Serve rewrites the data file and leaves the running server as it is, so the call reaches
        // the next poll.
        Serve(Call101);
        var shown = Run("wait 2");
        var later = Run("wait 2");

        Assert.Contains("notification: הזנקה חדשה: דיזנגוף 50, תל אביב", shown);
        Assert.Contains("== הזנקה חדשה (NewAmbulanceCallActivity)", shown);
        // The second wait must show no notification, so the same call is not announced twice.
        Assert.DoesNotContain("notification:", later);
    }

    [Fact]
    public void StatusChangedModeLogsEachChangeOfTheConnection()
    {
        var log = Path.Combine(AppContext.BaseDirectory, "logs", "connection.log");
        // The log may not exist yet, in which case the offset is 0.
        var start = File.Exists(log) ? new FileInfo(log).Length : 0;
        Serve();
        StartPhone();
        Prefs.PutString(Consts.Pref.CONNECTION_LOG, Modes.STATUS_CHANGED);
        Prefs.PutInt(Consts.Pref.CONNECTION_INTERVAL, 1);

        Run("ok", "type usernameEditText crew1", "type passwordEditText 1111", "tap loginBtn", "wait 2.5");
        // Stopping the server turns the connection from connected to not connected; in this mode
        // each state must appear once across both waits, not once per check.
        StopServer();
        Run("wait 2.5");

        var text = File.ReadAllText(log)[(int)start..];
        Assert.Single(text.Split("\"Connected to the server\"").Skip(1));
        Assert.Single(text.Split("\"No connection to the server\"").Skip(1));
    }

    /// <summary>
    /// The rows give each mode one case that logs and one that does not: ALL logs even a failed
    /// unchanged check, NONE stays silent even on a change, and STATUS_CHANGED follows the changed
    /// flag alone.
    /// </summary>
    [Fact]
    public void EachConnectionLogModeLogsItsChecks()
    {
        (string Mode, bool Connected, bool Changed, bool Logged)[] cases =
        [
            (Modes.ALL, false, false, true), (Modes.NONE, true, true, false),
            (Modes.SUCCESS_ONLY, true, false, true), (Modes.SUCCESS_ONLY, false, true, false),
            (Modes.FAILURE_ONLY, false, false, true), (Modes.FAILURE_ONLY, true, true, false),
            (Modes.STATUS_CHANGED, true, true, true), (Modes.STATUS_CHANGED, false, false, false),
        ];
        // The failure message names the row's mode, connected and changed values.
        foreach (var (mode, connected, changed, logged) in cases)
            Assert.True(NetworkMonitorService.ShouldLog(mode, connected, changed) == logged, $"{mode} {connected} {changed}");
    }
}
