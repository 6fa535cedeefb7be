/*
 * Binds DocTable1 records to rows inflated from docsinfo_listview_row, keeping each row's child
 * views in a ContactsViewHolder stored in the Tag so recycled rows skip the lookups. Tapping the
 * first table row of any list row flips the global Parametry.Par56_ShowSecondLineDocHead flag,
 * which shows or hides the second and third table rows in every row once the list redraws. Each
 * row's Kolor, together with the p11 and Par0 flags read after Parametry.SetParametersForDocType
 * runs for its DocType, picks the status icon and whether the target quantity is shown.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using BranoNo.DataStructures;
using Android.App;
using Android.Content;
using BranoNo.Configuration;

namespace BranoNo.Services.LocalDB
{
    [Activity(Label = "SQLiteBaseAdapter_ReadDocInfo")]
    public class SQLiteBaseAdapter_ReadDocInfo : BaseAdapter<DocTable1>
    {
        /// <summary>
        /// Holds the child views of one inflated row; it derives from Java.Lang.Object because
        /// View.Tag only accepts Java objects.
        /// </summary>
        public class ContactsViewHolder : Java.Lang.Object
        {
            public TextView txtDocName { get; set; }
            public TextView txtDocType { get; set; }
            public TextView txtDocIloscPoz { get; set; }
            public TextView txtDocIloscZadana { get; set; }
            public TextView txtDocIloscSpisana { get; set; }
            public ImageView kolorinfo { get; set; }

            public TableRow tableRow_linia1 { get; set; }
            public TableRow tableRow_linia2 { get; set; }
            public TableRow tableRow_linia3 { get; set; }
            public ImageView lessOrMore { get; set; }

        }
        /// <summary>
        /// The same list instance the caller passed in and GetAllData hands back; Count, the
        /// indexer and GetView all read it directly.
        /// </summary>
        IList<DocTable1> contactListArrayList;
        LayoutInflater mInflater;
        Context activity;
        public SQLiteBaseAdapter_ReadDocInfo(Context context, IList<DocTable1> results)
        {
            activity = context;
            contactListArrayList = results;
            mInflater = (LayoutInflater)activity.GetSystemService(Context.LayoutInflaterService);
        }
        public override int Count
        {
            get
            {
                return contactListArrayList.Count;
            }
        }
        public override long GetItemId(int position)
        {
            // The id is just the position, so an id names a slot rather than a particular document
            // and changes if the list order changes.
            return position;
        }

        public override DocTable1 this[int position]
        {
            get { return contactListArrayList[position]; }
        }
        /// <summary>
        /// With no view to recycle, a row is inflated, wired and tagged; otherwise its holder comes
        /// back from the Tag and the shared flag is reapplied. Either way the texts and Kolor icon
        /// are then refilled from the record at position.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {

            ContactsViewHolder holder = null;
            if (convertView == null)
            {
                convertView = mInflater.Inflate(Resource.Layout.docsinfo_listview_row, null);
                holder = new ContactsViewHolder();
                holder.txtDocName = convertView.FindViewById<TextView>(Resource.Id.docinfo_DocName);
                holder.txtDocType = convertView.FindViewById<TextView>(Resource.Id.docinfo_DocType);
                holder.txtDocIloscPoz = convertView.FindViewById<TextView>(Resource.Id.docinfo_docileposresult);
                holder.txtDocIloscZadana = convertView.FindViewById<TextView>(Resource.Id.docinfo_DocZadanychSztuk);
                holder.txtDocIloscSpisana = convertView.FindViewById<TextView>(Resource.Id.docinfo_DocSpisanychSztuk);
                holder.kolorinfo = convertView.FindViewById<ImageView>(Resource.Id.docinfo_kolorinfo);
                holder.lessOrMore = convertView.FindViewById<ImageView>(Resource.Id.docinfo_lessOrMore);
                holder.tableRow_linia1 = convertView.FindViewById<TableRow>(Resource.Id.docinfo_hidden_linia1);
                holder.tableRow_linia2 = convertView.FindViewById<TableRow>(Resource.Id.docinfo_hidden_linia2);
                holder.tableRow_linia3 = convertView.FindViewById<TableRow>(Resource.Id.docinfo_hidden_linia3);

                // This helps to not show the second row. Than we press the arrow to see the second rows.
                void local_action()
                {
                    // after client's entry
                    Parametry.Par56_ShowSecondLineDocHead = !Parametry.Par56_ShowSecondLineDocHead;
                    // The visibility is applied before saving, so the rows update even if saving
                    // the parameters fails; the list redraws the other rows with the new setting.
                    local_action2();
                    NotifyDataSetChanged();
                    Parametry.SaveParameters();
                }

                // Works on the holder captured when this view was inflated, so a tap always acts
                // on the view that was tapped, whatever position it shows now; false gives Gone
                // and iconc, true gives Visible and icona.
                void local_action2()
                {
                    // initialization on startup
                    if (!Parametry.Par56_ShowSecondLineDocHead)
                    {
                        holder.tableRow_linia2.Visibility = ViewStates.Gone;
                        holder.tableRow_linia3.Visibility = ViewStates.Gone;
                        holder.lessOrMore.SetImageResource(Resource.Drawable.iconc);
                    }
                    else
                    {
                        holder.tableRow_linia2.Visibility = ViewStates.Visible;
                        holder.tableRow_linia3.Visibility = ViewStates.Visible;
                        holder.lessOrMore.SetImageResource(Resource.Drawable.icona);
                    }
                }
                // Applied when the row is built; a reused row gets the current state below.
                local_action2();
                // The handler is attached only when the view is first created, so a recycled view
                // never gains a second handler and one tap flips the flag once.
                holder.tableRow_linia1.Click += (sender, e) => local_action();


                convertView.Tag = holder;
            }
            else
            {
                holder = convertView.Tag as ContactsViewHolder;
                holder.tableRow_linia2.Visibility = holder.tableRow_linia3.Visibility = Parametry.Par56_ShowSecondLineDocHead ? ViewStates.Visible : ViewStates.Gone;
                holder.lessOrMore.SetImageResource(Parametry.Par56_ShowSecondLineDocHead ? Resource.Drawable.icona : Resource.Drawable.iconc);
            }

            holder.txtDocName.Text = (contactListArrayList[position].DocName).ToString();
            holder.txtDocType.Text = contactListArrayList[position].DocType;
            holder.txtDocIloscPoz.Text = contactListArrayList[position].DocIleRekordow.ToString();
            holder.txtDocIloscSpisana.Text = contactListArrayList[position].DocIleSpisanychSztuk.ToString();

            // Kolor 0 gives icon26 and a dash; any other value shows the target unless it is
            // hidden. Every branch sets both kolorinfo and txtDocIloscZadana, so a recycled view
            // keeps nothing from the document it showed before.
            int kolor = contactListArrayList[position].Kolor;
            if (kolor == 0)
            {
                holder.kolorinfo.SetImageResource(Resource.Drawable.icon26);
                holder.txtDocIloscZadana.Text = "-";
            }
            else
            {
                // Runs only for nonzero Kolor and before p11 and Par0 are read, so whatever it
                // sets for this DocType is in place for the check below.
                BranoNo.Configuration.Parametry.SetParametersForDocType(contactListArrayList[position].DocType);

                // A użytkownik nie jest kierownikiem ?
                if (BranoNo.Configuration.Parametry.p11_ukrywac_zadane_ilosci_dla_niekierownika &&
                    !BranoNo.Configuration.Parametry.Par0_kierownik)
                {
                    // The icon is forced to icon26 as well, so the row looks like a Kolor 0 row
                    // apart from the question mark.
                    holder.kolorinfo.SetImageResource(Resource.Drawable.icon26);
                    holder.txtDocIloscZadana.Text = "?";
                }
                else
                {
                    holder.txtDocIloscZadana.Text = contactListArrayList[position].DocIleZadanychSztuk.ToString();

                    // Example: Kolor 1 gives icon10, Kolor 2 gives icon27, and any other nonzero
                    // value such as 3 also falls through to icon27.
                    if (kolor == 1)
                        holder.kolorinfo.SetImageResource(Resource.Drawable.icon10); // zółty
                    else if (kolor == 2)
                        holder.kolorinfo.SetImageResource(Resource.Drawable.icon27); // zielonyny
                    else
                        holder.kolorinfo.SetImageResource(Resource.Drawable.icon27); // zielonyny
                }
            }
            return convertView;
        }

        /// <summary>
        /// Returns the backing list itself, not a copy.
        /// </summary>
        public IList<DocTable1> GetAllData()
        {
            return contactListArrayList;
        }
    }
}
