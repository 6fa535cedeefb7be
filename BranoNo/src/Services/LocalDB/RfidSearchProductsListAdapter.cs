/*
 * Android list adapter that shows RFID search results, one row per RfidSearchProductsTable entry.
 * Each row is inflated anew. Which fields appear depends on the EPC identification setting read
 * when the adapter is built: EPC mode shows the decoded EPC, otherwise TID and RSSI are shown.
 * Rows flag tags that are already registered and color the name by whether the product is in the
 * local base.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace BranoNo.Services.LocalDB
{
    [Activity(Label = "RfidSearchProductsListAdapter")]
    public class RfidSearchProductsListAdapter : BaseAdapter<BranoNo.DataStructures.RfidSearchProductsTable>
    {
        IList<BranoNo.DataStructures.RfidSearchProductsTable> tagsListArrayList;
        /// <summary>
        /// Read once in the constructor, so a later change of the setting does not affect an
        /// existing adapter.
        /// </summary>
        bool tagIdentityEPC;

        private LayoutInflater mInflater;
        Context activity;

        public RfidSearchProductsListAdapter(Context context, IList<BranoNo.DataStructures.RfidSearchProductsTable> results)
        {
            activity = context;
            tagIdentityEPC = BranoNo.Configuration.Parametry.Par513_RfidIdentyficationEPC;
            tagsListArrayList = results;
            mInflater = (LayoutInflater)activity.GetSystemService(Context.LayoutInflaterService);
        }

        public override int Count
        {
            get { return tagsListArrayList.Count; }
        }

        /// <summary>
        /// The row position doubles as the item id, so ids shift when items are inserted or
        /// removed.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override BranoNo.DataStructures.RfidSearchProductsTable this[int position]
        {
            get
            {
                return tagsListArrayList[position];
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var red = Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.Red);
            var bluelink = Android.Content.Res.ColorStateList.ValueOf(new Android.Graphics.Color(5, 92, 190));

            ContactsViewHolder holder = new ContactsViewHolder();

            // The recycled convertView is discarded and a new row is inflated on every call, so
            // the holder stored in Tag below is never read back here.
            convertView = mInflater.Inflate(Resource.Layout.rfid_search_list_item, null);

            holder.name = convertView.FindViewById<TextView>(Resource.Id.rfid_search_list_item_name);
            holder.epc = convertView.FindViewById<TextView>(Resource.Id.rfid_search_list_item_epc);
            holder.tid = convertView.FindViewById<TextView>(Resource.Id.rfid_search_list_item_tid);
            holder.tidCaption = convertView.FindViewById<TextView>(Resource.Id.rfid_search_list_item_tidCaption);
            holder.rssi = convertView.FindViewById<TextView>(Resource.Id.rfid_search_list_item_rssi);
            holder.rssiCaption = convertView.FindViewById<TextView>(Resource.Id.rfid_search_list_item_rssiCaption);
            holder.epc_decode = convertView.FindViewById<TextView>(Resource.Id.rfid_search_list_item_epc_decode);
            holder.epc_decodeCaption = convertView.FindViewById<TextView>(Resource.Id.rfid_search_list_item_epc_decodeCaption);
            holder.tag_alreadyRegistered = convertView.FindViewById<TextView>(Resource.Id.rfid_search_list_item_tagRegisteredInDocument);
            holder.tag_alreadyRegisteredCaption = convertView.FindViewById<TextView>(Resource.Id.rfid_search_list_item_tagRegisteredInDocumentCaption);
            // EPC identification hides TID and RSSI with their captions; otherwise the decoded EPC
            // and its caption are hidden. Gone also removes the space the views take.
            if (tagIdentityEPC)
            {
                holder.tid.Visibility = ViewStates.Gone;
                holder.tidCaption.Visibility = ViewStates.Gone;
                holder.rssi.Visibility = ViewStates.Gone;
                holder.rssiCaption.Visibility = ViewStates.Gone;
            }
            else
            {
                holder.epc_decode.Visibility = ViewStates.Gone;
                holder.epc_decodeCaption.Visibility = ViewStates.Gone;
            }
            if (tagsListArrayList[position].IsAlreadyRegistered)
            {
                holder.tag_alreadyRegistered.Visibility = ViewStates.Visible;
                holder.tag_alreadyRegisteredCaption.Visibility = ViewStates.Visible;
            }
            else
            {
                holder.tag_alreadyRegistered.Visibility = ViewStates.Gone;
                holder.tag_alreadyRegisteredCaption.Visibility = ViewStates.Gone;
            }
            convertView.Tag = holder;
            holder.name.Text = tagsListArrayList[position]?.Name;
            holder.epc.Text = tagsListArrayList[position]?.Epc;
            holder.tid.Text = tagsListArrayList[position]?.Tid;
            // A null RSSI leaves the field without text.
            holder.rssi.Text = tagsListArrayList[position]?.Rssi?.ToString();
            holder.epc_decode.Text = tagsListArrayList[position]?.EpcDecode;
            // Products missing from the local base get a red name; known ones get the blue link
            // color built from RGB (5, 92, 190).
            if (!tagsListArrayList[position].IsInBase)
            {
                holder.name.SetTextColor(red);
            }
            else
            {
                holder.name.SetTextColor(bluelink);
            }

            return convertView;
        }

        /// <summary>
        /// Returns the adapter's own list, not a copy, so changes a caller makes to it change what
        /// the adapter shows on its next refresh.
        /// </summary>
        public IList<BranoNo.DataStructures.RfidSearchProductsTable> GetAllData()
        {
            return tagsListArrayList;
        }

        /// <summary>
        /// Derives from Java.Lang.Object so that an instance can be stored in View.Tag.
        /// </summary>
        public class ContactsViewHolder : Java.Lang.Object
        {
            public TextView name { get; set; }
            public TextView epc { get; set; }
            public TextView tid { get; set; }
            public TextView tidCaption { get; set; }
            public TextView rssi { get; set; }
            public TextView rssiCaption { get; set; }
            public TextView epc_decode { get; set; }
            public TextView epc_decodeCaption { get; set; }
            public TextView tag_alreadyRegistered { get; set; }
            public TextView tag_alreadyRegisteredCaption { get; set; }
        }

    }
}
