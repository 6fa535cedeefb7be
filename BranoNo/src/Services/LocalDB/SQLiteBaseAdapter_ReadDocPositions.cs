/*
 * Binds Table_ReadDocPositionInfo records to rows inflated from docpositioninfo_listview_row,
 * reusing row views through a ContactsViewHolder kept in the Tag. Each row shows the counted
 * quantity, code, name and index, colors the name red when it equals the localized
 * str20_NiePasujaceKody text prefixed with "? ", and uses Kolor together with the p11 and Par0
 * flags to pick the status icon and whether target and difference quantities appear. The row whose
 * code equals Parametry.Par06_last_kod gets the rectangle1_listview background. Parametry is read
 * here, but SetParametersForDocType is not called.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Media;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using BranoNo.Configuration;
using BranoNo.DataStructures;
using Xamarin.Essentials;

namespace BranoNo.Services.LocalDB
{
    [Activity(Label = "SQLiteBaseAdapter_ReadDocPositions")]
    public class SQLiteBaseAdapter_ReadDocPositions : BaseAdapter<Table_ReadDocPositionInfo>
    {
        public class ContactsViewHolder : Java.Lang.Object
        {
            public TextView txtIloscZad { get; set; }
            public TextView txtIloscSpis { get; set; }
            public TextView txtIloscRoznica { get; set; }
            public TextView txtKod { get; set; }
            public TextView txtNazwa { get; set; }
            public TextView txtIndeks { get; set; }
            public ImageView kolorinfo { get; set; }
        }
        IList<Table_ReadDocPositionInfo> readdocpositioninfoListArrayList;
        LayoutInflater mInflater;
        Context activity;
        public SQLiteBaseAdapter_ReadDocPositions(Context context, IList<Table_ReadDocPositionInfo> results)
        {
            activity = context;
            readdocpositioninfoListArrayList = results;
            mInflater = (LayoutInflater)activity.GetSystemService(Context.LayoutInflaterService);
        }
        public override int Count
        {
            get
            {
                return readdocpositioninfoListArrayList.Count;
            }
        }
        public override long GetItemId(int position)
        {
            return position;
        }

        public override Table_ReadDocPositionInfo this[int position]
        {
            get { return readdocpositioninfoListArrayList[position]; }
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Built on every call from the string resource; a name turns red only if it matches
            // this text exactly, including the leading question mark and space.
            String str20_NiePasujaceKody = "? " + this.activity.GetString(Resource.String.str20_NiePasujaceKody);

            ColorStateList redcolor = ColorStateList.ValueOf(Color.Red);
            ColorStateList bluecolor = ColorStateList.ValueOf(new Color(0, 0, 255 - 34)); // ciemnoniebieski

            ContactsViewHolder holder = null;
            if (convertView == null)
            {
                convertView = mInflater.Inflate(Resource.Layout.docpositioninfo_listview_row, null);
                holder = new ContactsViewHolder();
                holder.txtIloscZad = convertView.FindViewById<TextView>(Resource.Id.readdocpositioninfo_row_txtIloscZad);
                holder.txtIloscSpis = convertView.FindViewById<TextView>(Resource.Id.readdocpositioninfo_row_txtIloscSpis);
                holder.txtIloscRoznica = convertView.FindViewById<TextView>(Resource.Id.readdocpositioninfo_row_txtIloscRoznica);
                holder.txtKod = convertView.FindViewById<TextView>(Resource.Id.readdocpositioninfo_row_txtKod);
                holder.txtNazwa = convertView.FindViewById<TextView>(Resource.Id.readdocpositioninfo_row_txtNazwa);
                holder.txtIndeks = convertView.FindViewById<TextView>(Resource.Id.readdocpositioninfo_row_txtIndeks);
                holder.kolorinfo = convertView.FindViewById<ImageView>(Resource.Id.readdocpositioninfo_row_kolorinfo);
                convertView.Tag = holder;
            }
            else
            {
                holder = convertView.Tag as ContactsViewHolder;
            }

            holder.txtIloscSpis.Text = readdocpositioninfoListArrayList[position].IloscSpisana.ToString();
            holder.txtKod.Text = readdocpositioninfoListArrayList[position].KodKreskowy;
            holder.txtNazwa.Text = readdocpositioninfoListArrayList[position].Nazwa;

            // This is plain string equality against the displayed name. One of the two colors is
            // always set, so a recycled view that was red goes back to blue for an ordinary name.
            if (holder.txtNazwa.Text == str20_NiePasujaceKody)
            {
                holder.txtNazwa.SetTextColor(redcolor);
            }
            else
            {
                holder.txtNazwa.SetTextColor(bluecolor);
            }

            holder.txtIndeks.Text = readdocpositioninfoListArrayList[position].Indeks;

            // Kolor 0 shows dashes for target and difference; a nonzero Kolor shows question marks
            // when targets are hidden, else the stored values. Example: Kolor 2 with targets
            // visible gives pozycja_zmodyfikowana_ostatnio, while Kolor 3 or any other nonzero
            // value besides 1 and 2 gives pozycja_niemodyfikowana.
            int kolor = readdocpositioninfoListArrayList[position].Kolor;
            if (kolor == 0)
            {
                holder.kolorinfo.SetImageResource(Resource.Drawable.icon26);
                holder.txtIloscZad.Text = "-";
                holder.txtIloscRoznica.Text = "-";
            }
            else
            {
                // A użytkownik nie jest kierownikiem ?
                if (BranoNo.Configuration.Parametry.p11_ukrywac_zadane_ilosci_dla_niekierownika &&
                    !BranoNo.Configuration.Parametry.Par0_kierownik)
                {
                    // The icon falls back to icon26 as for Kolor 0, so hidden rows differ from
                    // Kolor 0 rows only by showing question marks instead of dashes.
                    holder.kolorinfo.SetImageResource(Resource.Drawable.icon26);
                    holder.txtIloscZad.Text = "?";
                    holder.txtIloscRoznica.Text = "?";
                }
                else
                {
                    holder.txtIloscZad.Text = readdocpositioninfoListArrayList[position].IloscZadana.ToString();
                    // IloscRoznica is shown as stored on the record; nothing here derives it from
                    // the target and counted quantities.
                    holder.txtIloscRoznica.Text = readdocpositioninfoListArrayList[position].IloscRoznica.ToString();

                    if (kolor == 1)
                        holder.kolorinfo.SetImageResource(Resource.Drawable.icon10); // zółty
                    else if (kolor == 2)
                        holder.kolorinfo.SetImageResource(Resource.Drawable.pozycja_zmodyfikowana_ostatnio); // granatowyny
                    else
                        holder.kolorinfo.SetImageResource(Resource.Drawable.pozycja_niemodyfikowana); // zielono-zółty
                }
            }

            // Compares the displayed code with Par06_last_kod, so every row sharing that code is
            // highlighted; the else branch resets the background so a recycled view drops an old
            // highlight.
            if (holder.txtKod.Text == Parametry.Par06_last_kod)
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
        /// Returns the list passed to the constructor, the same instance the rows are drawn from.
        /// </summary>
        public IList<Table_ReadDocPositionInfo> GetAllData()
        {
            return readdocpositioninfoListArrayList;
        }


    }
}
