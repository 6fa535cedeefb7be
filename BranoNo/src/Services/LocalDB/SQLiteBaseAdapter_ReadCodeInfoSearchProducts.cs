/*
 * Adapts a caller-supplied list of Table_ReadCodeInfoSimple items to an Android list view of
 * product search results. The constructor keeps the list and gets a layout inflater from the
 * context. Count, the indexer and GetItemId read that list by position, and GetView fills one row
 * from the item at the given position. Rows use the view-holder pattern: TextViews are looked up
 * once when a row is inflated, kept in a ContactsViewHolder in the view's Tag, and reused when the
 * list recycles the view. A flag fixed at construction decides whether the index column shows one
 * line or four.
 */
namespace BranoNo.Services.LocalDB
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using BranoNo.Configuration;
    using BranoNo.DataStructures;

    [Activity(Label = "SQLiteBaseAdapter_ReadCodeInfoSearchProducts")]
    public class SQLiteBaseAdapter_ReadCodeInfoSearchProducts : BaseAdapter<Table_ReadCodeInfoSimple>
    {
        /// <summary>
        /// Held by reference and never copied, so Count and GetView always read the caller's
        /// current list; the list view shows later changes only after the adapter is told its data
        /// changed.
        /// </summary>
        IList<Table_ReadCodeInfoSimple> readcodeinfoListArrayList;
        LayoutInflater mInflater;
        Context activity;
        /// <summary>
        /// Set once in the constructor. When false, GetView writes only the index and leaves
        /// txtIndeksOpis as the layout defines it.
        /// </summary>
        bool _showExtendedProductInfo;

        public SQLiteBaseAdapter_ReadCodeInfoSearchProducts(Context context, IList<Table_ReadCodeInfoSimple> results, bool showExtendedProductInfo = false)
        {
            activity = context;
            _showExtendedProductInfo = showExtendedProductInfo;
            this.readcodeinfoListArrayList = results;
            // The inflater is fetched once here, so GetView does not have to ask the context for
            // it on every row.
            this.mInflater = (LayoutInflater)activity.GetSystemService(Context.LayoutInflaterService);
        }

        public override int Count
        {
            get { return this.readcodeinfoListArrayList.Count; }
        }

        /// <summary>
        /// The position doubles as the row id, so ids are not stable: after an insert or removal,
        /// the same item reports a different id.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override Table_ReadCodeInfoSimple this[int position]
        {
            get { return this.readcodeinfoListArrayList[position]; }
        }

        /// <summary>
        /// Called by the list for each visible row. convertView is null when a fresh row must be
        /// built; otherwise it is an earlier row being recycled, with its holder already in Tag.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            string noProduct = "? " + activity.GetString(Resource.String.ScanProductsView_No_product);

            bool first = false;

            ContactsViewHolder holder = null;
            if (convertView == null)
            {
                // The layout is inflated with no parent, so the root element's layout parameters
                // from the XML are not resolved against the list.
                convertView = mInflater.Inflate(Resource.Layout.ReadCodeInfoSearchProducts_ListView, null);
                first = false;

                holder = new ContactsViewHolder();

                holder.txtKodKreskowy = convertView.FindViewById<TextView>(Resource.Id.txtKodKreskowy);
                holder.txtNazwa = convertView.FindViewById<TextView>(Resource.Id.txtNazwa);

                holder.txtIndeks = convertView.FindViewById<TextView>(Resource.Id.txtIndeks);
                holder.txtIndeksOpis = convertView.FindViewById<TextView>(Resource.Id.txtIndeksOpis);

                if (first)
                {
                    holder.txtCenaZ = convertView.FindViewById<TextView>(Resource.Id.txtCenaZ);
                    holder.txtCenaS = convertView.FindViewById<TextView>(Resource.Id.txtCenaS);
                    holder.txtStanM = convertView.FindViewById<TextView>(Resource.Id.txtStanM);
                }

                // Storing the holder in Tag lets later calls for this recycled view skip every
                // FindViewById lookup, which only happens on inflate.
                convertView.Tag = holder;
            }
            else
            {
                holder = convertView.Tag as ContactsViewHolder;
            }

            // The barcode and name are overwritten on every call, so a recycled row never shows
            // text from the item it displayed before.
            holder.txtKodKreskowy.Text = readcodeinfoListArrayList[position].KodKreskowy.ToString();
            holder.txtNazwa.Text = readcodeinfoListArrayList[position].Nazwa;

            if (_showExtendedProductInfo)
            {
                Android.Content.Res.Resources res = activity.Resources;
                // The four labels are joined with Environment.NewLine (a single line feed on
                // Android), so txtIndeksOpis shows them as four lines beside the four value lines
                // written to txtIndeks.
                holder.txtIndeksOpis.Text = res.GetString(Resource.String.ScanProductsView_ID_Załóżka) + System.Environment.NewLine + res.GetString(Resource.String.ScanProductsView_ID_Indeks) + System.Environment.NewLine + res.GetString(Resource.String.ScanProductsView_ID_Jednostka) + System.Environment.NewLine + res.GetString(Resource.String.ScanProductsView_ID_Cena);

                // The value column stacks Indeks, Jednostka, CenaZaJednostke and Gramatura in that
                // order, one per line. A null Jednostka simply adds an empty line, because string
                // concatenation treats null as empty.
                holder.txtIndeks.Text = readcodeinfoListArrayList[position].Indeks.ToString() + System.Environment.NewLine + readcodeinfoListArrayList[position].Jednostka + System.Environment.NewLine + readcodeinfoListArrayList[position].CenaZaJednostke + System.Environment.NewLine + readcodeinfoListArrayList[position].Gramatura;
            }
            else
            {
                // Without extended info, only the index is written; txtIndeksOpis is not touched
                // on this path.
                holder.txtIndeks.Text = readcodeinfoListArrayList[position].Indeks.ToString();
            }


            if (first)
            {
                holder.txtCenaS.Text = readcodeinfoListArrayList[position].CenaPC2.HasValue ? System.Convert.ToDecimal(readcodeinfoListArrayList[position].CenaPC2).ToString("N") : "";
            }
            if (readcodeinfoListArrayList[position].KodKreskowy.ToString() != "")
            {

                int int_kolor = readcodeinfoListArrayList[position].Kolor;

                if (first)
                {
                    if (!Parametry.Par0_kierownik)
                    {
                        holder.txtCenaZ.Text = (readcodeinfoListArrayList[position].CenaPC.HasValue) ? "?" : "";
                        holder.txtStanM.Text = (readcodeinfoListArrayList[position].IloscPC.HasValue) ? "?" : "";
                    }
                    else
                    {
                        holder.txtCenaZ.Text = (readcodeinfoListArrayList[position].CenaPC.HasValue) ? System.Convert.ToDecimal(readcodeinfoListArrayList[position].CenaPC).ToString("N") : "";
                        holder.txtStanM.Text = readcodeinfoListArrayList[position].IloscPC.ToString();
                    }
                }
            }
            else if (first)
            {
                holder.txtCenaZ.Text = (""); // blank out the info if the product is unknown
                holder.txtCenaS.Text = ("");
                holder.txtStanM.Text = (""); // blank out the info if the product is unknown
            }

            return convertView;
        }

        /// <summary>
        /// Returns the adapter's own list instance, so edits made through it change what this
        /// adapter shows once the list view refreshes.
        /// </summary>
        public IList<Table_ReadCodeInfoSimple> GetAllData()
        {
            return this.readcodeinfoListArrayList;
        }

        /// <summary>
        /// Derives from Java.Lang.Object because View.Tag in Xamarin.Android only stores Java
        /// objects, so a plain C# class could not be kept there.
        /// </summary>
        public class ContactsViewHolder : Java.Lang.Object
        {
            public TextView txtKodKreskowy { get; set; }
            public TextView txtNazwa { get; set; }

            public TextView txtIndeks { get; set; }
            public TextView txtIndeksOpis { get; set; }

            public TextView txtCenaZ { get; set; }
            public TextView txtCenaS { get; set; }
            public TextView txtStanM { get; set; }
        }
    }
}
