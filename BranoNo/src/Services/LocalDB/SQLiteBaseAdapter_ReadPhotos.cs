/*
 * Shows Table_Photos records as list rows of a name and a bitmap, inflating photos_listview_row
 * once per new row and reusing it through a ContactsViewHolder stored in the Tag.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using BranoNo.DataStructures;

namespace BranoNo.Services.LocalDB
{
    [Activity(Label = "SQLiteBaseAdapter_ReadPhotos")]
    public class SQLiteBaseAdapter_ReadPhotos : BaseAdapter<Table_Photos>
    {
        public class ContactsViewHolder : Java.Lang.Object
        {
            public TextView photo_name { get; set; }
            public ImageView photo_bitmap { get; set; }
        }

        /// <summary>
        /// The backing list; GetAllData returns this same instance.
        /// </summary>
        IList<Table_Photos> readPhotosList;
        LayoutInflater mInflater;
        Context activity;
        public SQLiteBaseAdapter_ReadPhotos(Context context, IList<Table_Photos> results)
        {
            activity = context;
            readPhotosList = results;
            mInflater = (LayoutInflater)activity.GetSystemService(Context.LayoutInflaterService);
        }
        public override int Count
        {
            get
            {
                return readPhotosList.Count;
            }
        }
        public override long GetItemId(int position)
        {
            return position;
        }

        public override Table_Photos this[int position]
        {
            get { return readPhotosList[position]; }
        }

        /// <summary>
        /// Only fresh rows run FindViewById, and recycled rows take the holder from their Tag. Both
        /// name and image are overwritten each time, so no earlier photo stays on a reused view.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ContactsViewHolder holder = null;
            if (convertView == null)
            {
                convertView = mInflater.Inflate(Resource.Layout.photos_listview_row, null);
                holder = new ContactsViewHolder();
                holder.photo_name = convertView.FindViewById<TextView>(Resource.Id.photos_photo_name);
                holder.photo_bitmap = convertView.FindViewById<ImageView>(Resource.Id.photo_photo_bitmap);
                convertView.Tag = holder;
            }
            else
            {
                holder = convertView.Tag as ContactsViewHolder;
            }

            holder.photo_name.Text = readPhotosList[position].photo_name;
            // The bitmap comes already built on the record; this adapter does no loading or
            // scaling.
            holder.photo_bitmap.SetImageBitmap(readPhotosList[position].photo_bitmap);
            // Every row gets the same default background, and no row here is highlighted.
            convertView.SetBackgroundResource(Resource.Drawable.rectangle3); // domyslny

            return convertView;
        }

        public IList<Table_Photos> GetAllData()
        {
            return readPhotosList;
        }
    }
}
