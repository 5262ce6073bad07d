// Stand-in for the phone: a console device that runs the app on the Android stand-in, prints each screen and
// event, and takes the typed commands that the README lists, one a line, until quit or the end of input.
using System.Text;
using Android.App;
using Android.Net;
using Android.Views;
using Android.Widget;
using StandIn;

namespace Device;

public static class Program
{
    /// Usage: Device [--data DIR]; DIR keeps the shared preferences and the granted permissions.
    public static void Main(string[] args)
    {
        var data = args.Length > 1 && args[0] == "--data" ? args[1] : Path.Combine(Path.GetTempPath(), "NavigationStarter-device");
        var phone = new Phone(Console.Out, data);
        string line;
        while ((line = Console.ReadLine()) != null && phone.Execute(line)) { }
    }
}

public class Phone
{
    public Phone(TextWriter output, string dataDir)
    {
        Host.Start(typeof(NavigationStarter.MainActivity).Assembly, dataDir, output);
        Host.Settle();
        Screen();
    }

    /// Runs one command, lets the app settle and prints the top screen; false for quit.
    public bool Execute(string line)
    {
        var words = line.Trim().Split(' ', 2);
        var rest = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "quit": return false;
            case "wait": Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest))); break;
            case "network": Host.Broadcast(ConnectivityManager.ConnectivityAction); break;
            case "screen": case "": break;
            default:
                // Other commands run on the UI thread. An ArgumentException prints its message.
                // Any other exception reaches the UI loop, which prints it as a crash and keeps
                // taking commands, where a real phone would close the app.
                Host.Invoke(() =>
                {
                    try { Act(words[0], rest); }
                    catch (ArgumentException e) { Host.Print(e.Message); }
                });
                break;
        }
        Host.Settle();
        Screen();
        return true;
    }

    static void Act(string command, string rest)
    {
        var top = Host.Top ?? throw new ArgumentException("the app is closed");
        var args = rest.Split(' ', 2);
        var dialog = top.Dialogs.LastOrDefault();
        View Find() => top.Views.FirstOrDefault(v => Host.Name(v.Id) == args[0]) ?? throw new ArgumentException("no view " + args[0]);
        switch (command)
        {
            case "tap": Find().PerformClick(); break;
            case "type": ((TextView)Find()).Text = args.Length > 1 ? args[1] : ""; break;
            case "check": ((Switch)Find()).Checked = args[1] == "on"; break;
            case "pick":
                if (Find() is Spinner spinner) spinner.SetSelection(int.Parse(args[1]));
                else ((ListView)Find()).PerformItemClick(int.Parse(args[1]));
                break;
            case "menu":
                var item = rest == "home" ? new MenuItem { ItemId = Android.Resource.Id.Home }
                    : top.Menu.Items.FirstOrDefault(i => Host.Name(i.ItemId) == rest) ?? throw new ArgumentException("no menu item " + rest);
                top.OnOptionsItemSelected(item);
                break;
            case "ok":
            case "cancel":
                if (dialog == null) throw new ArgumentException("no dialog");
                top.Dialogs.Remove(dialog);
                if (command == "cancel") dialog.OnNegative?.Invoke(dialog, new DialogClickEventArgs());
                else
                {
                    if (dialog.View is EditText edit)
                    {
                        edit.Text = rest;
                        Host.Print("  entry: " + Describe(edit));
                    }
                    dialog.OnPositive?.Invoke(dialog, new DialogClickEventArgs());
                }
                break;
            case "back": Host.Back(); break;
            default: throw new ArgumentException("unknown command " + command);
        }
    }

    static void Screen() => Host.Invoke(() =>
    {
        var top = Host.Top;
        if (top == null)
        {
            Host.Print("(the app is closed)");
            return;
        }
        var screen = new StringBuilder(Host.Away ? "(another app is open: back returns)\n" : "");
        screen.Append($"== {top.ActionBar.Title} ({top.GetType().Name})\n");
        foreach (var view in top.Views) screen.Append($"  {Host.Name(view.Id)}: {Describe(view)}\n");
        if (top.Menu.Items.Count > 0) screen.Append("  menu: " + string.Join(", ", top.Menu.Items.Select(i => Host.Name(i.ItemId))) + "\n");
        foreach (var d in top.Dialogs)
        {
            var buttons = string.Join(" ", new[] { d.Positive, d.Negative }.Where(b => b != null).Select(b => $"[{b}]"));
            screen.Append($"  dialog: {d.Title ?? (d.CustomTitle as TextView)?.Text} | {d.Message} | {buttons}\n");
        }
        Host.Print(screen.ToString().TrimEnd());
    });

    static string Describe(View view)
    {
        var text = view switch
        {
            Switch s => $"Switch \"{s.Text}\" {(s.Checked ? "on" : "off")}",
            Spinner s => $"Spinner selected {s.Selected}: {s.SelectedItem}" + Items(s),
            AdapterView list => "ListView" + Items(list),
            EditText e when e.InputType.HasFlag(Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword)
                => $"EditText \"{new string('•', e.Text.Length)}\"",
            ImageView image => "ImageView " + Host.Name(image.Resource),
            TextView t => $"{view.GetType().Name} \"{t.Text}\"",
            _ => view.GetType().Name
        };
        return text + (view.Visibility == ViewStates.Visible ? "" : " hidden");
    }

    static string Items(AdapterView list) =>
        list.Adapter == null ? "" : string.Concat(Enumerable.Range(0, list.Count).Select(i => $"\n    {i}: {list.GetItemAtPosition(i)}"));
}
