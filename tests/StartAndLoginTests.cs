using Android.App;
using Android.Widget;
using NavigationStarter.Config;
using StandIn;

namespace NavigationStarter.Tests;

public class StartAndLoginTests : AppTest
{
    [Fact]
    public void AllowedPermissionsBuildTheMainScreenUnderTheLogin()
    {
        Serve();
        Assert.Contains("dialog: Allow com.navigationstarter to use", StartPhone());

        var shown = Run("ok");

        Assert.Contains("== Login (LoginActivity)", shown);
        var main = Host.Stack[0];
        Assert.IsType<MainActivity>(main);
        Assert.Equal("1.0", main.FindViewById<TextView>(Resource.Id.versionTextView).Text);
        Assert.Equal(Environment.MachineName, main.FindViewById<TextView>(Resource.Id.deviceNameTextView).Text);
        Assert.Equal(Resource.Drawable.ic_connected, main.FindViewById<ImageView>(Resource.Id.isConnectedImageView).Resource);
    }

    [Fact]
    public void DeniedPermissionsShowTheToastAndAskAgain()
    {
        Serve();
        StartPhone();

        var shown = Run("cancel");

        Assert.Contains("toast: יש לאפשר את כל ההרשאות!", shown);
        Assert.Single(Host.Top.Dialogs);
    }

    [Fact]
    public void AcceptedLoginKeepsTokenAndShowsTheAmbulance()
    {
        Serve();

        var shown = LogIn();

        Assert.Contains("== ממתין להזנקה (MainActivity)", shown);
        Assert.Contains("ambulanceNumberTextView: TextView \"101\"", shown);
        Assert.NotNull(Prefs.GetString(Consts.Pref.TOKEN));
        Assert.Equal("101", Prefs.GetString(Consts.PREF_AMBULANCE_NUM));
    }

    [Fact]
    public void RefusedOrUnreachableLoginShowsToast()
    {
        Serve();
        Assert.Contains("toast: Wrong username or password", LogIn("9999"));
        Assert.Null(Prefs.GetString(Consts.Pref.TOKEN));

        StopServer();
        Assert.Contains("toast: Connection refused", Run("type passwordEditText 1111", "tap loginBtn"));
        Assert.Equal(typeof(LoginActivity), Host.Top.GetType());
    }
}
