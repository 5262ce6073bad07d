// Stand-in for Android: Android.Views and Android.Widget, views inflated by StandIn.Host from the app's layouts.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;
using StandIn;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags] public enum GravityFlags { Center = 17 }

    public class View
    {
        public View(Context context) { }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public event EventHandler Click;
        internal void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
        /// <summary>
        /// Padding and foreground gravity are accepted and ignored.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom) { }
        public void SetForegroundGravity(GravityFlags gravity) { }
    }

    public interface IMenu { }

    public interface IMenuItem
    {
        int ItemId { get; }
    }

    class MenuItem : IMenuItem
    {
        public int ItemId { get; set; }
    }

    class Menu : IMenu
    {
        internal List<MenuItem> Items = new();
    }

    public class MenuInflater
    {
        public MenuInflater(Context context) { }
        public void Inflate(int menuRes, IMenu menu) => ((Menu)menu).Items.AddRange(Host.InflateMenu(menuRes));
    }
}

namespace Android.Widget
{
    public class TextView(Context context) : View(context)
    {
        internal Context Context = context;
        public string Text { get; set; }
        public void SetText(int resid) => Text = Context.GetString(resid);
        /// <summary>
        /// Text size is ignored.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size) { }
    }

    public class EditText(Context context) : TextView(context)
    {
        public Android.Text.InputTypes InputType { get; set; }
    }

    public class Button(Context context) : TextView(context) { }

    public class Switch(Context context) : Button(context)
    {
        public bool Checked { get; set; }
    }

    public class ImageView(Context context) : View(context)
    {
        internal int Resource;
        public void SetImageResource(int resId) => Resource = resId;
    }

    public class ProgressBar(Context context) : View(context) { }

    public class Toolbar(Context context) : View(context) { }

    public class AdapterView(Context context) : View(context)
    {
        public class ItemClickEventArgs(int position) : EventArgs
        {
            public int Position { get; } = position;
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public ArrayAdapter Adapter { get; set; }
        /// <summary>
        /// With no adapter set this throws, while Android's AdapterView counts zero items.
        /// </summary>
        public int Count => Adapter.Items.Count;
        public object GetItemAtPosition(int position) => Adapter.Items[position];
        internal void PerformItemClick(int position) => ItemClick?.Invoke(this, new ItemClickEventArgs(position));
    }

    public class ListView(Context context) : AdapterView(context)
    {
        public bool TextFilterEnabled { get; set; }
    }

    public class Spinner(Context context) : AdapterView(context)
    {
        internal int Selected;
        public void SetSelection(int position) => Selected = position;
        public object SelectedItem => GetItemAtPosition(Selected);
    }

    public class ArrayAdapter
    {
        internal IList<string> Items;
        public static ArrayAdapter CreateFromResource(Context context, int textArrayResId, int textViewResId) =>
            new ArrayAdapter { Items = context.Resources.GetStringArray(textArrayResId) };
        /// <summary>
        /// The drop-down layout is ignored.
        /// </summary>
        public void SetDropDownViewResource(int resource) { }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) => Items = Array.ConvertAll(objects, o => o.ToString());
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast
    {
        string text;
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };
        /// <summary>
        /// Prints the text at once and ignores the duration; nothing is drawn or timed.
        /// </summary>
        public void Show() => Host.Print("toast: " + text);
    }
}
