// Stand-in of the Android host: Android.App, Android.OS, Android.Runtime and Android.Util.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidStandIn;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }

    public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }

    public class Application : ContextWrapper
    {
        internal static Application Instance { get; } = new Application();
        public static Context Context => Instance;
    }

    public class Activity : ContextWrapper
    {
        internal View content;
        internal Activity resultTo;
        internal int requestCode = -1;
        internal Result resultCode = Result.Canceled;
        internal Intent resultData;
        internal bool finishing, started, resumed, destroyed;
        internal View focused;
        internal readonly List<Action> pendingResults = new List<Action>();

        public Intent Intent { get; set; }
        public string Title { get; set; }
        public Application Application => Application.Instance;
        /// <summary>
        /// A new inflater is made on every read; Android returns the one inflater of the activity's
        /// window.
        /// </summary>
        public LayoutInflater LayoutInflater => new LayoutInflater(this);

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, [Runtime.GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Runtime.GeneratedEnum] Permission[] grantResults) { }
        public virtual void OnBackPressed() => Finish();
        public virtual bool OnKeyDown([Runtime.GeneratedEnum] Keycode keyCode, KeyEvent e) => keyCode == Keycode.Back;
        public virtual bool OnKeyUp([Runtime.GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode != Keycode.Back) return false;
            OnBackPressed();
            return true;
        }

        internal void Lifecycle(string step, Bundle bundle = null, Intent intent = null)
        {
            switch (step)
            {
                case "create": OnCreate(bundle); break;
                case "start": OnStart(); started = true; break;
                case "restart": OnRestart(); break;
                case "resume": OnResume(); resumed = true; break;
                case "pause": resumed = false; OnPause(); break;
                case "stop": started = false; OnStop(); break;
                case "destroy": destroyed = true; OnDestroy(); break;
                case "newintent": OnNewIntent(intent); break;
            }
        }
        internal void DeliverResult(int req, Result code, Intent data) => OnActivityResult(req, code, data);

        public void SetContentView(int layoutResID) => SetContentView(LayoutInflater.Inflate(layoutResID, null));
        public void SetContentView(View view) { content = view; }
        public T FindViewById<T>(int id) where T : View => content?.FindViewById<T>(id);
        public View FindViewById(int id) => content?.FindViewById(id);
        public void SetTitle(int titleId) { Title = GetString(titleId); }
        /// <summary>
        /// Always reports success here; Android's RequestWindowFeature throws once content has been
        /// set and can return false for a feature it does not support.
        /// </summary>
        public bool RequestWindowFeature(WindowFeatures featureId) => true;
        public void RunOnUiThread(Action action) => UiThread.Run(action);
        public override void StartActivity(Intent intent) => Activities.Start(this, intent, -1);
        public void StartActivityForResult(Intent intent, int requestCode) => Activities.Start(this, intent, requestCode);
        public void SetResult(Result resultCode) => SetResult(resultCode, null);
        public void SetResult(Result resultCode, Intent data) { this.resultCode = resultCode; resultData = data; }
        public void Finish() => Activities.Finish(this);
        public void Recreate() => Activities.Recreate(this);
    }

    public enum StartCommandResult { StickyCompatibility = 0, Sticky = 1, NotSticky = 2, RedeliverIntent = 3 }
    [Flags] public enum StartCommandFlags { Redelivery = 1, Retry = 2 }

    public abstract class Service : ContextWrapper
    {
        public abstract IBinder OnBind(Intent intent);
        public virtual void OnCreate() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, [Runtime.GeneratedEnum] StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public virtual bool OnUnbind(Intent intent) => false;
        public virtual void OnDestroy() { }
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal Activity owner;
        internal bool cancelable = true;
        public Dialog(Context context) { owner = context as Activity; }
        public void SetCancelable(bool flag) { cancelable = flag; }
        public void Show() => Dialogs.Show(this);
        public void Dismiss() => Dialogs.Close(this);
        internal virtual void Print(System.Text.StringBuilder sb) { }
    }

    public class AlertDialog : Dialog
    {
        internal string title, message;
        internal View view;
        internal readonly SortedDictionary<int, (string text, EventHandler<DialogClickEventArgs> handler)> buttons =
            new SortedDictionary<int, (string, EventHandler<DialogClickEventArgs>)>();
        protected AlertDialog(Context context) : base(context) { }
        public void SetTitle(string t) { title = t; }
        // As on Android, a shown dialog's views may be touched only on the UI thread.
        public void SetMessage(string m)
        {
            if (!UiThread.OnThread && Dialogs.IsOpen(this)) throw new InvalidOperationException("Only the original thread that created a view hierarchy can touch its views.");
            message = m;
        }
        internal override void Print(System.Text.StringBuilder sb) => Screen.PrintDialog(this, sb);
        internal void Press(int which)
        {
            var b = buttons[which];
            // The dialog closes before the click handler runs; Android calls the button's listener
            // first and dismisses the dialog afterwards.
            Dismiss();
            b.handler?.Invoke(this, new DialogClickEventArgs(which));
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog d;
            readonly Context ctx;
            public Builder(Context context) { ctx = context; d = new AlertDialog(context); }
            public Builder SetTitle(string title) { d.title = title; return this; }
            public Builder SetTitle(int titleId) => SetTitle(ctx.GetString(titleId));
            public Builder SetMessage(string message) { d.message = message; return this; }
            public Builder SetMessage(int messageId) => SetMessage(ctx.GetString(messageId));
            public Builder SetView(View view) { d.view = view; return this; }
            public Builder SetCancelable(bool cancelable) { d.cancelable = cancelable; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { d.buttons[-1] = (text, handler); return this; }
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(ctx.GetString(textId), handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { d.buttons[-2] = (text, handler); return this; }
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(ctx.GetString(textId), handler);
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { d.buttons[-3] = (text, handler); return this; }
            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNeutralButton(ctx.GetString(textId), handler);
            /// <summary>
            /// Create returns the one dialog this builder made, every time; Android's
            /// Builder.Create makes a new dialog on each call.
            /// </summary>
            public AlertDialog Create() => d;
            public AlertDialog Show() { d.Show(); return d; }
        }
    }

    public enum ProgressDialogStyle { Spinner = 0, Horizontal = 1 }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        /// <summary>
        /// The style is not stored; Android switches to a horizontal progress bar for Horizontal.
        /// </summary>
        public void SetProgressStyle(ProgressDialogStyle style) { }
        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate) => Show(context, title, message, indeterminate, false);
        /// <summary>
        /// indeterminate is ignored here, whereas Android passes it on to the dialog's progress
        /// bar.
        /// </summary>
        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate, bool cancelable)
        {
            var d = new ProgressDialog(context);
            d.SetTitle(title);
            d.SetMessage(message);
            d.SetCancelable(cancelable);
            d.Show();
            return d;
        }
    }

    public class Notification : Java.Lang.Object
    {
        internal string title, text;
    }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4 }

    public class NotificationChannel : Java.Lang.Object
    {
        /// <summary>
        /// importance is not kept, and the channel has no Importance property; Android's channel
        /// stores and reports it.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; }
        public string Id { get; }
        public string Name { get; }
        public string Description { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        /// <summary>
        /// Registers nothing here; on Android 8.0 and later this creates the channel that
        /// notifications are posted to.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) { }
    }
}

