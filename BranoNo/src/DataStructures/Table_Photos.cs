/*
 * Pairs an Android Bitmap with a name; the class never creates or disposes the bitmap itself.
 */
using Android.Graphics;

namespace BranoNo.DataStructures
{
    public class Table_Photos
    {
        public Bitmap photo_bitmap { get; set; }
        public string photo_name { get; set; }
    }
}
