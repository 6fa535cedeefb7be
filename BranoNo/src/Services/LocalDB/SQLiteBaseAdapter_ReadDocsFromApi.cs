/*
 * Binds a list of InventoryDocument items to an Android list view of documents. Each row shows the
 * document's name and type, its position count, its summed counted quantity and a selection
 * checkbox. Row views are cached in a ContactsViewHolder kept in the Tag. The checkbox handler is
 * attached once per inflated row and writes IsSelectedToDownloadFromAPI back to the document at
 * the row's current position. GetAllData returns that same list, so callers see the selections
 * made in the list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.OS;
using Android.Graphics;
using JRetailCommon.Models.Documents;

namespace BranoNo.Services.LocalDB
{
    [Activity(Label = "SQLiteBaseAdapter_ReadDocsFromApi")]
    public class SQLiteBaseAdapter_ReadDocsFromApi : BaseAdapter<InventoryDocument>
    {
        /// <summary>
        /// The caller's list. The checkbox handler changes items in it, so the selection state
        /// lives in the documents, not in the row views.
        /// </summary>
        private IList<InventoryDocument> readdocsinfoListArrayList;
        private CheckBox lv_select;

        private LayoutInflater mInflater;




        private Context activity;
        public SQLiteBaseAdapter_ReadDocsFromApi(Context context, IList<InventoryDocument> results)
        {
            activity = context;
            readdocsinfoListArrayList = results;
            // Fetched once from the context and reused for every row the adapter inflates.
            mInflater = (LayoutInflater)activity.GetSystemService(Context.LayoutInflaterService);
        }

        public override int Count { get { return readdocsinfoListArrayList.Count; } }

        public override long GetItemId(int position)
        {
            // The id is just the position, so it follows the row slot and not the document.
            return position;
        }

        public override InventoryDocument this[int position] { get { return readdocsinfoListArrayList[position]; } }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ContactsViewHolder holder = null;
            if (convertView == null)
            {
                convertView = mInflater.Inflate(Resource.Layout.row_readdocsinfo, null);

                holder = new ContactsViewHolder();
                holder.txtDocName = convertView.FindViewById<TextView>(Resource.Id.tv_doc_nazwa);
                holder.txtDocType = convertView.FindViewById<TextView>(Resource.Id.tv_doc_typ);
                holder.txtDocIloscPoz = convertView.FindViewById<TextView>(Resource.Id.tv_doc_pozycje);                
                holder.txtDocIloscZadana = convertView.FindViewById<TextView>(Resource.Id.tv_doc_ilosc_zadana);
                holder.txtDocIloscSpisana = convertView.FindViewById<TextView>(Resource.Id.tv_doc_ilosc_spisana);
                holder.kolorinfo = convertView.FindViewById<ImageView>(Resource.Id.iv_kolor);
                holder.eksportinfo = convertView.FindViewById<ImageView>(Resource.Id.iv_status);
                holder.isSelect = convertView.FindViewById<CheckBox>(Resource.Id.cb_is_select);
                // Subscribing only when a row is created keeps exactly one handler per checkbox.
                // Subscribing on reuse as well would add another handler each time the row is
                // rebound.
                holder.isSelect.CheckedChange += IsSelect_CheckedChange;

                convertView.Tag = holder;

            }

            else
            {
                holder = convertView.Tag as ContactsViewHolder;
            }
            // The position count is the number of entries in Positions.
            holder.txtDocIloscPoz.Text = readdocsinfoListArrayList[position].Positions?.Count.ToString();
            holder.txtDocName.Text = readdocsinfoListArrayList[position].Name;
            holder.txtDocType.Text = readdocsinfoListArrayList[position].DocumentType;           
            // The counted quantity is the sum of Amount over all positions. For example, amounts
            // 2, 3 and 5 show as "10". A null Positions shows an empty field, as above.
            holder.txtDocIloscSpisana.Text = readdocsinfoListArrayList[position].Positions?.Sum(item => item.Amount).ToString();
            // The handler reads the document index from this Tag, so the Tag must hold the int
            // position of the row, also when the row is reused for another document.
            holder.isSelect.Tag = position;
            // This must come after the Tag is set. Changing Checked raises CheckedChange, and the
            // handler reads the Tag. In this order, the handler writes this document's own value
            // back to it. Set first, it would copy this document's state onto the document the row
            // showed before.
            holder.isSelect.Checked = readdocsinfoListArrayList[position].IsSelectedToDownloadFromAPI;
            
            int zadana = 0;
            holder.eksportinfo.SetImageResource(Resource.Drawable.arrow_down);
            bool eksport = false;
            if (eksport)
            {
                holder.eksportinfo.SetImageResource(Resource.Drawable.arrow_up);
            }
            else
            {
                holder.eksportinfo.SetImageResource(Resource.Drawable.arrow_down);
            }

            if (zadana == 0)
            {
                holder.kolorinfo.SetImageResource(Resource.Drawable.dot_circle);
                holder.txtDocIloscZadana.Text = "-";
            }
            else
            {
                Configuration.Parametry.SetParametersForDocType(readdocsinfoListArrayList[position].DocumentType);
                    if (Configuration.Parametry.p11_ukrywac_zadane_ilosci_dla_niekierownika && !Configuration.Parametry.Par0_kierownik)
                    {
                        holder.kolorinfo.SetImageResource(Resource.Drawable.dot_circle);
                        holder.txtDocIloscZadana.Text = "?";
                    }
                    else
                    {
                        holder.txtDocIloscZadana.Text = readdocsinfoListArrayList[position].Positions.Sum(item => item.AmountExpected).ToString();
                    }

                
            }

            return convertView;
        }

        /// <summary>
        /// Finds the row's document by the position stored in the checkbox Tag and saves the new
        /// state on it. A scrolled-away row therefore comes back with its selection when it is
        /// rebound.
        /// </summary>
        private void IsSelect_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            int clickedPosition = (int)cb.Tag;

            readdocsinfoListArrayList[clickedPosition].IsSelectedToDownloadFromAPI = cb.Checked;
        }

        public IList<InventoryDocument> GetAllData()
        {
            // Returns the live list, including IsSelectedToDownloadFromAPI as last set by the
            // checkboxes.
            return readdocsinfoListArrayList;
        }

        /// <summary>
        /// Derives from Java.Lang.Object so that an instance can be stored in View.Tag.
        /// </summary>
        public class ContactsViewHolder : Java.Lang.Object
        {
            public TextView txtDocName { get; set; }
            public TextView txtDocType { get; set; }
            public TextView txtDocIloscPoz { get; set; }
            public TextView txtDocIloscZadana { get; set; }
            public TextView txtDocIloscSpisana { get; set; }
            public ImageView kolorinfo { get; set; }
            public ImageView eksportinfo { get; set; }
            public CheckBox isSelect { get; set; }
            
        }
    }
}
