// Stand-in of the Android host's libraries: Xamarin.Essentials, Plugin.Permissions, Plugin.FilePicker, ZXing.Mobile, AndroidX.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AndroidStandIn;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>
        /// Does nothing in this stub, whereas Xamarin.Essentials keeps the activity for its later
        /// calls.
        /// </summary>
        public static void Init(Activity activity, Android.OS.Bundle bundle) { }
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
    }

    public enum NetworkAccess { Unknown = 0, None = 1, Local = 2, ConstrainedInternet = 3, Internet = 4 }

    public static class Connectivity
    {
        /// <summary>
        /// Always reports Internet here, whatever the state of the connection; Xamarin.Essentials
        /// reports the device's actual network access.
        /// </summary>
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;
        DevicePlatform(string n) { name = n; }
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public static DevicePlatform UWP { get; } = new DevicePlatform("UWP");
        public static DevicePlatform Tizen { get; } = new DevicePlatform("Tizen");
        public static DevicePlatform macOS { get; } = new DevicePlatform("macOS");
        public bool Equals(DevicePlatform other) => name == other.name;
        public override bool Equals(object obj) => obj is DevicePlatform p && Equals(p);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name;
    }

    public class FilePickerFileType
    {
        public FilePickerFileType(IDictionary<DevicePlatform, IEnumerable<string>> fileTypes) { }
    }

    public class PickOptions
    {
        public string PickerTitle { get; set; }
        public FilePickerFileType FileTypes { get; set; }
    }

    public class FileResult
    {
        public FileResult(string fullPath) { FullPath = fullPath; FileName = Path.GetFileName(fullPath); }
        public string FullPath { get; }
        public string FileName { get; set; }
    }

    public static class FilePicker
    {
        /// <summary>
        /// The options are ignored, so neither the title nor the file types limit what comes back;
        /// the path is the next queued pick, and the result is null when none is queued.
        /// </summary>
        public static Task<FileResult> PickAsync(PickOptions options = null) =>
            Activities.External(() => Device.NextPick() is string p ? new FileResult(p) : null);
    }

    public class ShareFile
    {
        public ShareFile(string fullPath, string contentType) { FullPath = fullPath; }
        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request)
        {
            Device.Event("share", request.Title + ": " + request.File?.FullPath);
            return Task.CompletedTask;
        }
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Unknown = 0, Camera = 2, Storage = 12 }
    public enum PermissionStatus { Denied = 0, Disabled = 1, Granted = 2, Restricted = 3, Unknown = 4 }

    public interface IPermissions
    {
        Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new();
        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);
    }

    public class BasePermission
    {
        protected BasePermission(Permission permission) { }
    }
}

namespace Plugin.Permissions
{
    using Plugin.Permissions.Abstractions;

    public class StoragePermission : BasePermission { public StoragePermission() : base(Permission.Storage) { } }
    public class CameraPermission : BasePermission { public CameraPermission() : base(Permission.Camera) { } }

    // Every permission the app asks for is granted.
    public class PermissionsImplementation : IPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
        public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
    }

    public static class CrossPermissions
    {
        public static IPermissions Current => PermissionsImplementation.Current;
    }
}

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        /// <summary>
        /// The stream getter and the dispose callback are never called here; DataArray reads the
        /// file at FilePath again on each access.
        /// </summary>
        public FileData(string filePath, string fileName, Func<Stream> streamGetter, Action<bool> dispose = null) { FilePath = filePath; FileName = fileName; }
        public string FilePath { get; }
        public string FileName { get; }
        public byte[] DataArray => File.ReadAllBytes(FilePath);
    }

    public interface IFilePicker
    {
        Task<FileData> PickFile(string[] allowedTypes = null);
    }
}

namespace Plugin.FilePicker
{
    using Plugin.FilePicker.Abstractions;

    public static class CrossFilePicker
    {
        public static IFilePicker Current { get; } = new FilePickerImplementation();
    }

    public class FilePickerImplementation : IFilePicker
    {
        public Task<FileData> PickFile(string[] allowedTypes = null) =>
            Activities.External(() => Device.NextPick() is string p ? new FileData(p, Path.GetFileName(p), () => File.OpenRead(p)) : null);
    }
}

namespace ZXing.Mobile
{
    // The camera scanner returns the next code queued by the start's `scan CODE`, or null (cancelled) when none is queued.
    public class MobileBarcodeScanner
    {
        public static void Initialize(Application app) { }
        public Task<ZXing.Result> Scan() => Activities.External(() =>
            Device.NextScan() is string code ? new ZXing.Result(code, null, null, ZXing.BarcodeFormat.All_1D) : null);
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id);
    }

    public class FileProvider : Java.Lang.Object
    {
        /// <summary>
        /// Checks only that the authority is listed, and builds the URI from the bare file name
        /// without checking the file against configured paths as AndroidX does; AndroidX throws
        /// IllegalArgumentException where this throws ArgumentException.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) =>
            Array.IndexOf(ResTable.Authorities, authority) < 0 ? throw new ArgumentException("Couldn't find meta-data for provider with authority " + authority) :
            new Android.Net.Uri("content://" + authority + "/" + file.Name, file.AbsolutePath);
    }
}

namespace AndroidX.Core.App
{
    public class NotificationCompat : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            string title, text;
            public Builder(Context context, string channelId) { }
            public Builder SetContentTitle(string t) { title = t; return this; }
            public Builder SetContentText(string t) { text = t; return this; }
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Notification Build() => new Notification { title = title, text = text };
        }
    }

    public class NotificationManagerCompat : Java.Lang.Object
    {
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();
        public void Notify(int id, Notification notification) => Device.Event("notification", notification.title + ": " + notification.text);
    }
}