namespace Android.OS
{
    /// <summary>
    /// An empty class without the key-value methods of Android's Bundle.
    /// </summary>
    public sealed class Bundle : Java.Lang.Object { }

    public interface IBinder { }

    public class Binder : Java.Lang.Object, IBinder { }

    public enum BuildVersionCodes { Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29 }

    public static class Build
    {
        public const string Serial = "unknown";
        public static string GetSerial() => throw new Java.Lang.SecurityException("The user has no READ_PRIVILEGED_PHONE_STATE permission.");
        public static class VERSION
        {
            /// <summary>
            /// Fixed at Q (API 29); on a device this is the device's own API level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
        public const string DirectoryDcim = "DCIM";
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Device.Storage);
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(System.IO.Path.Combine(Device.Storage, type));
    }

    public sealed class ParcelUuid : Java.Lang.Object
    {
        public ParcelUuid(Java.Util.UUID uuid) { Uuid = uuid; }
        public Java.Util.UUID Uuid { get; }
        public override string ToString() => Uuid.ToString();
    }

    public static class SystemClock
    {
        public static long UptimeMillis() => System.Environment.TickCount64;
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception exception) { Exception = exception; }
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object { }

    public static class Log
    {
        public static int Debug(string tag, string msg) => Device.Logcat("D", tag, msg);
        public static int Info(string tag, string msg) => Device.Logcat("I", tag, msg);
        public static int Error(string tag, string msg) => Device.Logcat("E", tag, msg);
    }
}
