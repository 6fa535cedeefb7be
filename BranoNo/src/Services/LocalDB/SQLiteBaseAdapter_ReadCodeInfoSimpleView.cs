/*
 * Adapts a list of Table_ReadCodeInfoSimple items to rows of a list view for scanned-code details.
 * On top of name, index, price and status it can show a deposit, a minimum-price row and a GS1-128
 * block. The GS1-128 text comes from the single GS1128Barcode object passed to the constructor, so
 * every row shows the same barcode data; all other text comes from the item at the row's position.
 * GetView inflates a row once, caches its views in a ContactsViewHolder stored in Tag, and writes
 * values on every call. What it shows depends on Parametry.Par0_kierownik and
 * ParametryGlobal.DistributionBy.
 */
namespace BranoNo.Services.LocalDB
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using BranoNo.Configuration;
    using BranoNo.DataStructures;

    [Activity(Label = "SQLiteBaseAdapter_ReadCodeInfoSimpleView")]
    public class SQLiteBaseAdapter_ReadCodeInfoSimpleView : BaseAdapter<Table_ReadCodeInfoSimple>
    {
        /// <summary>
        /// The caller's list, held by reference and read live by Count, the indexer and GetView.
        /// </summary>
        IList<Table_ReadCodeInfoSimple> readcodeinfoListArrayList;
        LayoutInflater mInflater;
        Context activity;
        bool _showExtendedProductInfo;
        /// <summary>
        /// One object shared by all rows. Its default in the constructor is null.
        /// </summary>
        private GS1128Barcode _gS1128Barcode;
        /// <summary>
        /// Defaults to true. While true, GetView reads _gS1128Barcode for every row, so that object
        /// is needed whenever the flag is left on.
        /// </summary>
        bool _showGS1128Barcode;

        public SQLiteBaseAdapter_ReadCodeInfoSimpleView(Context context, IList<Table_ReadCodeInfoSimple> results, bool showExtendedProductInfo = false,
            GS1128Barcode gS1128Barcode = null, bool showGS1128Barcode = true)
        {
            activity = context;
            _showExtendedProductInfo = showExtendedProductInfo;
            _showGS1128Barcode = showGS1128Barcode;
            _gS1128Barcode = gS1128Barcode;
            this.readcodeinfoListArrayList = results;
            this.mInflater = (LayoutInflater)activity.GetSystemService(Context.LayoutInflaterService);
        }

        public override int Count
        {
            get { return this.readcodeinfoListArrayList.Count; }
        }

        /// <summary>
        /// The position doubles as the row id, so an item's id changes when items before it are
        /// added or removed.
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
        /// Builds or reuses one row and fills it from the item at position, with the GS1 block
        /// filled from the shared barcode object.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Compared with the row's name below to flag an unknown product. It only matches when
            // Nazwa is exactly "? " followed by the b_spojnik2 resource string.
            string noProduct = "? " + activity.GetString(Resource.String.b_spojnik2);
            // Read once per call. The ?? fallback keeps the deposit label empty instead of null.
            string KaucjaOpis = activity.GetString(Resource.String.ScanProductsView_Kaucja) ?? "";

            bool first = false;

            ContactsViewHolder holder = null;
            if (convertView == null)
            {
                // The layout is inflated with no parent, so the root element's layout parameters
                // are not resolved against the list.
                convertView = mInflater.Inflate(Resource.Layout.ReadCodeInfoSimple_ListView, null);
                // Set when a new view is inflated; a recycled row sets it from its holder below, so
                // the price and stock text always follows the current item.
                first = true;
                holder = new ContactsViewHolder();

                holder.txtKodKreskowy = convertView.FindViewById<TextView>(Resource.Id.txtKodKreskowy);
                holder.txtNazwa = convertView.FindViewById<TextView>(Resource.Id.txtNazwa);

                // The GS1 views are looked up on every inflate, whatever _showGS1128Barcode says,
                // so the holder always has them.
                holder.tblGs1128 = convertView.FindViewById<TableRow>(Resource.Id.tblGs1128);
                holder.txtGs1 = convertView.FindViewById<TextView>(Resource.Id.txtGs1);
                holder.txtGs1Opis = convertView.FindViewById<TextView>(Resource.Id.txtGs1Opis);
                holder.txtGs1Iz0102 = convertView.FindViewById<TextView>(Resource.Id.txtGs1Iz0102);
                holder.txtGs1Iz0102Opis = convertView.FindViewById<TextView>(Resource.Id.txtGs1Iz0102Opis);
                holder.txtGs1Iz17 = convertView.FindViewById<TextView>(Resource.Id.txtGs1Iz17);
                holder.txtGs1Iz17Opis = convertView.FindViewById<TextView>(Resource.Id.txtGs1Iz17Opis);
                holder.txtGs1Iz10 = convertView.FindViewById<TextView>(Resource.Id.txtGs1Iz10);
                holder.txtGs1Iz10Opis = convertView.FindViewById<TextView>(Resource.Id.txtGs1Iz10Opis);

                holder.txtIndeks = convertView.FindViewById<TextView>(Resource.Id.txtIndeks);
                holder.txtIndeksOpis = convertView.FindViewById<TextView>(Resource.Id.txtIndeksOpis);

                holder.txtKaucja = convertView.FindViewById<TextView>(Resource.Id.txtKaucja);
                holder.txtKaucjaOpis = convertView.FindViewById<TextView>(Resource.Id.txtKaucjaOpis);

                if (first)
                {
                    holder.txtCenaZ = convertView.FindViewById<TextView>(Resource.Id.txtCenaZ);
                    holder.txtCenaS = convertView.FindViewById<TextView>(Resource.Id.txtCenaS);
                    holder.txtStanM = convertView.FindViewById<TextView>(Resource.Id.txtStanM);
                }
                holder.txtKomunikat = convertView.FindViewById<TextView>(Resource.Id.txtKomunikat);
                // The minimum-price row and its fields are looked up here, and their visibility is
                // switched per item further down.
                holder.tbl_Prices = convertView.FindViewById<TableRow>(Resource.Id.tbl_Prices);
                holder.txtCena1 = convertView.FindViewById<TextView>(Resource.Id.txtCena1);
                holder.txtCenaMin = convertView.FindViewById<TextView>(Resource.Id.txtCenaMin);
                holder.txtCenaMinOpis = convertView.FindViewById<TextView>(Resource.Id.txtCenaMinOpis);

                convertView.Tag = holder;
            }
            else
            {
                holder = convertView.Tag as ContactsViewHolder;
                // A layout without txtCenaZ leaves that property null, which turns price and stock
                // writing off for recycled rows.
                first = holder.txtCenaZ != null;
            }

            holder.txtKodKreskowy.Text = readcodeinfoListArrayList[position].KodKreskowy.ToString();
            holder.txtNazwa.Text = readcodeinfoListArrayList[position].Nazwa;
            if (_showGS1128Barcode)
            {
                holder.txtGs1.Text = _gS1128Barcode.Info;
                // The (01)/(02) description is written first and then searched for the GS1
                // application identifier, to choose which value goes in the field beside it.
                holder.txtGs1Iz0102Opis.Text = _gS1128Barcode.IZ_0102Opis;
                if (!string.IsNullOrEmpty(_gS1128Barcode.IZ_0102Opis))
                {
                    // If the description holds "(01)", the field gets IZ_01; if it holds "(02)",
                    // it gets IZ_02. When both appear, IZ_02 wins because it is assigned last.
                    // When neither appears, the field keeps its earlier text.
                    if (_gS1128Barcode.IZ_0102Opis.Contains("(01)")) holder.txtGs1Iz0102.Text = _gS1128Barcode.IZ_01;
                    if (_gS1128Barcode.IZ_0102Opis.Contains("(02)")) holder.txtGs1Iz0102.Text = _gS1128Barcode.IZ_02;
                }

                holder.txtGs1Iz17.Text = _gS1128Barcode.IZ_17;
                holder.txtGs1Iz10.Text = _gS1128Barcode.IZ_10;

                // InfoColor 1 turns the (17) field green, 2 turns the info and (17) fields orange,
                // and 3 turns the info field red and the (17) field red only if IZ_17 has text.
                // Any other value sets no colour.
                switch (_gS1128Barcode.InfoColor)
                {
                    case 1:
                        holder.txtGs1Iz17.SetBackgroundColor(Color.Green);
                        break;
                    case 3:
                        holder.txtGs1.SetBackgroundColor(Color.Red);
                        if (!string.IsNullOrEmpty(_gS1128Barcode.IZ_17))
                        {
                            holder.txtGs1Iz17.SetBackgroundColor(Color.Red);
                        }
                        break;
                    case 2:
                        holder.txtGs1.SetBackgroundColor(Color.Orange);
                        holder.txtGs1Iz17.SetBackgroundColor(Color.Orange);
                        break;
                }
            }

            if (_showExtendedProductInfo)
            {
                Android.Content.Res.Resources res = activity.Resources;
                // The four resource labels are joined with Environment.NewLine so they line up
                // with the four value lines written to txtIndeks.
                holder.txtIndeksOpis.Text = res.GetString(Resource.String.ScanProductsView_ID_Załóżka) + System.Environment.NewLine + res.GetString(Resource.String.ScanProductsView_ID_Indeks) + System.Environment.NewLine + res.GetString(Resource.String.ScanProductsView_ID_Jednostka) + System.Environment.NewLine + res.GetString(Resource.String.ScanProductsView_ID_Cena);
                
                // Values stack as Indeks, Jednostka, CenaZaJednostke and Gramatura, one per line.
                holder.txtIndeks.Text = readcodeinfoListArrayList[position].Indeks.ToString() + System.Environment.NewLine + readcodeinfoListArrayList[position].Jednostka + System.Environment.NewLine + readcodeinfoListArrayList[position].CenaZaJednostke + System.Environment.NewLine + readcodeinfoListArrayList[position].Gramatura;
            }
            else
            {
                holder.txtIndeks.Text = readcodeinfoListArrayList[position].Indeks.ToString();
            }

            // Both value and label are set on each call, and cleared when there is no deposit, so
            // a recycled row does not keep another item's deposit. For example, a Kaucja of 0.5
            // shows "0.50" under an en-US culture.
            if (readcodeinfoListArrayList[position].Kaucja.HasValue)
            {
                holder.txtKaucja.Text = System.Convert.ToDecimal(readcodeinfoListArrayList[position].Kaucja).ToString("N");
                holder.txtKaucjaOpis.Text = KaucjaOpis;
            }
            else
            {
                holder.txtKaucja.Text = "";
                holder.txtKaucjaOpis.Text = "";
            }

            if (first)
            {
                // CenaPC2 is shown to every user in "N" format for the current culture, or left
                // empty when null.
                holder.txtCenaS.Text = readcodeinfoListArrayList[position].CenaPC2.HasValue ? System.Convert.ToDecimal(readcodeinfoListArrayList[position].CenaPC2).ToString("N") : "";
            }
            // A non-empty barcode means a known product, whose price and stock are filled. An
            // empty one goes to the else branch, which clears price, second price and stock.
            if (readcodeinfoListArrayList[position].KodKreskowy.ToString() != "")
            {
                int int_kolor = readcodeinfoListArrayList[position].Kolor;
                if (first)
                {
                    if (!Parametry.Par0_kierownik)
                    {
                        // Users without Parametry.Par0_kierownik see "?" in place of an existing
                        // CenaPC or IloscPC, and blank where the value is null.
                        holder.txtCenaZ.Text = (readcodeinfoListArrayList[position].CenaPC.HasValue) ? "?" : "";
                        holder.txtStanM.Text = (readcodeinfoListArrayList[position].IloscPC.HasValue) ? "?" : "";
                    }
                    else
                    {
                        holder.txtCenaZ.Text = (readcodeinfoListArrayList[position].CenaPC.HasValue) ? System.Convert.ToDecimal(readcodeinfoListArrayList[position].CenaPC).ToString("N") : "";
                        // Nullable ToString gives an empty string when IloscPC has no value, so
                        // missing stock shows blank.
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

            // The message is written first, because the colour tests below compare the TextView's
            // own text.
            holder.txtKomunikat.Text = readcodeinfoListArrayList[position].Komunikat.ToString();
            if (holder.txtNazwa.Text != noProduct)
            {
                // Exact, case-sensitive matches: "ZAPISZ ILOŚĆ" is yellow, "ZAPISANO" is light
                // green, the five failure, cancel and demo texts are orange-red, and any other
                // text is white.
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
            }
            else
            {
                // For an unknown product, this view marks the row with red name text instead of a
                // status background colour.
                holder.txtNazwa.SetTextColor(Color.Red);
            }

            // The price row appears only when a minimum price exists. Otherwise it is hidden.
            // Non-managers see "?" instead of the purchase price here too.
            if (readcodeinfoListArrayList[position].CenaPCMin.HasValue)
            {
                holder.tbl_Prices.Visibility = ViewStates.Visible;
                // If CenaPC is null, the field is blank for everyone. With a CenaPC of 12.5, a
                // manager sees "12.50" under en-US while others see "?".
                holder.txtCena1.Text = readcodeinfoListArrayList[position].CenaPC.HasValue ? (Parametry.Par0_kierownik ? System.Convert.ToDecimal(readcodeinfoListArrayList[position].CenaPC).ToString("N") : "?") : "";
                // Inside this branch CenaPCMin always has a value, so the empty-string fallback is
                // never taken here.
                holder.txtCenaMin.Text = readcodeinfoListArrayList[position].CenaPCMin.HasValue ? System.Convert.ToDecimal(readcodeinfoListArrayList[position].CenaPCMin).ToString("N") : "";

                // The promo label is written only in ByPridatro distribution mode. In other modes,
                // txtCenaMinOpis keeps whatever text it already holds.
                if (ParametryGlobal.DistributionBy == Parametry.Par512_DistributionBy_Enum.ByPridatro)
                {
                    holder.txtCenaMinOpis.Text = activity.GetString(Resource.String.ScanProductsView_Cena_promo) ?? "";
                }
            }
            else
            {
                // Gone hides the whole price row and also frees its space in the layout.
                holder.tbl_Prices.Visibility = ViewStates.Gone;
            }

            return convertView;
        }

        /// <summary>
        /// Hands back the adapter's own list instance, so changes through it affect the rows shown
        /// after the next refresh.
        /// </summary>
        public IList<Table_ReadCodeInfoSimple> GetAllData()
        {
            return this.readcodeinfoListArrayList;
        }

        /// <summary>
        /// Derives from Java.Lang.Object so it fits in View.Tag. Its properties stay null for any
        /// view the inflated layout lacks.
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

            public TableRow tbl_Prices { get; set; }
            public TextView txtCena1 { get; set; }
            public TextView txtCenaMin { get; set; }
            public TextView txtCenaMinOpis { get; set; }
            public TextView txtKaucja { get; set; }
            public TextView txtKaucjaOpis { get; set; }
            public TextView txtGs1 { get; set; }
            public TextView txtGs1Opis { get; set; }
            public TextView txtGs1Iz0102Opis { get; set; }
            public TextView txtGs1Iz0102 { get; set; }
            public TextView txtGs1Iz10Opis { get; set; }
            public TextView txtGs1Iz10 { get; set; }
            public TextView txtGs1Iz17Opis { get; set; }
            public TextView txtGs1Iz17 { get; set; }
            public TableRow tblGs1128 { get; set; }
        }
    }
}
