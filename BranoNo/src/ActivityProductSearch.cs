/*
 * Shows a dialog where the user finds products in the local database by typing or scanning text,
 * and returns the chosen product's barcode to the calling activity. OnCreate looks up the views
 * and wires the handlers. Every change to the search text calls LoadProductsSearchList, which
 * splits the text on spaces, queries SQLiteHelper and binds the rows to the ListView. Tapping a
 * row with a barcode finishes with Result.Ok and a "barcode" extra, while the back button finishes
 * with Result.Canceled. Text left in Parametry.Par513_SearchProductText is loaded once on start
 * and then cleared, and a one-shot 500 ms timer hides the keyboard after opening.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using BranoNo.Configuration;
using BranoNo.DataStructures;
using BranoNo.Services.LocalDB;
using BranoNo.Utilities;
using JRetailCommon.Models.Documents;
using System;
using System.Collections.Generic;
using System.Timers;
using Math = System.Math;
using Message = BranoNo.Utilities.Message;
using Android.Text;
using ZXing.Mobile;



namespace BranoNo
{
    /// <summary>
    /// The dialog theme makes the search float over the caller, and SingleInstance keeps one
    /// instance of it in its own task.
    /// </summary>
    [Activity(Label = "", Theme = "@android:style/Theme.DeviceDefault.Light.Dialog", LaunchMode = Android.Content.PM.LaunchMode.SingleInstance)]
    public class ActivityProductSearch : Activity
    {
        List<InventoryDocument> list;
        IList<InventoryDocument> listItems = new List<InventoryDocument>();
        IList<DocTable1> listItems_Old;
        /// <summary>
        /// Holds the rows from the latest query; lv_ItemClick indexes it by list position, so it
        /// must be the same list the adapter was given.
        /// </summary>
        IList<Table_ReadCodeInfoSimple> listProducts;

        private Button btnSearch, btnHome;
        private ImageButton btnAdd, btnSkaner, btnMenu, btnDocsDownloadSelected, btnBack;
        private EditText txtSearch;
        private TextView txtFilter;
        private LinearLayout titleLayout;
        private CheckBox lvSelect;
        /// <summary>
        /// Starts empty, so ShowFilter hides both the filter label and its clear icon.
        /// </summary>
        string filterDocOpis = string.Empty;



        private ListView lv;
        private TextView _lblHeader, _lr_docsType;
        private PopupMenu menu;
        private PopupMenu menu_doc_type_change;
        private Message localMessage;
        private TableLayout searchLayout;
        private static string SCAN = "com.google.zxing.client.android";
        private ImageView iv_FilterClear;
        /// <summary>
        /// When false, the search field gets no raw input type, the hide-keyboard timer is not
        /// started, and TxtSearch_KeyPress skips every other call.
        /// </summary>
        bool Par52_focus_OnBarcodeInput_local = true;
        bool IsFirstEnter = true;
        private System.Timers.Timer t;
        private bool Par_local_pokazywac_imager;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_productsearch);
            SetUpActivityElements();
            if (Par52_focus_OnBarcodeInput_local == false) { txtSearch.SetRawInputType(Android.Text.InputTypes.Null); }
            txtSearch.RequestFocus();
            // Subscribed before the preload further down, so setting the saved search text there
            // also fills the list.
            txtSearch.TextChanged += TxtSearch_TextChanged;
            txtSearch.Click += delegate { ShowKeyboard(txtSearch); };

            //INicjalizacja klasy Message
            localMessage = new Message(this);

            btnBack.Click += (object sender, EventArgs e) =>
            {
                // No intent is attached, so the caller receives no barcode.
                SetResult(Result.Canceled);
                this.Finish();
            };


            btnAdd.Click += (object sender, EventArgs e) =>
            {
            };

            btnSkaner.Click += (object sender, EventArgs e) =>
            {
#pragma warning disable CS4014
                // The call is not awaited; RunSkanerAsync catches its own exceptions and shows
                // them as a toast.
                RunSkanerAsync();
#pragma warning restore CS4014

            };

            iv_FilterClear.Click += (object sender, EventArgs e) =>
            {
                // Clearing the text raises TextChanged, which reloads the list for an empty
                // search.
                txtSearch.Text = "";
                SearchDoc();
            };

            btnMenu.Click += (object sender, EventArgs e) =>
            {
            };

            btnDocsDownloadSelected.Click += (object sender, EventArgs e) =>
            {
            };

            // Resets the shared last-code parameter each time this screen is created.
            Parametry.Par06_last_kod = "";

            #region inicjalizacja skanera kodów - global - opcja

            // Set to false right here, so the else branch runs and the scanner button stays
            // invisible.
            Par_local_pokazywac_imager = false;                    //teraz zawsze jako parametr dokumentowy

            if (Par_local_pokazywac_imager == true)
            {
                MobileBarcodeScanner.Initialize(Application);
                btnSkaner.Visibility = Android.Views.ViewStates.Visible;                //opcja na ukrywanie skanera kodów  
            }
            else
            {
                btnSkaner.Visibility = Android.Views.ViewStates.Invisible;
            }

            #endregion inicjali

            // The timer fires once after 500 ms, because t_Elapsed stops it before hiding the
            // keyboard.
            t = new System.Timers.Timer();
            t.Interval = 500;
            // Set the event handler 
            t.Elapsed += new System.Timers.ElapsedEventHandler(t_Elapsed);
            if (Par52_focus_OnBarcodeInput_local == true) { t.Start(); }


            #region Kod dla powrotu do tego samego dokumentu po skanowaniu danych w dokumencie
            // Restores the search text left by a previous screen, puts the cursor at its end, then
            // clears it so later openings start empty.
            if (string.IsNullOrEmpty(Parametry.Par513_SearchProductText) == false)
            {
                txtSearch.Text = Parametry.Par513_SearchProductText;
                txtSearch.SetSelection(txtSearch.Text.Length);
                Parametry.Par513_SearchProductText = "";
            }
            #endregion
        }

        private void LvSelect_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            int pos = lv.Id;
        }



        protected void t_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first makes this a one-shot timer.
            t.Stop();
            HideKeyboard(txtSearch);
        }



        /// <summary>
        /// Must run before any handler or helper touches the view fields, since they are null until
        /// found here.
        /// </summary>
        void SetUpActivityElements()
        {
            btnAdd = FindViewById<ImageButton>(Resource.Id.btnAdd);
            btnMenu = FindViewById<ImageButton>(Resource.Id.btnMenu);
            btnMenu.Visibility = Android.Views.ViewStates.Invisible;
            btnDocsDownloadSelected = FindViewById<ImageButton>(Resource.Id.btnDocsDownloadSelected);
            btnDocsDownloadSelected.Visibility = Android.Views.ViewStates.Invisible;
            btnAdd.Visibility = Android.Views.ViewStates.Invisible;
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            txtSearch = FindViewById<EditText>(Resource.Id.txtSearch);
            txtFilter = FindViewById<TextView>(Resource.Id.txtFilter);
            lvSelect = FindViewById<CheckBox>(Resource.Id.lvSelect);
            searchLayout = FindViewById<TableLayout>(Resource.Id.searchLayout);
            btnSkaner = FindViewById<ImageButton>(Resource.Id.btnSkaner);
            lv = FindViewById<ListView>(Resource.Id.list);
            _lblHeader = FindViewById<TextView>(Resource.Id.lblHeader);
            titleLayout = FindViewById<LinearLayout>(Resource.Id.titleLayout);
            titleLayout.Visibility = Android.Views.ViewStates.Gone;
            //teraz lblHeader zawiera Nazwę panelu i zbiorówkę - pokazywany jest lr_docsType obok
            this._lblHeader.Text = GetString(Resource.String.module_documents) + " - " + GetString(Resource.String.list_docs_transfer);
            txtSearch.Hint = GetString(Resource.String.search_product_hint);
            SetTitle(Resource.String.search_product_title);
            iv_FilterClear = FindViewById<ImageView>(Resource.Id.iv_FilterClear);
            // Applies the initial (empty) filter state to the label and clear icon.
            ShowFilter();
        }

        /// <summary>
        /// Uruchamia okno z aplikacją do skanowania kodów kreskowych
        /// </summary>
        async void RunSkanerAsync()
        {
            // Clearing the field first raises TextChanged, so the list resets before the scanner
            // opens.
            txtSearch.Text = "";
            try
            {
                var scanner = new MobileBarcodeScanner();

                var result = await scanner.Scan();

                // A null result, for example when the user leaves the scanner, leaves the field
                // empty and plays no sound.
                if (result != null)
                {
                    // Setting the text raises TextChanged, which runs the product search with the
                    // scanned code.
                    txtSearch.Text = result.ToString();
                    //podawanie stringa do EditTextBoxa;
                    SoundMy.soundPoolGlobal.Play(SoundMy.smGlobal[2], 1, 1, 1, 0, 1);
                    SearchDoc();
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(this.ApplicationContext, ex.Message, ToastLength.Long).Show();
            }
        }




        /// <summary>
        /// Pokazuje keyboard dla domyślnego controllera
        /// </summary>
        public void ShowKeyboard(Android.Views.View pView)
        {
            // Focus is requested first so the soft keyboard attaches to this view; the show and
            // toggle calls both use the forced flag.
            pView.RequestFocus();
            InputMethodManager imm = Application.GetSystemService(Android.Content.Context.InputMethodService) as InputMethodManager;
            imm.ShowSoftInput(pView, ShowFlags.Forced);
            imm.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);

        }

        /// <summary>
        /// Ukrywa keyboard
        /// </summary> 
        public void HideKeyboard(Android.Views.View pView)
        {
            InputMethodManager imm = Application.GetSystemService(Android.Content.Context.InputMethodService) as InputMethodManager;
            // Hides the keyboard through the view's window token, so the view must already be
            // attached to a window.
            imm.HideSoftInputFromWindow(pView.WindowToken, HideSoftInputFlags.None);
        }

        private void ShowFilter()
        {
            // With an empty filterDocOpis the text ends in " : " and both views are set to Gone;
            // otherwise both become visible.
            txtFilter.Text = this.GetString(Resource.String.label_filtr) + " : " + filterDocOpis;
            iv_FilterClear.Visibility = string.IsNullOrEmpty(filterDocOpis) ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;
            txtFilter.Visibility = iv_FilterClear.Visibility;
        }

        private void SearchDoc()
        {
        }
        private void TxtSearch_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {

            // Reloads on every character, so each keystroke runs a new database query.
            LoadProductsSearchList();
        }




        void TxtSearch_KeyPress(object sender, View.KeyEventArgs e)
        {
            e.Handled = false;
            // With the focus flag false, the first call only flips IsFirstEnter and the second
            // reloads, so the list refreshes on every other call; with the flag true it refreshes
            // every time.
            if ((IsFirstEnter == true) && (Par52_focus_OnBarcodeInput_local == false))
            {
                IsFirstEnter = false;
                return;
            }
            else { LoadProductsSearchList(); IsFirstEnter = true; }
        }


        /// <summary>
        ///  Wypelnianie ListView produktami z LocalDB
        /// </summary>
        private void LoadProductsSearchList()
        {
            // A new helper is created for each search.
            SQLiteHelper dbLocal = new SQLiteHelper(this);

            try
            {
                var searchText = txtSearch.Text;
                // Text is split on single spaces, so "abc 12" gives ["abc","12"], "a  b" gives
                // ["a","","b"] and an empty field gives [""]; the words and the number 50 go to
                // GetProductsSearch.
                string[] input = txtSearch.Text.Split(' ');
                listProducts = dbLocal.GetProductsSearch(input, 50);
            }
            catch (Exception ex)
            {
                // On a query failure the list is emptied and the error shown, so the adapter below
                // still gets a non-null list.
                listProducts = new List<Table_ReadCodeInfoSimple>();
                localMessage.ShowMessage(ex.Message, true);
            }
            // A fresh adapter is bound on every search, replacing the earlier rows.
            lv.Adapter = new SQLiteBaseAdapter_ReadCodeInfoSearchProducts(this, listProducts, false);
            // Removing before adding keeps a single click handler even though this method runs on
            // every keystroke.
            lv.ItemClick -= lv_ItemClick;
            lv.ItemClick += lv_ItemClick;
            lv.ItemLongClick += lv_ItemLongClick;
        }

        private void lv_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var rowView = listProducts[e.Position];
            // A null row or an empty barcode does nothing, and the dialog stays open.
            if (!string.IsNullOrEmpty(rowView?.KodKreskowy))
            {
                HideKeyboard(txtSearch);
                Intent i = new Intent();
                // The caller reads the chosen code from the "barcode" extra of the Ok result.
                i.PutExtra("barcode", rowView.KodKreskowy ?? "");
                SetResult(Result.Ok, i);
                this.Finish();
            }
        }

        private void lv_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
        }
    }
}
