/*
 * Static holders that share one file, one directory and one bitmap across the app.
 */
using Android.Graphics;
using Android.Media;
using Java.IO;

namespace BranoNo
{
    public static class MyApp
    {
        public static File _file;
        public static File _dir;
        public static Bitmap _bitmap;
    }
}
