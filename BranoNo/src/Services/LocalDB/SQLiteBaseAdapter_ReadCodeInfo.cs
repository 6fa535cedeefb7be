/*
 * Binds a list of Table_ReadCodeInfo items to an Android list view, one row per item. A row is
 * built from one of two layouts, chosen by Parametry.Par0_widok_rozszerzonych_informacji_o_kodzie
 * when the row is first inflated. Its TextViews are cached in a ContactsViewHolder kept in the
 * view's Tag, so a recycled row skips the lookups. GetView then fills the holder from the item at
 * the given position. The text shown depends on the document type given to the constructor, on
 * Parametry flags read on every call, and on whether the barcode text is empty. GetAllData returns
 * the list passed to the constructor, not a copy.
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
    [Activity(Label = "SQLiteBaseAdapter_ReadCodeInfo")]
    public class SQLiteBaseAdapter_ReadCodeInfo : BaseAdapter<Table_ReadCodeInfo>
    {
        /// <summary>
        /// Backs Count, the indexer, GetView and GetAllData. It is the caller's list, so changes
        /// made to it show in rows drawn afterwards.
        /// </summary>
        private IList<Table_ReadCodeInfo> readcodeinfoListArrayList;
        
        private LayoutInflater mInflater;
        private Context activity;

        /// <summary>
        /// Optional. When it equals Parametry.Par51_TypDokumenty_EWID_ST, the index column changes
        /// to a three-line layout. Null or any other value keeps the plain index.
        /// </summary>
        private string typDokumentu;
        /* =============================================================================================== */
        public SQLiteBaseAdapter_ReadCodeInfo(Context context, IList<Table_ReadCodeInfo> results, string doctype = null)
        {
            activity = context;
            typDokumentu = doctype;
            readcodeinfoListArrayList = results;
            // Fetched once from the context and reused for every row the adapter inflates.
            mInflater = (LayoutInflater)activity.GetSystemService(Context.LayoutInflaterService);
        }
        /* =============================================================================================== */
        public override int Count { get { return readcodeinfoListArrayList.Count; } }
        /* =============================================================================================== */
        public override long GetItemId(int position)
        {
            // The id is just the position, so it follows the row slot and not the item.
            return position;
        }
        /* =============================================================================================== */
        public override Table_ReadCodeInfo this[int position] { get { return readcodeinfoListArrayList[position]; } }
        /* =============================================================================================== */
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Says whether the row holds the three extra price and quantity views. A new row takes
            // it from the parameter; a reused row takes it from its holder.
            bool showExtendedInfo = false;
            ContactsViewHolder holder = null;
            if (convertView == null)
            {
                
                // Read only when a row is inflated. Rows built before the flag changed keep their
                // layout, because reused rows take the mode from the holder.
                if (!Parametry.Par0_widok_rozszerzonych_informacji_o_kodzie)
                {
                    convertView = mInflater.Inflate(Resource.Layout.row_readstockinfo, null);
                }
                else if (Parametry.Par0_widok_rozszerzonych_informacji_o_kodzie)
                {
                    showExtendedInfo = true;
                    // The extended layout adds catalogue price, shop price and deposit-quantity
                    // fields. Only rows built from it look these views up, so they stay null
                    // otherwise; a reused row takes the flag from its holder below.
                    convertView = mInflater.Inflate(Resource.Layout.row_readstockinfo_extended, null);
                }
                // Each view is looked up once per inflated row and kept in the Tag, so recycled
                // rows never call FindViewById again.
                holder = new ContactsViewHolder();
                holder.txtKodKreskowy = convertView.FindViewById<TextView>(Resource.Id.tv_ean);
                holder.txtNazwa = convertView.FindViewById<TextView>(Resource.Id.tv_nazwa);
                holder.txtIndeks = convertView.FindViewById<TextView>(Resource.Id.tv_indeks);
                holder.txtJednostka = convertView.FindViewById<TextView>(Resource.Id.tv_jednostka);
                holder.txtIndeksOpis = convertView.FindViewById<TextView>(Resource.Id.tv_indeks_opis);
                if (showExtendedInfo)
                {
                    holder.txtCenaZ = convertView.FindViewById<TextView>(Resource.Id.tv_cena_katalogowa);
                    holder.txtCenaS = convertView.FindViewById<TextView>(Resource.Id.tv_cena_sklepowa);
                    holder.txtStanM = convertView.FindViewById<TextView>(Resource.Id.tv_ilosc_depozytowa);
                }
                holder.txtIloscSpisana = convertView.FindViewById<TextView>(Resource.Id.tv_ilosc_spisana);
                holder.txtIloscZadana = convertView.FindViewById<TextView>(Resource.Id.tv_ilosc_zadana);
                holder.txtIloscSpisanaGrupa = convertView.FindViewById<TextView>(Resource.Id.tv_ilosc_spisana_grupa);
                holder.txtKomunikat = convertView.FindViewById<TextView>(Resource.Id.Tv_komunikat);
                convertView.Tag = holder;
            }

            else
            {
                holder = convertView.Tag as ContactsViewHolder;
                // A reused row is extended exactly when txtCenaZ was found at inflation, since
                // only the extended branch assigns it.
                showExtendedInfo = holder.txtCenaZ != null;
            }
            holder.txtKodKreskowy.Text = readcodeinfoListArrayList[position].KodKreskowy.ToString();
            holder.txtNazwa.Text = readcodeinfoListArrayList[position].Nazwa;
            holder.txtJednostka.Text = readcodeinfoListArrayList[position].Jednostka;
            // The values in txtIndeks line up with the labels in txtIndeksOpis: line one pairs
            // with line one, and so on. typDokumentu is fixed for the adapter's lifetime, so every
            // row takes the same branch.
            if (!string.IsNullOrEmpty(typDokumentu) && typDokumentu == Parametry.Par51_TypDokumenty_EWID_ST)
            {
                Android.Content.Res.Resources res = activity.Resources;
                holder.txtIndeksOpis.Text = res.GetString(Resource.String.RIS_tv_dostawca) + System.Environment.NewLine +
                                            res.GetString(Resource.String.RIS_tv_data_przyjecia) + System.Environment.NewLine +
                                            res.GetString(Resource.String.RIS_tv_symbol_zadania);

                holder.txtIndeks.Text = readcodeinfoListArrayList[position].CenaZaJednostke + System.Environment.NewLine +
                                        readcodeinfoListArrayList[position].Jednostka.ToString() + System.Environment.NewLine +
                                        readcodeinfoListArrayList[position].Indeks.ToString();
            }
            else
            {
                holder.txtIndeks.Text = readcodeinfoListArrayList[position].Indeks.ToString();
            }
            if (showExtendedInfo)
            {
                // Null CenaPC2 shows as blank. Otherwise the "N" format applies group separators
                // and two decimals in the current culture: 1234.5 shows as "1,234.50" under en-US.
                holder.txtCenaS.Text = readcodeinfoListArrayList[position].CenaPC2 != null ? Convert.ToDecimal(readcodeinfoListArrayList[position].CenaPC2).ToString("N") : "";
            }

            // A barcode whose text is empty marks a row without quantities. The else branch blanks
            // every quantity and price field, so a recycled row does not show the previous item's
            // numbers.
            if (readcodeinfoListArrayList[position].KodKreskowy.ToString() != "")
            {
                holder.txtIloscSpisana.Text = readcodeinfoListArrayList[position].IloscSpisana.ToString();
                holder.txtIloscSpisanaGrupa.Text = readcodeinfoListArrayList[position].IloscSpisanaGrupa.ToString();
                // Kolor, not IloscZadana, decides whether a requested quantity is shown. Kolor 0
                // shows "-" even when IloscZadana has a value.
                int zadana = readcodeinfoListArrayList[position].Kolor;
                if (showExtendedInfo)
                {
                    // Without Par0_kierownik, the catalogue price and deposit quantity appear only
                    // as "?" when present and blank when null. With it, the real values are shown.
                    if (!Parametry.Par0_kierownik)
                    {
                        holder.txtCenaZ.Text = (readcodeinfoListArrayList[position].CenaPC != null) ? "?" : "";
                        holder.txtStanM.Text = (readcodeinfoListArrayList[position].IloscPC != null) ? "?" : "";
                    }
                    else
                    {
                        holder.txtCenaZ.Text = (readcodeinfoListArrayList[position].CenaPC != null) ? Convert.ToDecimal(readcodeinfoListArrayList[position].CenaPC).ToString("N") : "";
                        holder.txtStanM.Text = readcodeinfoListArrayList[position].IloscPC.ToString();
                    }                   
                }
                if (zadana == 0)
                {
                    holder.txtIloscZadana.Text = "-";
                }
                else
                {
                    // The requested quantity is masked only when both conditions hold. For
                    // example, p11 set with Par0_kierownik also set still shows the number.
                    if (Parametry.p11_ukrywac_zadane_ilosci_dla_niekierownika && !Parametry.Par0_kierownik)
                    {
                        holder.txtIloscZadana.Text = "?";
                    }
                    else
                    {
                        holder.txtIloscZadana.Text = readcodeinfoListArrayList[position].IloscZadana.ToString();
                    }
                }
            }
            else
            {
                holder.txtIloscSpisana.Text = "";
                holder.txtIloscSpisanaGrupa.Text = "";
                holder.txtIloscZadana.Text = "";
                if (showExtendedInfo)
                {
                    holder.txtCenaZ.Text = "";
                    holder.txtCenaS.Text = "";
                    holder.txtStanM.Text = "";
                }
            }
            // The background colour depends on the exact message text, including case and spacing.
            // Every other text resets to white, which is needed because a recycled row keeps its
            // last colour.
            holder.txtKomunikat.Text = readcodeinfoListArrayList[position].Komunikat.ToString();
            if(holder.txtKomunikat.Text == "ZAPISZ ILOŚĆ")
            {
                holder.txtKomunikat.SetBackgroundColor(Color.Yellow);
            }
            else if (holder.txtKomunikat.Text == "ZAPISANO")
            {
                holder.txtKomunikat.SetBackgroundColor(Color.LightGreen);
            }
            else if (holder.txtKomunikat.Text == "NIEZAPISANO !" || holder.txtKomunikat.Text == "ANULOWANO ZAPIS" ||
                     holder.txtKomunikat.Text == "NIEZAPISANO DEMO!")
            {
                holder.txtKomunikat.SetBackgroundColor(Color.OrangeRed);
            }
            else
            {
                holder.txtKomunikat.SetBackgroundColor(Color.White);
            }

            return convertView;
        }

        /* ========================================================================================== */
        public IList<Table_ReadCodeInfo> GetAllData()
        {
            // Returns the live backing list, so a caller reading or changing it works on the
            // adapter's data.
            return readcodeinfoListArrayList;
        }
        /* ========================================================================================== */
        public class ContactsViewHolder : Java.Lang.Object
        {
            public TextView txtKodKreskowy { get; set; }
            public TextView txtNazwa { get; set; }
            public TextView txtIndeks { get; set; }
            public TextView txtIndeksOpis { get; set; }
            public TextView txtJednostka { get; set; }
            public TextView txtJednostkaOpis { get; set; }
            public TextView txtIloscSpisana { get; set; }
            public TextView txtIloscZadana { get; set; }
            public TextView txtIloscSpisanaGrupa { get; set; }
            public TextView txtKomunikat { get; set; }

            /* ========================================================================================== */
            public TextView txtCenaZ { get; set; }
            public TextView txtCenaS { get; set; }
            public TextView txtStanM { get; set; }
        }

    }


}
