// Stand-in of the Android host: Android.Widget (views built from the layout XML, adapters, toasts, popup menus).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Text;
using Android.Views;
using AndroidStandIn;

namespace Android
{
    public sealed partial class Resource
    {
        public sealed partial class Layout
        {
            public const int SimpleSpinnerItem = 17367048;
        }
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        string text = "";
        IInputFilter[] filters = new IInputFilter[0];
        public TextView(Context context) : base(context) { }
        public string Text { get => text; set => Replace(0, text.Length, value ?? "", false); }
        public string Hint { get; set; }
        public InputTypes InputType { get; set; }
        public ColorStateList TextColors { get; private set; } = ColorStateList.ValueOf(Color.Black);
        public int SelectionStart { get; internal set; }
        public int SelectionEnd { get; internal set; }
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public void SetTextColor(Color color) { TextColors = ColorStateList.ValueOf(color); }
        public void SetTextColor(ColorStateList colors) { TextColors = colors; }
        public void SetFilters(IInputFilter[] filters) { this.filters = filters ?? new IInputFilter[0]; }
        /// <summary>
        /// Ignored, so InputType keeps its value, where Android's setRawInputType sets the input
        /// type without changing how the text is shown.
        /// </summary>
        public void SetRawInputType(InputTypes type) { }

        // setText (typed = false) filters against an empty destination; typing filters against the current text.
        internal bool Replace(int start, int end, string source, bool typed)
        {
            var dest = new Spanned(typed ? text : "");
            foreach (var f in filters)
            {
                var res = f.FilterFormatted(new Java.Lang.String(source), 0, source.Length, dest, typed ? start : 0, typed ? end : 0);
                if (res != null) source = res.ToString();
            }
            if (typed && source.Length == 0 && start == end) return false;
            var old = text;
            text = old.Substring(0, start) + source + old.Substring(end);
            SelectionStart = SelectionEnd = typed ? start + source.Length : 0;
            TextChanged?.Invoke(this, new TextChangedEventArgs(text, start));
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs());
            return true;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public void SelectAll() { SelectionStart = 0; SelectionEnd = Text.Length; }
        public void SetSelection(int index) => SetSelection(index, index);
        /// <summary>
        /// No bounds check is made, where Android throws IndexOutOfBoundsException for a position
        /// outside the text.
        /// </summary>
        public void SetSelection(int start, int stop) { SelectionStart = start; SelectionEnd = stop; }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public abstract class CompoundButton : Button
    {
        bool isChecked;
        protected CompoundButton(Context context) : base(context) { }
        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        public virtual void Toggle() { Checked = !Checked; }
        public override bool PerformClick() { Toggle(); return base.PerformClick(); }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public override void Toggle() { if (!Checked) Checked = true; }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        /// <summary>
        /// Only the id is recorded; Android loads and shows the drawable.
        /// </summary>
        public void SetImageResource(int resId) { drawable = resId; }
        /// <summary>
        /// The bitmap is dropped and -1 recorded in place of a drawable id, where Android shows the
        /// bitmap.
        /// </summary>
        public void SetImageBitmap(Bitmap bm) { drawable = -1; }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public int Max { get; set; } = 100;
        public int Min { get; set; }
        public int Progress { get; set; }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class TableLayout : LinearLayout
    {
        public TableLayout(Context context) : base(context) { }
    }

    public class TableRow : LinearLayout
    {
        public TableRow(Context context) : base(context) { }
        public new class LayoutParams : LinearLayout.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        /// <summary>
        /// Does not scroll and always returns true, unlike Android's fullScroll.
        /// </summary>
        public bool FullScroll(FocusSearchDirection direction) => true;
    }

    public interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }
    public interface IListAdapter : IAdapter { }
    public interface ISpinnerAdapter : IAdapter { }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        internal event Action Changed;
        public void NotifyDataSetChanged() => Changed?.Invoke();
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.From(this[position]);
    }

