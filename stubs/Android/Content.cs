// Stand-in of the Android host: Android.Content, Android.Content.PM and Android.Content.Res.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using AndroidStandIn;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string NotificationService = "notification";

        public virtual Res.Resources Resources => Res.Resources.Shared;
        public virtual Context ApplicationContext => Application.Instance;
        public virtual string PackageName => AndroidStandIn.ResTable.PackageName;
        public virtual PM.PackageManager PackageManager => new PM.PackageManager();
        public virtual ContentResolver ContentResolver => new ContentResolver();
        public virtual Res.AssetManager Assets => new Res.AssetManager();
        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);
        /// <summary>
        /// Each call builds a new service object; Android hands back the same manager each time.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name) => name switch
        {
            InputMethodService => new Views.InputMethods.InputMethodManager(),
            LayoutInflaterService => new Views.LayoutInflater(this),
            NotificationService => new NotificationManager(),
            _ => null,
        };
        public virtual void StartActivity(Intent intent) => Activities.Start(null, intent, -1);
        public virtual ComponentName StartService(Intent service) => Services.Start(service);
        public virtual bool BindService(Intent service, IServiceConnection conn, Bind flags) => Services.Bind(service, conn);
    }

    public class ContextWrapper : Context { }

    public class ContentResolver : Java.Lang.Object { }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
        public string PackageName { get; }
        public string ClassName { get; }
    }

    public interface IServiceConnection
    {
        void OnServiceConnected(ComponentName name, OS.IBinder service);
        void OnServiceDisconnected(ComponentName name);
    }

    [Flags] public enum Bind { AutoCreate = 1 }

    [Flags] public enum ActivityFlags { GrantReadUriPermission = 1, NewTask = 0x10000000 }

    public interface IDialogInterface { void Dismiss(); }

    public class DialogClickEventArgs : EventArgs
    {
        /// <summary>
        /// which is dropped, so the handler cannot learn the pressed button; Xamarin's
        /// DialogClickEventArgs exposes it as Which.
        /// </summary>
        public DialogClickEventArgs(int which) { }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionInstallPackage = "android.intent.action.INSTALL_PACKAGE";
        internal readonly Dictionary<string, object> extras = new Dictionary<string, object>();
        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(Context packageContext, Type type) { Component = type; }
        internal Type Component { get; }
        public string Action { get; set; }
        internal Net.Uri Data { get; private set; }
        internal string DataType { get; private set; }
        internal ActivityFlags Flags { get; private set; }
        public Intent SetData(Net.Uri data) { Data = data; return this; }
        public Intent SetDataAndType(Net.Uri data, string type) { Data = data; DataType = type; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, Java.Lang.Object value) { extras[name] = value; return this; }
        public string GetStringExtra(string name) => extras.TryGetValue(name, out var v) ? v as string : null;
        /// <summary>
        /// A short form, the action or class name followed by data and type; Android's Intent
        /// prints as "Intent { act=... }".
        /// </summary>
        public override string ToString() => (Action ?? Component?.Name) + (Data != null ? " " + Data : "") + (DataType != null ? " " + DataType : "");
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
    public enum Permission { Denied = -1, Granted = 0 }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, int flags) => AndroidStandIn.ResTable.PackageInfo();
    }
}

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
    }

    public class Configuration : Java.Lang.Object
    {
        public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;
        public void SetLocale(Java.Util.Locale loc) { Locale = loc; }
    }

    public class ColorStateList : Java.Lang.Object
    {
        /// <summary>
        /// The color is ignored and an empty list is returned; Android's list holds that one color
        /// for every state.
        /// </summary>
        public static ColorStateList ValueOf(Graphics.Color color) => new ColorStateList();
    }

    // One Resources object for the process: the locale chosen with UpdateConfiguration stays for every context.
    public class Resources : Java.Lang.Object
    {
        internal static Resources Shared { get; } = new Resources();
        public Configuration Configuration { get; } = new Configuration();
        public Util.DisplayMetrics DisplayMetrics { get; } = new Util.DisplayMetrics();
        public void UpdateConfiguration(Configuration config, Util.DisplayMetrics metrics)
        {
            // Only the locale is copied and the metrics are ignored; Android applies every field
            // of the new configuration and the metrics.
            if (config != Configuration) Configuration.Locale = config.Locale;
        }
        public string GetString(int id) => AndroidStandIn.ResTable.String(id, Configuration.Locale.Language);
        public string GetString(int id, params Java.Lang.Object[] formatArgs) => AndroidStandIn.ResTable.Format(GetString(id), formatArgs);
        public string GetResourceName(int resid) => AndroidStandIn.ResTable.FullName(resid);
        public int GetColor(int id) => AndroidStandIn.ResTable.Color(id);
    }
}
