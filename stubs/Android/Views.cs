// Stand-in of the Android host: Android.Views, Android.Views.InputMethods and Android.Text.
using System;
using System.Collections.Generic;
using Android.Content;
using AndroidStandIn;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    public enum Keycode { Back = 4, Enter = 66, Del = 67 }
    public enum KeyEventActions { Down = 0, Up = 1 }
    [Flags] public enum GravityFlags { NoGravity = 0, Left = 3, Right = 5, Center = 17, Start = 8388611, End = 8388613 }
    public enum WindowFeatures { NoTitle = 1 }
    public enum FocusSearchDirection { Up = 33, Down = 130 }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }

    public class View : Java.Lang.Object
    {
        internal ViewGroup parent;
        internal int drawable;
        public View(Context context) { Context = context; }
        public Context Context { get; }
        public Content.Res.Resources Resources => Context.Resources;
        public int Id { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        /// <summary>
        /// Always null in this stub, where Android returns the window's token once the view is
        /// attached to a window.
        /// </summary>
        public OS.IBinder WindowToken => null;
        internal App.Activity Owner => Context as App.Activity;

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<FocusChangeEventArgs> FocusChange;
        public event EventHandler<KeyEventArgs> KeyPress;
        internal bool HasClick => Click != null || LongClick != null;

        public virtual bool PerformClick() => CallOnClick();
        public bool CallOnClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }
        public bool PerformLongClick()
        {
            var e = new LongClickEventArgs(true);
            LongClick?.Invoke(this, e);
            return LongClick != null && e.Handled;
        }
        internal bool DispatchKey(KeyEvent ke)
        {
            var e = new KeyEventArgs(true, ke.KeyCode, ke);
            KeyPress?.Invoke(this, e);
            return KeyPress != null && e.Handled;
        }
        public bool RequestFocus()
        {
            var a = Owner;
            // Focus always moves and true is returned, whether or not the view is focusable or
            // visible, where Android's requestFocus returns false for a view that cannot take
            // focus.
            if (a == null || a.focused == this) return true;
            var old = a.focused;
            a.focused = this;
            old?.FocusChange?.Invoke(old, new FocusChangeEventArgs());
            FocusChange?.Invoke(this, new FocusChangeEventArgs());
            return true;
        }
        /// <summary>
        /// Both background setters do nothing in this stub, where Android replaces the view's
        /// background.
        /// </summary>
        public void SetBackgroundColor(Graphics.Color color) { }
        public void SetBackgroundResource(int resid) { }
        public View FindViewById(int id) => Found(Find(id), id);
        public T FindViewById<T>(int id) where T : View => (T)Found(Find(id), id);
        // A lookup of an id the layout doesn't hold is shown by the next `screen`.
        static View Found(View v, int id)
        {
            if (v == null) Device.Event("missing view", ResTable.Name(id) ?? "#" + id);
            return v;
        }
        internal virtual View Find(int id) => Id == id ? this : null;

        public class KeyEventArgs : EventArgs
        {
            public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; }
            public bool Handled { get; set; }
            public Keycode KeyCode { get; }
            public KeyEvent Event { get; }
        }
        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }
        public class FocusChangeEventArgs : EventArgs { }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        public void AddView(View child) => AddView(child, -1);
        public void AddView(View child, int index)
        {
            // There is no check that the child already has a parent, where Android throws
            // IllegalStateException for such a child.
            child.parent = this;
            // An index above the child count appends here, where Android's ViewGroup throws
            // IndexOutOfBoundsException.
            if (index < 0 || index > children.Count) children.Add(child); else children.Insert(index, child);
        }
        internal override View Find(int id)
        {
            if (Id == id) return this;
            foreach (var c in children.ToArray())
                if (c.Find(id) is View v) return v;
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;
        internal LayoutInflater(Context context) { this.context = context; }
        public static LayoutInflater From(Context context) => new LayoutInflater(context);
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var v = Layouts.Inflate(context, resource);
            if (root != null && attachToRoot) { root.AddView(v); return root; }
            return v;
        }
    }

    public interface IMenu
    {
        IMenuItem Add(string title);
        void Clear();
        void Close();
        IMenuItem GetItem(int index);
        int Size();
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        bool IsChecked { get; }
        bool IsCheckable { get; }
        bool IsEnabled { get; }
        bool IsVisible { get; }
        IMenuItem SetTitle(string title);
        IMenuItem SetChecked(bool @checked);
        IMenuItem SetCheckable(bool checkable);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetIcon(int iconRes);
    }
}

namespace Android.Views.InputMethods
{
    [Flags] public enum ShowFlags { Implicit = 1, Forced = 2 }
    [Flags] public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, Implicit = 1, NotAlways = 2 }

    // The soft keyboard is not drawn: these calls do nothing.
    public class InputMethodManager : Java.Lang.Object
    {
        public bool ShowSoftInput(View view, ShowFlags flags) => true;
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) { }
        public bool HideSoftInputFromWindow(OS.IBinder windowToken, HideSoftInputFlags flags) => true;
    }
}

namespace Android.Text
{
    [Flags] public enum InputTypes { Null = 0, ClassText = 1, ClassNumber = 2, TextFlagCapWords = 0x2000 }

    public interface ISpanned : Java.Lang.ICharSequence { }

    public interface IInputFilter
    {
        Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start) { Text = text; Start = start; }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs { }
}