    public class ArrayAdapter<T> : BaseAdapter
    {
        readonly Context context;
        readonly IList<T> objects;
        /// <summary>
        /// The resource id is ignored, where Android's ArrayAdapter inflates that layout for each
        /// row.
        /// </summary>
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) { this.context = context; this.objects = objects; }
        public override int Count => objects.Count;
        public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.From(objects[position]);
        public override long GetItemId(int position) => position;
        /// <summary>
        /// A new TextView is built on every call and convertView is ignored, where Android's
        /// ArrayAdapter reuses convertView when one is given.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent) => new TextView(context) { Text = objects[position]?.ToString() };
    }

    public abstract class AdapterView : ViewGroup
    {
        internal IAdapter adapter;
        internal int first;
        protected AdapterView(Context context) : base(context) { }
        public int Count => adapter?.Count ?? 0;
        public Java.Lang.Object GetItemAtPosition(int position) => adapter?.GetItem(position);
        public long GetItemIdAtPosition(int position) => adapter == null || position < 0 || position >= Count ? long.MinValue : adapter.GetItemId(position);
        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public virtual void SetSelection(int position) { first = position; Layouts.Schedule(this); }
        public virtual bool PerformItemClick(View view, int position, long id)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
            return ItemClick != null;
        }
        internal bool PerformItemLongClick(View view, int position, long id)
        {
            var e = new ItemLongClickEventArgs(true, this, view, position, id);
            ItemLongClick?.Invoke(this, e);
            return ItemLongClick != null && e.Handled;
        }
        internal void FireSelected(View view, int position) =>
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, position, GetItemIdAtPosition(position)));
        internal void SetAdapter(IAdapter value)
        {
            adapter = value;
            first = 0;
            if (value is BaseAdapter b) b.Changed += () => { if (adapter == b) Layouts.Schedule(this); };
            Layouts.Schedule(this);
        }
        internal abstract void Layout();

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id) { Handled = handled; Parent = parent; View = view; Position = position; Id = id; }
            public bool Handled { get; set; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    // Rows are realised through the adapter after the current UI message, as a layout pass would: the ones that fit a screen.
    // The rows shown before are handed back to the adapter as convertView, as Android recycles them; a new adapter starts afresh.
    public abstract class AbsListView : AdapterView
    {
        /// <summary>
        /// A fixed row count stands for one screen, where Android realises as many rows as the
        /// list's height fits.
        /// </summary>
        internal const int ScreenRows = 10;
        protected AbsListView(Context context) : base(context) { }
        public IListAdapter Adapter { get => adapter as IListAdapter; set { children.Clear(); SetAdapter(value); } }
        public void DeferNotifyDataSetChanged() => Layouts.Schedule(this);
        internal override void Layout()
        {
            var scrap = new Queue<View>(children);
            children.Clear();
            first = Math.Max(0, Math.Min(first, Count - ScreenRows));
            for (int i = first; i < Math.Min(Count, first + ScreenRows); i++)
                AddView(adapter.GetView(i, scrap.Count > 0 ? scrap.Dequeue() : null, this));
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }
    }

    public abstract class AbsSpinner : AdapterView
    {
        int fired = -1;
        protected AbsSpinner(Context context) : base(context) { }
        public ISpinnerAdapter Adapter { get => adapter as ISpinnerAdapter; set { fired = -1; SetAdapter(value); } }
        internal Java.Lang.Object SelectedItem => Count > 0 ? GetItemAtPosition(first) : null;
        internal override void Layout()
        {
            children.Clear();
            if (Count == 0) return;
            first = Math.Max(0, Math.Min(first, Count - 1));
            AddView(adapter.GetView(first, null, this));
            if (fired != first) { fired = first; FireSelected(children[0], first); }
        }
    }

    public class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context) { }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        string text;
        /// <summary>
        /// The duration is ignored in both overloads, and Show records a toast event instead of
        /// drawing, where Android shows the text for the short or long time.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast { text = context.GetString(resId) };
        public void Show() => Device.Event("toast", text);
    }

    public class PopupMenu : Java.Lang.Object
    {
        readonly MenuPopupHelper mPopup = new MenuPopupHelper();
        internal readonly AndroidStandIn.Menu menu;
        internal readonly App.Activity owner;
        public PopupMenu(Context context, View anchor) : this(context, anchor, GravityFlags.NoGravity) { }
        /// <summary>
        /// The anchor and gravity are ignored, where Android positions the popup against the anchor
        /// view.
        /// </summary>
        public PopupMenu(Context context, View anchor, GravityFlags gravity) { owner = context as App.Activity; menu = new AndroidStandIn.Menu(context, this); }
        public IMenu Menu => menu;
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
        public event EventHandler<DismissEventArgs> DismissEvent;
        public void Inflate(int menuRes) => Layouts.InflateMenu(menuRes, menu);
        public void Show() => Popups.Show(this);
        public void Dismiss() { if (Popups.Close(this)) DismissEvent?.Invoke(this, new DismissEventArgs(this)); }
        internal void Choose(IMenuItem item)
        {
            MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(true, item));
            Dismiss();
        }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; }
            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }
        public class DismissEventArgs : EventArgs
        {
            public DismissEventArgs(PopupMenu menu) { Menu = menu; }
            public PopupMenu Menu { get; }
        }
    }
}
