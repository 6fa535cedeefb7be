/*
 * Binds a list of scanned-code records to rows of one simple list layout in an Android list view.
 * The constructor keeps the context, the list and an extended-info flag. GetView fills either a
 * new row or a recycled one from the item at the given position, keeping the row's views in a
 * holder stored in its Tag. What a row shows also depends on global parameters read on every call:
 * the manager flag decides whether the purchase price and stock are shown or masked with "?", and
 * the distribution setting picks the minimum-price caption. GetAllData returns the same list the
 * adapter reads from.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.OS;
using Android.Graphics;
using BranoNo.DataStructures;
using BranoNo.Configuration;

namespace BranoNo.Services.LocalDB
{
    /// <summary>
    /// Count, the indexer and GetView all read the list passed to the constructor directly, so
    /// changes made to that list show the next time the rows are drawn.
    /// </summary>
    [Activity(Label = "SQLiteBaseAdapter_ReadCodeInfoSimple")]
    public class SQLiteBaseAdapter_ReadCodeInfoSimple : BaseAdapter<Table_ReadCodeInfoSimple>
    {
        /// <summary>
        /// Holds the list passed to the constructor by reference; GetAllData returns this same
        /// instance.
        /// </summary>
        private IList<Table_ReadCodeInfoSimple> readcodeinfoListArrayList;

        private LayoutInflater mInflater;
        private Context activity;
        /// <summary>
        /// Set once in the constructor. When it is true, the index field shows four labelled lines
        /// instead of the index alone.
        /// </summary>
        private bool _showExtendedProductInfo;
        /* =============================================================================================== */
        public SQLiteBaseAdapter_ReadCodeInfoSimple(Context context, IList<Table_ReadCodeInfoSimple> results, bool showExtendedProductInfo = false)
        {
            activity = context;
            _showExtendedProductInfo = showExtendedProductInfo;
            readcodeinfoListArrayList = results;
            // The inflater is fetched once here and reused by every GetView call.
            mInflater = (LayoutInflater)activity.GetSystemService(Context.LayoutInflaterService);
        }
        /* =============================================================================================== */
        public override int Count { get { return readcodeinfoListArrayList.Count; } }
        /* =============================================================================================== */
        public override long GetItemId(int position)
        {
            // The position is used as the row id, so an id stays tied to a row slot, not to a
            // record, if the list is reordered.
            return position;
        }
        /* =============================================================================================== */
        public override Table_ReadCodeInfoSimple this[int position] { get { return readcodeinfoListArrayList[position]; } }
        /* =============================================================================================== */
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Built on each call and compared with the product name to detect an unknown product.
            // It must match exactly how that name is composed elsewhere: "?", a space, then the
            // resource text.
            string messageWhenProductIsNotKnown = "?" + " " + activity.GetString(Resource.String.b_spojnik2);
            // Falls back to an empty caption if the resource lookup returns null.
            string messageDeposit = activity.GetString(Resource.String.RIS_txt_kaucja) ?? "";
            bool createFullLayout = false;
            ContactsViewHolder holder = null;
            // A null convertView means there is no row to reuse, so one is inflated and its views
            // are looked up only this once.
            if (convertView == null)
            {
                // The simple layout always carries the price fields, so they are looked up on
                // every inflation.
                convertView = mInflater.Inflate(Resource.Layout.row_readstockinfo_simple, null);
                createFullLayout = true;
                holder = new ContactsViewHolder();
                holder.txtKodKreskowy = convertView.FindViewById<TextView>(Resource.Id.tv_ean);
                holder.txtNazwa = convertView.FindViewById<TextView>(Resource.Id.tv_nazwa);
                holder.txtIndeks = convertView.FindViewById<TextView>(Resource.Id.tv_indeks);
                holder.txtIndeksOpis = convertView.FindViewById<TextView>(Resource.Id.tv_indeks_opis);                
                holder.txtKaucja = convertView.FindViewById<TextView>(Resource.Id.tv_kaucja);
                holder.txtKaucjaOpis = convertView.FindViewById<TextView>(Resource.Id.tv_kaucja_box);  
                if (createFullLayout)
                {
                    holder.txtCenaZ = convertView.FindViewById<TextView>(Resource.Id.tv_cena_katalogowa);
                    holder.txtCenaS = convertView.FindViewById<TextView>(Resource.Id.tv_cena_sklepowa);
                    holder.txtStanM = convertView.FindViewById<TextView>(Resource.Id.tv_ilosc_depozytowa);
                }                
                holder.txtKomunikat = convertView.FindViewById<TextView>(Resource.Id.Tv_komunikat);
                

                // This table row groups the first price, the minimum price and its caption, so the
                // whole block can be shown or hidden in one step.
                holder.tbl_Prices = convertView.FindViewById<TableRow>(Resource.Id.tbl_Prices);
                holder.txtCena1 = convertView.FindViewById<TextView>(Resource.Id.tv_cena1);
                holder.txtCenaMin = convertView.FindViewById<TextView>(Resource.Id.TextView_CenaMin);
                holder.txtCenaMinOpis = convertView.FindViewById<TextView>(Resource.Id.TextView_CenaMin_Opis);

                // Storing the holder in the Tag lets a reused row skip every FindViewById lookup.
                convertView.Tag = holder;
            }

            else
            {
                // The "as" cast gives null if the Tag holds anything other than this adapter's
                // holder, and the next line would then throw.
                holder = convertView.Tag as ContactsViewHolder;
                // A reused row carries the same price fields, so they are written for its new item too.
                createFullLayout = holder.txtCenaZ != null;
            }
            // KodKreskowy is turned into text with ToString, so it must not be null here.
            holder.txtKodKreskowy.Text = readcodeinfoListArrayList[position].KodKreskowy.ToString();
            holder.txtNazwa.Text = readcodeinfoListArrayList[position].Nazwa;
            if (_showExtendedProductInfo)
            {
                Android.Content.Res.Resources res = activity.Resources;
                // Each caption sits on its own line, joined with the platform newline, so it lines
                // up with the value on the same line of txtIndeks.
                holder.txtIndeksOpis.Text = res.GetString(Resource.String.RIS_tv_netto) + System.Environment.NewLine +
                                            res.GetString(Resource.String.RIS_txt_w2_jednostka) + System.Environment.NewLine +
                                            res.GetString(Resource.String.RIS_txt_cena_za_jednostke) + System.Environment.NewLine +
                                            res.GetString(Resource.String.RIS_tv_gramatura);

                // Four values under four labels: net, unit, price per unit, grammage. The two
                // lists must stay in the same order.
                holder.txtIndeks.Text = readcodeinfoListArrayList[position].Indeks.ToString() + System.Environment.NewLine +
                                        readcodeinfoListArrayList[position].Jednostka + System.Environment.NewLine +
                                        readcodeinfoListArrayList[position].CenaZaJednostke + System.Environment.NewLine +
                                        readcodeinfoListArrayList[position].Gramatura;
            }
            else
            {
                holder.txtIndeks.Text = readcodeinfoListArrayList[position].Indeks.ToString();
            }            
            // The deposit amount and its caption are written only when Kaucja has a value, and
            // cleared otherwise.
            if(readcodeinfoListArrayList[position].Kaucja != null)
            {
                // "N" adds group separators and two decimals in the current culture. For example,
                // a deposit of 0.5 shows as "0.50" under en-US.
                holder.txtKaucja.Text = Convert.ToDecimal(readcodeinfoListArrayList[position].Kaucja).ToString("N");
                holder.txtKaucjaOpis.Text = messageDeposit;
            }
            else
            {
                // Both fields are cleared so that a recycled row does not keep the previous item's
                // deposit.
                holder.txtKaucja.Text = "";
                holder.txtKaucjaOpis.Text = "";
            }
            if (createFullLayout)
            {
                // Unlike the purchase price, the shop price is shown to every user. A null CenaPC2
                // leaves the field empty.
                holder.txtCenaS.Text = readcodeinfoListArrayList[position].CenaPC2 != null ? Convert.ToDecimal(readcodeinfoListArrayList[position].CenaPC2).ToString("N") : "";
            }

            // An empty barcode marks a row without a product, so its price fields are cleared
            // below.
            if(readcodeinfoListArrayList[position].KodKreskowy.ToString() != "")
            {
                int zadana = readcodeinfoListArrayList[position].Kolor;
                if (createFullLayout)
                {
                    // Non-managers get "?" where a purchase price or stock value exists, hiding
                    // the number but not its presence.
                    if (!Parametry.Par0_kierownik)
                    {
                        holder.txtCenaZ.Text = (readcodeinfoListArrayList[position].CenaPC != null) ? "?" : "";
                        holder.txtStanM.Text = (readcodeinfoListArrayList[position].IloscPC != null) ? "?" : "";
                    }
                    else {
                        // Managers see the formatted purchase price, or an empty field when CenaPC
                        // is null. Stock is written with plain ToString rather than the "N"
                        // format.
                        holder.txtCenaZ.Text = (readcodeinfoListArrayList[position].CenaPC != null) ? Convert.ToDecimal(readcodeinfoListArrayList[position].CenaPC).ToString("N") : "";
                        holder.txtStanM.Text = readcodeinfoListArrayList[position].IloscPC.ToString();
                    }

                }
            }
            else
            {
                if (createFullLayout)
                {
                    // Clearing these keeps a recycled row from showing the prices of the item it
                    // held before.
                    holder.txtCenaZ.Text = "";
                    holder.txtCenaS.Text = "";
                    holder.txtStanM.Text = "";
                }
            }
            // Komunikat is converted with ToString, so it must not be null. The colour below is
            // chosen by comparing this text.
            holder.txtKomunikat.Text = readcodeinfoListArrayList[position].Komunikat.ToString();
            // An unknown product is always shown in orange-red, whatever its message says.
            if (holder.txtNazwa.Text != messageWhenProductIsNotKnown)
            {
                // These message strings must match exactly the texts stored with the scan. The
                // colour meanings are the same as in the extended adapter, plus the print-cancel
                // and demo cases.
                if (holder.txtKomunikat.Text == "ZAPISZ ILOŚĆ")
                {
                    holder.txtKomunikat.SetBackgroundColor(Color.Yellow);
                }
                else if (holder.txtKomunikat.Text == "ZAPISANO")
                {
                    holder.txtKomunikat.SetBackgroundColor(Color.LightGreen);
                }
                else if (holder.txtKomunikat.Text == "NIEZAPISANO !" || 
                         holder.txtKomunikat.Text == "ANULOWANO ZAPIS" || 
                         holder.txtKomunikat.Text == "ANULOWANO WYDRUK" ||
                         holder.txtKomunikat.Text == "NIEZAPISANO DEMO!" ||
                         holder.txtKomunikat.Text == "DEMO!")
                {
                    holder.txtKomunikat.SetBackgroundColor(Color.OrangeRed);
                }
                else
                {
                    holder.txtKomunikat.SetBackgroundColor(Color.White);
                }
            }
            else
            {
                holder.txtKomunikat.SetBackgroundColor(Color.OrangeRed);
            }


            // The price table is filled only when a minimum price exists, and hidden otherwise. It
            // shows the purchase price as the first price next to the minimum ("?" for non-managers).
            if (readcodeinfoListArrayList[position].CenaPCMin != null)
            {
                //ustaw Tawlica cen
                holder.tbl_Prices.Visibility = ViewStates.Visible;
                // A manager with a CenaPC of 12.3 sees "12.30" under en-US, and a non-manager sees
                // "?". A null CenaPC leaves the field empty in both cases.
                holder.txtCena1.Text = readcodeinfoListArrayList[position].CenaPC != null ? (Parametry.Par0_kierownik ? Convert.ToDecimal(readcodeinfoListArrayList[position].CenaPC).ToString("N") : "?") : "";
                // The minimum price uses the same culture-dependent "N" format and is shown
                // whether or not the user is a manager.
                holder.txtCenaMin.Text = readcodeinfoListArrayList[position].CenaPCMin != null ? Convert.ToDecimal(readcodeinfoListArrayList[position].CenaPCMin).ToString("N") : "";             
                // The minimum-price caption depends on the global distribution setting.
                if (ParametryGlobal.DistributionBy == Parametry.Par512_DistributionBy_Enum.ByPridatro)
                {
                    // Only the ByPridatro setting writes a caption here. Under any other setting
                    // this field is not touched by the adapter.
                    holder.txtCenaMinOpis.Text = activity.GetString(Resource.String.RIS_txt_distribution_by) ?? "";
                }                
            }
            else
            {
                // Gone, unlike Invisible, takes the hidden price row out of the layout, so it
                // leaves no empty space in the list item.
                holder.tbl_Prices.Visibility = ViewStates.Gone;
            }
            return convertView;
        }

        /* ========================================================================================== */
        public IList<Table_ReadCodeInfoSimple> GetAllData()
        {
            // Returns the live list, so callers read and can change the same items the adapter
            // displays.
            return readcodeinfoListArrayList;
        }
        /* ========================================================================================== */
        public class ContactsViewHolder : Java.Lang.Object
        {
            /// <summary>
            /// Views of one row, looked up once when the row is inflated in GetView and reused each
            /// time the row is recycled.
            /// </summary>
            public TextView txtKodKreskowy { get; set; }
            public TextView txtNazwa { get; set; }
            public TextView txtIndeks { get; set; }            
            public TextView txtIndeksOpis { get; set; }
            public TextView txtKomunikat { get; set; }
            public TextView txtCenaZ { get; set; }
            public TextView txtCenaS { get; set; }
            public TextView txtStanM { get; set; }
            /// <summary>
            /// The container that GetView shows when CenaPCMin has a value and sets to Gone
            /// otherwise.
            /// </summary>
            public TableRow tbl_Prices { get; set; }
            public TextView txtCena1 { get; set; }
            public TextView txtCenaMin { get; set; }
            public TextView txtCenaMinOpis { get; set; }
            public TextView txtKaucja { get; set; }
            public TextView txtKaucjaOpis { get; set; }
        }

    }


}
