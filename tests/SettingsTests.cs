/*
 * Exercises the password-guarded settings screen: wrong and cancelled passwords, saving switch and
 * spinner choices, and logging out. Host exposes the phone's activity stack, which is used to
 * check which screen is on top.
 */
using NavigationStarter.Config;
using StandIn;

namespace NavigationStarter.Tests;

public class SettingsTests : AppTest
{
    [Fact]
    public void SettingsBehindThePasswordAreSavedAndShownAgain()
    {
        Serve();
        StartPhone();
        Run("ok");

        // A wrong password brings an error dialog; the next ok with the right password shows the
        // entry masked.
        Assert.Contains("dialog: סיסמה שגויה, נסה שוב", Run("menu action_settings", "ok wrong"));
        Assert.Contains("entry: EditText \"••••\"", Run("ok 4321"));
        // Leaving with back saves the choices, and reopening the screen must show them again.
        Run("check playSoundSwitch on", "check navByAddressSwitch off", "pick connectionLogSpinner 3", "pick timeoutSpinner 0", "back");
        var shown = Run("menu action_settings", "ok 4321");

        Assert.Contains("playSoundSwitch: Switch \"השמעת צליל\" on", shown);
        Assert.Contains("navByAddressSwitch: Switch \"ניווט לפי כתובת\" off", shown);
        Assert.Contains("connectionLogSpinner: Spinner selected 3: כשלון בלבד", shown);
        Assert.Contains("timeoutSpinner: Spinner selected 0: 10", shown);
        // Spinner index 0 is stored as the number 10 under the timeout preference.
        Assert.Equal(10, Prefs.GetInt(Consts.Pref.WEB_REQUEST_TIMEOUT, 0));
    }

    [Fact]
    public void CancelledPasswordClosesSettings()
    {
        Serve();
        StartPhone();
        Run("ok", "menu action_settings");

        Assert.Contains("== Login (LoginActivity)", Run("cancel"));
    }

    [Fact]
    public void LogoutForgetsTheTokenAndAsksForLogin()
    {
        Serve();
        LogIn();

        var shown = Run("menu action_settings", "ok 4321", "menu logout");

        // Logout removes both the token and the ambulance number from the preferences.
        Assert.Null(Prefs.GetString(Consts.Pref.TOKEN));
        Assert.Null(Prefs.GetString(Consts.PREF_AMBULANCE_NUM));
        Assert.EndsWith("menu: action_settings", shown.TrimEnd());
        // After logout the login activity is on top.
        Assert.IsType<LoginActivity>(Host.Top);
    }
}
