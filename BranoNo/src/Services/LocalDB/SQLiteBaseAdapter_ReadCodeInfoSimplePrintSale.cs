/*
 * Adapts a list of Table_ReadCodeInfoSimple items to rows of a list view in the print-sale screen:
 * barcode, name, index, prices, stock and a status message. GetView inflates a row once and caches
 * its views in a ContactsViewHolder in the Tag, then writes the current item's values on every
 * call, since rows are recycled. Whether price and stock are written depends on txtCenaZ being
 * found in the layout. What those fields show depends on Parametry.Par0_kierownik. The status
 * message gets a background colour picked by exact match on its text, and an unknown product is
 * marked by comparing the row's name with a resource-based text.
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

    [Activity(Label = "SQLiteBaseAdapter_ReadCodeInfoSimplePrintSale")]
    public class SQLiteBaseAdapter_ReadCodeInfoSimplePrintSale : BaseAdapter<Table_ReadCodeInfoSimple>
    {
        /// <summary>
        /// The caller's list, held by reference. Count, the indexer and GetView all read it live.
        /// </summary>
        IList<Table_ReadCodeInfoSimple> readcodeinfoListArrayList;
        LayoutInflater mInflater;
        Context activity;
        /// <summary>
        /// Fixed for the adapter's lifetime, so every row uses the same index layout: one line or
        /// four.
        /// </summary>
        bool _showExtendedProductInfo;

        public SQLiteBaseAdapter_ReadCodeInfoSimplePrintSale(Context context, IList<Table_ReadCodeInfoSimple> results, bool showExtendedProductInfo = false)
        {
            activity = context;
            _showExtendedProductInfo = showExtendedProductInfo;
            this.readcodeinfoListArrayList = results;
            this.mInflater = (LayoutInflater)activity.GetSystemService(Context.LayoutInflaterService);
        }

        public override int Count
        {
            get { return this.readcodeinfoListArrayList.Count; }
        }

        /// <summary>
        /// The row id is just the position, so it follows the item's place in the list rather than
        /// the item itself.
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
        /// Builds or reuses the row view for one position and fills every field from the item
        /// there. Each field is written on every call, so the previous item's text or colour cannot
        /// remain on a recycled row.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // This text is compared with the row's name further down to spot an unknown product.
            // It only matches when Nazwa holds exactly "? " followed by the No_product resource
            // string.
            string noProduct = "? " + activity.GetString(Resource.String.ScanProductsView_No_product);

            bool first = false;

            ContactsViewHolder holder = null;
            if (convertView == null)
            {
                // The layout is inflated without a parent, so the root element's layout parameters
                // in the XML are not applied against the list.
                convertView = mInflater.Inflate(Resource.Layout.ReadCodeInfoSimplePrintSale_ListView, null);
                // True for freshly inflated views; a recycled view sets it from its holder below,
                // so price and stock text is refreshed for the current item.
                first = true;

                holder = new ContactsViewHolder();

                holder.txtKodKreskowy = convertView.FindViewById<TextView>(Resource.Id.txtKodKreskowy);
                holder.txtNazwa = convertView.FindViewById<TextView>(Resource.Id.txtNazwa);

                holder.txtIndeks = convertView.FindViewById<TextView>(Resource.Id.txtIndeks);
                holder.txtIndeksOpis = convertView.FindViewById<TextView>(Resource.Id.txtIndeksOpis);

                if (first)
                {
                    // Price and stock views are looked up only on this path. On a recycled row,
                    // whether the holder holds txtCenaZ is what enables price and stock writing.
                    holder.txtCenaZ = convertView.FindViewById<TextView>(Resource.Id.txtCenaZ);
                    holder.txtCenaS = convertView.FindViewById<TextView>(Resource.Id.txtCenaS);
                    holder.txtStanM = convertView.FindViewById<TextView>(Resource.Id.txtStanM);
                }

                // The status view is looked up for every new row, since the message and its colour
                // are set on every call.
                holder.txtKomunikat = convertView.FindViewById<TextView>(Resource.Id.txtKomunikat);

                convertView.Tag = holder;
            }
            else
            {
                holder = convertView.Tag as ContactsViewHolder;
                // If the layout has no txtCenaZ, FindViewById gave null at inflate time. first is
                // then false on reuse, and price and stock writing is skipped.
                first = holder.txtCenaZ != null;
            }

            holder.txtKodKreskowy.Text = readcodeinfoListArrayList[position].KodKreskowy.ToString();
            holder.txtNazwa.Text = readcodeinfoListArrayList[position].Nazwa;

            if (_showExtendedProductInfo)
            {
                Android.Content.Res.Resources res = activity.Resources;
                holder.txtIndeksOpis.Text = res.GetString(Resource.String.ScanProductsView_ID_Załóżka) + System.Environment.NewLine + res.GetString(Resource.String.ScanProductsView_ID_Indeks) + System.Environment.NewLine + res.GetString(Resource.String.ScanProductsView_ID_Jednostka) + System.Environment.NewLine + res.GetString(Resource.String.ScanProductsView_ID_Cena);

                // Four values, one per line: Indeks, Jednostka, CenaZaJednostke and Gramatura.
                // They sit beside the four labels in txtIndeksOpis.
                holder.txtIndeks.Text = readcodeinfoListArrayList[position].Indeks.ToString() + System.Environment.NewLine + readcodeinfoListArrayList[position].Jednostka + System.Environment.NewLine + readcodeinfoListArrayList[position].CenaZaJednostke + System.Environment.NewLine + readcodeinfoListArrayList[position].Gramatura;
            }
            else
            {
                holder.txtIndeks.Text = readcodeinfoListArrayList[position].Indeks.ToString();
            }

            if (first)
            {
                // CenaPC2 is shown to every user, formatted with "N" in the current culture. For
                // example, 1234.5 becomes "1,234.50" under en-US; a null value gives an empty
                // field.
                holder.txtCenaS.Text = readcodeinfoListArrayList[position].CenaPC2.HasValue ? System.Convert.ToDecimal(readcodeinfoListArrayList[position].CenaPC2).ToString("N") : "";
            }
            // A non-empty barcode marks a known product, whose price and stock are filled. An
            // empty barcode goes to the else branch, which clears all three price and stock
            // fields.
            if (readcodeinfoListArrayList[position].KodKreskowy.ToString() != "")
            {

                int int_kolor = readcodeinfoListArrayList[position].Kolor;


                if (first)
                {
                    // When Parametry.Par0_kierownik is false, CenaPC and IloscPC are hidden: the
                    // field shows "?" where a value exists and stays empty where it is null.
                    if (!Parametry.Par0_kierownik)
                    {
                        holder.txtCenaZ.Text = (readcodeinfoListArrayList[position].CenaPC.HasValue) ? "?" : "";
                        holder.txtStanM.Text = (readcodeinfoListArrayList[position].IloscPC.HasValue) ? "?" : "";
                    }
                    else
                    {
                        holder.txtCenaZ.Text = (readcodeinfoListArrayList[position].CenaPC.HasValue) ? System.Convert.ToDecimal(readcodeinfoListArrayList[position].CenaPC).ToString("N") : "";
                        // Nullable ToString gives an empty string when IloscPC has no value, so
                        // missing stock shows as blank rather than throwing.
                        holder.txtStanM.Text = readcodeinfoListArrayList[position].IloscPC.ToString();
                    }
                }
            }
            else if (first)
            {

                holder.txtCenaZ.Text = ("");// blank out the info if the product is unknown
                holder.txtCenaS.Text = ("");
                holder.txtStanM.Text = ("");// blank out the info if the product is unknown
            }

            // The message is written before the colour is chosen, because the colour checks below
            // read it back from the TextView.
            holder.txtKomunikat.Text = readcodeinfoListArrayList[position].Komunikat.ToString();
            // The background is set on every path, because a recycled row would otherwise keep the
            // colour of the item it showed before.
            if (holder.txtNazwa.Text != noProduct)
            {
                // Matching is exact and case-sensitive. "ZAPISZ ILOŚĆ" is yellow, "ZAPISANO" is
                // light green, and the five texts listed next are orange-red. Any other text,
                // including one with an extra space, falls through to white.
                if (holder.txtKomunikat.Text == "ZAPISZ ILOŚĆ")
                {
                    holder.txtKomunikat.SetBackgroundColor(Color.Yellow);
                }
                else if (holder.txtKomunikat.Text == "ZAPISANO")
                {
                    holder.txtKomunikat.SetBackgroundColor(Color.LightGreen);
                }
                else if (holder.txtKomunikat.Text == "NIEZAPISANO !" || holder.txtKomunikat.Text == "ANULOWANO ZAPIS" || holder.txtKomunikat.Text == "ANULOWANO WYDRUK" || holder.txtKomunikat.Text == "NIEZAPISANO DEMO!" || holder.txtKomunikat.Text == "DEMO!")
                {
                    holder.txtKomunikat.SetBackgroundColor(Color.OrangeRed);
                }

                else
                {
                    holder.txtKomunikat.SetBackgroundColor(Color.White);
                }
            } else
            {
                // A row whose name equals noProduct is always orange-red, whatever its message
                // says.
                holder.txtKomunikat.SetBackgroundColor(Color.OrangeRed);
            }

            return convertView;
        }

        /// <summary>
        /// Returns the same list instance the adapter reads, not a snapshot.
        /// </summary>
        public IList<Table_ReadCodeInfoSimple> GetAllData()
        {
            return this.readcodeinfoListArrayList;
        }

        /// <summary>
        /// Derives from Java.Lang.Object so it can be stored in View.Tag. Price and stock
        /// properties stay null when the layout lacks those views, and GetView relies on that.
        /// </summary>
        public class ContactsViewHolder : Java.Lang.Object
        {
            public TextView txtKodKreskowy { get; set; }
            public TextView txtNazwa { get; set; }

            public TextView txtIndeks { get; set; }
            public TextView txtIndeksOpis { get; set; }

            public TextView txtKomunikat { get; set; }

            public TextView txtCenaZ { get; set; }
            public TextView txtCenaS { get; set; }
            public TextView txtStanM { get; set; }
        }
    }
}
