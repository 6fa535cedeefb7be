// Stand-in of the Android host: Android.Graphics, Android.Media, Android.Net, Android.Provider and Android.Bluetooth.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using AndroidStandIn;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;
        public Color(int argb) { this.argb = argb; }
        public Color(int r, int g, int b) : this(r, g, b, 255) { }
        public Color(int r, int g, int b, int a) { argb = (a << 24) | (r << 16) | (g << 8) | b; }
        public static implicit operator int(Color c) => c.argb;
        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public static Color Green => new Color(unchecked((int)0xFF008000));
        public static Color LightGreen => new Color(unchecked((int)0xFF90EE90));
        public static Color Orange => new Color(unchecked((int)0xFFFFA500));
        public static Color OrangeRed => new Color(unchecked((int)0xFFFF4500));
        public static Color Yellow => new Color(unchecked((int)0xFFFFFF00));
    }

    public class Matrix : Java.Lang.Object
    {
        /// <summary>
        /// Only sums rotations and multiplies scale factors, so the order of calls and any
        /// translation are lost, unlike Android's Matrix, which composes full transforms.
        /// </summary>
        internal float rotate, sx = 1, sy = 1;
        public bool PostRotate(float degrees) { rotate += degrees; return true; }
        public bool PreScale(float sx, float sy) { this.sx *= sx; this.sy *= sy; return true; }
    }

    public sealed class Bitmap : Java.Lang.Object
    {
        internal Bitmap(int w, int h)
        {
            if (w <= 0 || h <= 0) throw new ArgumentException("width and height must be > 0");
            Width = w; Height = h;
        }
        public int Width { get; }
        public int Height { get; }
        public int ByteCount => IsRecycled ? 0 : Width * Height * 4;
        public bool IsRecycled { get; private set; }
        public void Recycle() { IsRecycled = true; }
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap(dstWidth, dstHeight);
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            // Ignores the source pixels, x and y, and swaps width and height only when the
            // rotation, cut to whole quarter turns, is odd: 640x480 with 90 degrees gives 480x640,
            // but 45 degrees gives 640x480 where Android would give the rotated bounding box.
            int w = (int)Math.Round(width * m.sx), h = (int)Math.Round(height * m.sy);
            return ((int)m.rotate / 90) % 2 == 0 ? new Bitmap(w, h) : new Bitmap(h, w);
        }
    }

    public static class BitmapFactory
    {
        // Reads the size of a JPEG (SOFn marker) or PNG (IHDR); the pixels are not kept.
        public static Bitmap DecodeFile(string pathName)
        {
            try
            {
                var b = File.ReadAllBytes(pathName);
                if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P')
                    return new Bitmap(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
                for (int i = 2; i + 9 < b.Length && b[i] == 0xFF; i += 2 + (b[i + 2] << 8 | b[i + 3]))
                    if (b[i + 1] >= 0xC0 && b[i + 1] <= 0xC3)
                        return new Bitmap(b[i + 7] << 8 | b[i + 8], b[i + 5] << 8 | b[i + 6]);
            }
            catch (Exception) { }
            return null;
        }
    }
}

namespace Android.Media
{
    public enum Stream { Music = 3 }

    // Sounds are not played here.
    public class SoundPool : Java.Lang.Object
    {
        int loaded;
        public SoundPool(int maxStreams, Stream streamType, int srcQuality) { }
        public int Load(Context context, int resId, int priority) => ++loaded;
        public int Play(int soundID, float leftVolume, float rightVolume, int priority, int loop, float rate) => soundID;
    }

    public class MediaScannerConnection : Java.Lang.Object
    {
        public interface IOnScanCompletedListener { }
        /// <summary>
        /// Does nothing, and the callback is never called, unlike Android, which scans the files
        /// and then reports each one to it.
        /// </summary>
        public static void ScanFile(Context context, string[] paths, string[] mimeTypes, IOnScanCompletedListener callback) { }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string uri;
        internal readonly string LocalPath;
        internal Uri(string uri, string localPath) { this.uri = uri; LocalPath = localPath; }
        public static Uri Parse(string uriString) => new Uri(uriString, uriString != null && uriString.StartsWith("file://") ? uriString.Substring(7) : null);
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath, file.AbsolutePath);
        public string Scheme => uri.Split(':')[0];
        public override string ToString() => uri;
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";
    }

    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";
            public static string GetString(ContentResolver resolver, string name) => name == AndroidId ? Device.AndroidId() : null;
        }
    }
}

namespace Android.Bluetooth
{
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();
        /// <summary>
        /// Always true here; Android's adapter reports whether Bluetooth is switched on.
        /// </summary>
        public bool IsEnabled => true;
        public ICollection<BluetoothDevice> BondedDevices => Device.Printers.Select(n => new BluetoothDevice(n)).ToList();
    }

    public sealed class BluetoothDevice : Java.Lang.Object
    {
        internal BluetoothDevice(string name) { Name = name; }
        public string Name { get; }
        public OS.ParcelUuid[] GetUuids() => new[] { new OS.ParcelUuid(Java.Util.UUID.FromString("00001101-0000-1000-8000-00805f9b34fb")) };
        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket(Name);
    }

    // The printer's bytes are appended to <storage>/.bt/<name>.prn; it never answers.
    public sealed class BluetoothSocket : Java.Lang.Object
    {
        readonly string name;
        internal BluetoothSocket(string name) { this.name = name; }
        public bool IsConnected => OutputStream != null;
        public System.IO.Stream OutputStream { get; private set; }
        public System.IO.Stream InputStream { get; } = new MemoryStream();
        public void Connect() => OutputStream = new FileStream(Device.PrinterFile(name), FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
        public Task ConnectAsync() { Connect(); return Task.CompletedTask; }
        public void Close() { OutputStream?.Dispose(); OutputStream = null; }
    }
}
