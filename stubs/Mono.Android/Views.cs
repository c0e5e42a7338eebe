// Stand-in for Android.Views, Android.Widget and Android.Graphics: views built from the app's layout
// and menu resources, as the app uses them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        readonly Dictionary<int, object> tags = new Dictionary<int, object>();
        internal string Background;

        public View(Context context)
        {
        }

        public int Id { get; set; } = -1;
        public bool Enabled { get; set; } = true;
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public event EventHandler Click;

        public virtual View FindViewById(int id) => Id == id ? this : null;
        public void SetTag(int key, object tag) => tags[key] = tag;
        public object GetTag(int key) => tags.TryGetValue(key, out object tag) ? tag : null;
        public void SetBackgroundResource(int resid) => Background = Device.Name("Drawable", resid);
        public bool RequestFocus() => true;

        internal void PerformClick()
        {
            // Unlike Android's performClick, which calls the listener even on a disabled view,
            // this does nothing when the view is disabled, as a tap would.
            if (Enabled)
                Click?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public void AddView(View child) => Children.Add(child);
        public override View FindViewById(int id) => base.FindViewById(id) ?? Children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
            }
        }
    }

    internal static class LayoutInflater
    {
        // Each element becomes the Android.Widget view of its name; android:id="@+id/X" gets Resource.Id.X.
        internal static View Inflate(Context context, XElement element)
        {
            // Only android:id and android:text are read, so sizes, colors and all other attributes
            // have no effect. An element whose name is not a class in Android.Widget throws here,
            // unlike Android, which also accepts full class names.
            var view = (View)Activator.CreateInstance(typeof(View).Assembly.GetType("Android.Widget." + element.Name.LocalName, true), context);
            view.Id = Device.IdOf(element) ?? view.Id;
            if (view is Widget.TextView textView)
                textView.Text = (string)element.Attribute(Device.Xmlns + "text") ?? "";
            foreach (XElement child in element.Elements())
                ((ViewGroup)view).AddView(Inflate(context, child));
            return view;
        }
    }

    [Flags]
    public enum GravityFlags
    {
        Left = 3,
        Right = 5,
    }

    public enum SoftInput
    {
        StateAlwaysHidden = 3,
    }

    public class Window : Java.Lang.Object
    {
        public void SetSoftInputMode(SoftInput mode)
        {
        }
    }

    public interface IMenu
    {
        bool HasVisibleItems { get; }
        IMenuItem GetItem(int index);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        bool IsChecked { get; }
        IMenuItem SetChecked(bool check);
    }

    internal class Menu : IMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();
        public bool HasVisibleItems => Items.Count > 0;
        public IMenuItem GetItem(int index) => Items[index];
    }

    internal class MenuItem : IMenuItem
    {
        internal string Title;
        internal bool Checkable;
        public int ItemId { get; internal set; }
        public bool IsChecked { get; private set; }

        public IMenuItem SetChecked(bool check)
        {
            IsChecked = Checkable && check;
            return this;
        }
    }

    public class MenuInflater : Java.Lang.Object
    {
        public void Inflate(int menuRes, IMenu menu)
        {
            foreach (XElement item in Device.Resource("Menu", menuRes, ".xml").Elements("item"))
            {
                ((Menu)menu).Items.Add(new MenuItem
                {
                    ItemId = Device.IdOf(item).Value,
                    Title = (string)item.Attribute(Device.Xmlns + "title"),
                    Checkable = (bool?)item.Attribute(Device.Xmlns + "checkable") ?? false,
                });
            }
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; } = "";
        public float TextSize { get; set; }

        /// <summary>
        /// The color is ignored, so the printed screen never shows it.
        /// </summary>
        public void SetTextColor(Color color)
        {
        }

        public void SetTextIsSelectable(bool selectable)
        {
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        public void SetSelection(int index)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public GravityFlags Gravity { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
            }
        }
    }

    public class ScrollView : ViewGroup
    {
        public ScrollView(Context context) : base(context)
        {
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context)
        {
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Position = position;
                Id = id;
            }

            public int Position { get; }
            public long Id { get; }
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context)
        {
        }

        public IListAdapter Adapter { get; set; }
        public event EventHandler<ItemClickEventArgs> ItemClick;

        /// <summary>
        /// The position doubles as the item's id and the clicked view is null, where Android passes
        /// the row's view.
        /// </summary>
        internal void PerformItemClick(int position) => ItemClick?.Invoke(this, new ItemClickEventArgs(this, null, position, position));
    }

    public interface IListAdapter
    {
        int Count { get; }
        object GetItem(int position);
    }

    public class ArrayAdapter<T> : Java.Lang.Object, IListAdapter
    {
        readonly T[] objects;

        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) => this.objects = objects;
        public int Count => objects.Length;
        public object GetItem(int position) => objects[position];
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        /// <summary>
        /// Both colors are the same default value here, so they compare equal, unlike Android's.
        /// </summary>
        public static Color Black => new Color();
        public static Color DarkGray => new Color();
    }
}

namespace Android
{
    public static class Resource
    {
        public static class Layout
        {
            public const int SimpleListItem1 = 17367043;
        }
    }
}
