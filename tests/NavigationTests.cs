/*
 * Picks destinations from the hospital and station lists, then checks the Waze link that each pick
 * produces and where back navigation leads.
 */
namespace NavigationStarter.Tests;

public class NavigationTests : AppTest
{
    [Fact]
    public void PickedHospitalOfTheSortedListIsHandedToWaze()
    {
        Serve();
        LogIn();

        var list = Run("tap navToHospitalBtn");
        var picked = Run("pick hospitalsListView 1");

        // The list is sorted, so index 1 is the second name, and the link's query adds a prefix
        // before that name.
        Assert.Contains("0: איכילוב\n    1: בילינסון\n    2: וולפסון", list);
        Assert.Contains("waze://?q=" + Uri.EscapeDataString("בית חולים בילינסון") + "&navigate=yes", picked);
        Assert.Contains("== ממתין להזנקה (MainActivity)", Run("back"));
    }

    [Fact]
    public void PickedStationIsHandedToWazeWithItsLocation()
    {
        Serve();
        LogIn();
        Run("tap navToJalvetraBtn");

        var picked = Run("pick jalvetraListView 1");

        // Stations carry coordinates, so the link has ll as well as q.
        Assert.Contains("waze://?ll=32.11,34.805&q=" + Uri.EscapeDataString("דרך נמיר 100, תל אביב") + "&navigate=yes", picked);
        Assert.Contains("== ניווט לשחל (NavigateToJalvetraActivity)", Run("back"));
        Assert.Contains("== ממתין להזנקה (MainActivity)", Run("menu home"));
    }
}
