/*
 * Checks how a call is fetched on request and handed to Waze, and the toasts shown when there is
 * no call or the server cannot be reached. Waze links are compared against the call's address
 * escaped as a data string.
 */
using NavigationStarter.Config;

namespace NavigationStarter.Tests;

public class CallTests : AppTest
{
    static readonly string Address = Uri.EscapeDataString(Call101.Address);

    [Fact]
    public void AskedCallIsShownAndHandedToWaze()
    {
        Serve(Call101);
        LogIn();

        var shown = Run("tap askForNewAddrBtn", "wait 1");

        Assert.Contains("== הזנקה חדשה (NewAmbulanceCallActivity)", shown);
        Assert.Contains("textViewPatientName: TextView \"ישראל ישראלי\"", shown);
        Assert.Contains("textViewEventId: TextView \"מספר אירוע: 5001\"", shown);
        Assert.Contains("textViewEventStartTime: TextView \"2026-12-14 08:15\"", shown);
        Assert.Contains($"open: android.intent.action.VIEW waze://?q={Address}&navigate=yes", Run("tap buttonStartNavigation"));

        // With navigation by address turned off, the link puts the call's coordinates as ll ahead
        // of q.
        Prefs.PutBool(Consts.Pref.NAV_BY_ADDRESS, false);
        Run("back", "tap askForNewAddrBtn", "wait 1");
        Assert.Contains($"waze://?ll=32.0776,34.7743&q={Address}&navigate=yes", Run("tap buttonStartNavigation"));
        Run("back", "tap askForNewAddrBtn", "wait 1");
        Assert.Contains("open: android.intent.action.VIEW waze://\n", Run("tap buttonOpenOnMap"));
    }

    [Fact]
    public void NoCallForTheAmbulanceShowsToast()
    {
        // The only call belongs to ambulance 202 while crew1 is on 101, so the request finds none.
        Serve(Call101 with { AmbulanceNumber = "202" });
        LogIn();

        Assert.Contains("toast: אין הזנקות חדשות", Run("tap askForNewAddrBtn", "wait 1"));
        StopServer();
        Assert.Contains("toast: Connection refused", Run("tap askForNewAddrBtn", "wait 1"));
    }
}
