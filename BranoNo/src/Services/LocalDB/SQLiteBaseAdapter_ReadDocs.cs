/*
 * Binds DocTable1 records to rows inflated from docinfo_listview_row, reusing row views through a
 * ContactsViewHolder kept in the Tag. Besides name, type, record count and counted quantity, each
 * row gets an export icon chosen from DocDoEksportu and DocSendStatus. It also gets a Kolor icon
 * and a target quantity filtered by the p11 and Par0 flags after Parametry.SetParametersForDocType
 * is applied for the row's DocType. A row whose name equals Parametry.Par06_last_docname gets a
 * highlighted background.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using BranoNo.Configuration;
using BranoNo.DataStructures;


namespace BranoNo.Services.LocalDB
{
    [Activity(Label = "SQLiteBaseAdapter_ReadDocs")]
    public class SQLiteBaseAdapter_ReadDocs : BaseAdapter<DocTable1>
    {
        public class ContactsViewHolder : Java.Lang.Object
        {
            public TextView txtDocName { get; set; }
            public TextView txtDocType { get; set; }
            public TextView txtDocIloscPoz { get; set; }
            public TextView txtDocIloscZadana { get; set; }
            public TextView txtDocIloscSpisana { get; set; }
            public ImageView kolorinfo { get; set; }
            public ImageView eksportinfo { get; set; }
        }




        /// <summary>
        /// The backing list is shared with callers through GetAllData; Count and GetView index it
        /// directly.
        /// </summary>
        IList<DocTable1> readdocsinfoListArrayList;
        LayoutInflater mInflater;
        Context activity;
        public SQLiteBaseAdapter_ReadDocs(Context context, IList<DocTable1> results)
        {
            activity = context;
            readdocsinfoListArrayList = results;
            mInflater = (LayoutInflater)activity.GetSystemService(Context.LayoutInflaterService);
        }
        public override int Count
        {
            get
            {
                return readdocsinfoListArrayList.Count;
            }
        }
        public override long GetItemId(int position)
        {
            return position;
        }

        public override DocTable1 this[int position]
        {
            get { return readdocsinfoListArrayList[position]; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ContactsViewHolder holder = null;
            if (convertView == null)
            {
                convertView = mInflater.Inflate(Resource.Layout.docinfo_listview_row, null);
                holder = new ContactsViewHolder();
                holder.txtDocName = convertView.FindViewById<TextView>(Resource.Id.readdocinfo_row_DocName);
                holder.txtDocType = convertView.FindViewById<TextView>(Resource.Id.readdocinfo_row_DocType);
                holder.txtDocIloscPoz = convertView.FindViewById<TextView>(Resource.Id.readdocinfo_row_docileposresult);
                holder.txtDocIloscZadana = convertView.FindViewById<TextView>(Resource.Id.readdocinfo_row_DocZadanychSztuk);
                holder.txtDocIloscSpisana = convertView.FindViewById<TextView>(Resource.Id.readdocinfo_row_DocSpisanychSztuk);
                holder.kolorinfo = convertView.FindViewById<ImageView>(Resource.Id.readdocinfo_row_kolorinfo);
                holder.eksportinfo = convertView.FindViewById<ImageView>(Resource.Id.readdocinfo_row_eksportinfo);
                convertView.Tag = holder;
            }
            else
            {
                holder = convertView.Tag as ContactsViewHolder;
            }

            holder.txtDocIloscPoz.Text = readdocsinfoListArrayList[position].DocIleRekordow.ToString();
            holder.txtDocName.Text = readdocsinfoListArrayList[position].DocName;
            holder.txtDocType.Text = readdocsinfoListArrayList[position].DocType;
            holder.txtDocIloscSpisana.Text = readdocsinfoListArrayList[position].DocIleSpisanychSztuk.ToString();

            int kolor = readdocsinfoListArrayList[position].Kolor;
            bool doeksportu = readdocsinfoListArrayList[position].DocDoEksportu;
            // DocSendStatus is nullable; a null value is not equal to 1, so it falls through to
            // the default icon.
            int? sendStatus = readdocsinfoListArrayList[position].DocSendStatus;

            // DocDoEksportu takes precedence over the send status. Example: true with status 1
            // gives icon39, false with status 1 gives Jezyk_Symbol_3, and false with status 0 or
            // null gives icon26.
            if (doeksportu == true)
            {
                holder.eksportinfo.SetImageResource(Resource.Drawable.icon39);
            }
            else if (sendStatus == 1)
            {
                holder.eksportinfo.SetImageResource(Resource.Drawable.Jezyk_Symbol_3);
            }
            else
            {
                holder.eksportinfo.SetImageResource(Resource.Drawable.icon26); // jezeli dokument nie jest do eksportu
            }


            // Kolor 0 gives icon26 and a dash; otherwise the target is shown unless hidden. Every
            // branch sets both the icon and the target text, so recycled views carry nothing over.
            if (kolor == 0)
            {
                holder.kolorinfo.SetImageResource(Resource.Drawable.icon26);
                holder.txtDocIloscZadana.Text = "-";
            }
            else
            {
                // Applied per row before p11 and Par0 are read, so the check below sees whatever
                // this DocType sets; rows with Kolor 0 skip it.
                BranoNo.Configuration.Parametry.SetParametersForDocType(readdocsinfoListArrayList[position].DocType);

                // A użytkownik nie jest kierownikiem ?
                if (BranoNo.Configuration.Parametry.p11_ukrywac_zadane_ilosci_dla_niekierownika &&
                    !BranoNo.Configuration.Parametry.Par0_kierownik)
                {
                    holder.kolorinfo.SetImageResource(Resource.Drawable.icon26);
                    holder.txtDocIloscZadana.Text = "?";
                }
                else
                {
                    holder.txtDocIloscZadana.Text = readdocsinfoListArrayList[position].DocIleZadanychSztuk.ToString();

                    // Kolor 1 gives icon10, while 2 and every other nonzero value give icon27.
                    if (kolor == 1)
                        holder.kolorinfo.SetImageResource(Resource.Drawable.icon10); // zółty
                    else if (kolor == 2)
                        holder.kolorinfo.SetImageResource(Resource.Drawable.icon27); // zielonyny
                    else
                        holder.kolorinfo.SetImageResource(Resource.Drawable.icon27); // zielonyny
                }
            }

            // Matches on the displayed name, so any row whose DocName equals Par06_last_docname is
            // highlighted; the else branch restores the default background for recycled views.
            if (holder.txtDocName.Text == Parametry.Par06_last_docname)
            {
                convertView.SetBackgroundResource(Resource.Drawable.rectangle1_listview);
            }
            else
            {
                convertView.SetBackgroundResource(Resource.Drawable.rectangle3); // domyslny
            }


            return convertView;
        }

        /// <summary>
        /// Returns the backing list itself.
        /// </summary>
        public IList<DocTable1> GetAllData()
        {
            return readdocsinfoListArrayList;
        }
    }
}
