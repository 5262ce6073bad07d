/*
 * Covers the first start: the permission dialog allowed or denied, then login accepted, refused,
 * or failing with no server. Host.Stack and Host.Top expose the phone's activities, so the tests
 * check which screens are open and which dialogs remain.
 */
using Android.App;
using Android.Widget;
using NavigationStarter.Config;
using StandIn;

namespace NavigationStarter.Tests;

public class StartAndLoginTests : AppTest
{
    [Fact]
    public void AllowedPermissionsOpenOneLogin()
    {
        Serve();
        Assert.Contains("dialog: Allow com.navigationstarter to use", StartPhone());

        Assert.Contains("== Login (LoginActivity)", Run("ok"));
        // Login opens over the main activity, giving exactly two activities with login on top.
        Assert.Equal([typeof(MainActivity), typeof(LoginActivity)], Host.Stack.Select(a => a.GetType()));
    }

    [Fact]
    public void DeniedPermissionsShowTheToastAndAskAgain()
    {
        Serve();
        StartPhone();

        // Denying shows a toast and asks again, so one dialog stays open; denying a second time
        // shows one more toast and leaves no dialog open.
        var shown = Run("cancel");

        Assert.Contains("toast: יש לאפשר את כל ההרשאות!", shown);
        Assert.Single(Host.Top.Dialogs);
        Assert.Single(Run("cancel").Split("toast:").Skip(1));
        Assert.Empty(Host.Top.Dialogs);
    }

    [Fact]
    public void AcceptedLoginKeepsTokenAndShowsTheAmbulance()
    {
        Serve();

        var shown = LogIn();

        Assert.Contains("== ממתין להזנקה (MainActivity)", shown);
        Assert.Contains("ambulanceNumberTextView: TextView \"101\"", shown);
        Assert.Contains("versionTextView: TextView \"1.0\"", shown);
        Assert.Contains($"deviceNameTextView: TextView \"{Environment.MachineName}\"", shown);
        // Right after login, the connection icon already shows connected.
        Assert.Equal(Resource.Drawable.ic_connected, Host.Top.FindViewById<ImageView>(Resource.Id.isConnectedImageView).Resource);
        Assert.NotNull(Prefs.GetString(Consts.Pref.TOKEN));
        Assert.Equal("101", Prefs.GetString(Consts.PREF_AMBULANCE_NUM));
    }

    [Fact]
    public void RefusedOrUnreachableLoginShowsToast()
    {
        Serve();
        // A wrong password leaves no token stored.
        Assert.Contains("toast: Wrong username or password", LogIn("9999"));
        Assert.Null(Prefs.GetString(Consts.Pref.TOKEN));

        StopServer();
        // Once the server is stopped, the same screen reports the refused connection and stays on
        // login.
        Assert.Contains("toast: Connection refused", Run("type passwordEditText 1111", "tap loginBtn"));
        Assert.Equal(typeof(LoginActivity), Host.Top.GetType());
    }
}
