/*
 * Shows the positions of the current document (Parametry.DocId) in one list, with the document
 * header in a second list above it, and lets the user filter, scan, search, edit or delete
 * positions. Most state lives in static Parametry fields that other activities share: the filter
 * text, the group, only-differences, search-mode and sort flags, the last code and last row, and
 * the flags that decide where Back leads. LoadDocPosList is the central refresh. It rebuilds both
 * adapters from SQLiteHelper, rewires the row handlers and reselects the last row, and menus,
 * dialogs and returning results all end by calling it. Typed codes, camera scans and activity
 * results all reach the search button handler, which either sets the filter or hands the code to
 * the scan page.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Util;
using BranoNo.Configuration;

using Timer = System.Timers.Timer;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;

using ZXing.Mobile;
using BranoNo.Services.LocalDB;
using static BranoNo.Configuration.Parametry;
using Android.Graphics;
using Result = Android.App.Result;
using BranoNo.DataStructures;

namespace BranoNo
{
    /// <summary>
    /// SingleTop reuses the instance already on top instead of stacking a copy, and the screen
    /// stays in portrait.
    /// </summary>
    [Activity(Theme = "@android:style/Theme.DeviceDefault.Light.NoActionBar.Fullscreen", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop, Label = "Pozycje dokumentu")]
    public class ActivityDokumentPozycjeLista : Activity
    {
        Button btnAdd;
        Button btnSearch;
        Button btnHome;
        Button btnRfid;
        ImageButton btnSkaner;
        ImageButton btnBack;
        ImageButton btnMenu;
        ImageButton btnSearchProduct;


        TextView txtInfoDocPosNag;
        TextView txtInfoDocPosNagZaznaczona;

        /// <summary>
        /// Column captions above the position list. They are filled once with localized strings in
        /// SetUpActivityElements.
        /// </summary>
        TextView _lblHeader;
        TextView _lblToDo;
        TextView _lblCounted;
        TextView _lblDifference;

        EditText txtSearch;
        string filtr = "";
        TextView txtFilter;
        /// <summary>
        /// Holds the current long-click popup so the previous one can be closed and disposed before
        /// a new one is built.
        /// </summary>
        PopupMenu menu_docpoz;
        PopupMenu menu_docall;
        ListView lv;
        ImageView iv_FilterClear;
        /// <summary>
        /// One-shot timer started at the end of OnCreate. Its handler stops it and hides the soft
        /// keyboard.
        /// </summary>
        private Timer t;
        private Timer t_click_lv;

        private static string SCAN = "com.google.zxing.client.android";

        /// <summary>
        /// The rows currently bound to lv. Update, delete and edit index into it by list position,
        /// so it must match the adapter.
        /// </summary>
        IList<Table_ReadDocPositionInfo> listItems;
        ListView lv_docinfo;
        /// <summary>
        /// Header rows for the current document, bound to lv_docinfo.
        /// </summary>
        IList<DocTable1> listDocInfoItems;

        /// <summary>
        /// Copy of the imager flag taken in OnCreate. It decides whether the camera scanner is
        /// initialized and whether its button shows.
        /// </summary>
        bool Par_local_pokazywac_imager;

        /// <summary>
        /// The order matters. The views are looked up before any handler is wired, the list is
        /// loaded before the scanner is set up, and the keyboard-hiding timer starts last.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_dokumentpozycjelista);
            SetUpActivityElements();
            // With the flag off, the field gets input type Null. A tap still forces the soft
            // keyboard up through the Click handler below.
            if (!Parametry.Par52_focus_OnBarcodeInput)
            {
                txtSearch.SetRawInputType(global::Android.Text.InputTypes.Null);
            }
            txtSearch.RequestFocus();//  'pole kodu' requestowane jako pierwsze

            //widoki
            txtSearch.KeyPress += TxtSearch_KeyPress;
            txtSearch.Click += (e, i) =>
            {
                ShowKeyboard(txtSearch);
            };
            iv_FilterClear.Click += (sender, e) =>
            {
                Parametry.Par05_filtr_tryb_szukania = "";
                // The filter label is not refreshed here directly. LoadDocPosList clicks a row,
                // and lv_ItemClick reaches ShowFilter.
                LoadDocPosList(0);
            };
            btnBack.Click += (sender, e) =>
            {
                // The checks run in a fixed order and the first match wins: the Par511 scan-page
                // target, then the document list, then the CC document list, then the Par01
                // scan-page flag. If none matches, the activity only finishes. On an exception a
                // toast is shown and the scan page opens instead.
                try
                {
                    if (Parametry.Par511_FromDocListTo == Parametry.Par511_FromDocListTo_Enum.ScanPage)
                    {
                        Parametry.Par01_lista_pozycji_ze_skanowania = Parametry.Par01_lista_pozycji_ze_skanowania_Enum.FromScanPage;
                        var intent = new Intent(this, typeof(ActivityDokumentScanAddUniversal));
                        StartActivity(intent);
                    }
                    else if (Parametry.Par01_lista_pozycji_ze_skanowania2 == Parametry.Par01_lista_pozycji_ze_skanowania_Enum2.FromDocsList)
                    {
                        var intent = new Intent(this, typeof(ActivityDokumentyLista));
                        StartActivity(intent);
                    }
                    else if (Parametry.Par01_lista_pozycji_ze_skanowania2 == Parametry.Par01_lista_pozycji_ze_skanowania_Enum2.FromDocsCCList)
                    {
                        var intent = new Intent(this, typeof(ActivityDokumentyCcLista));
                        StartActivity(intent);
                    }
                    else if (Parametry.Par01_lista_pozycji_ze_skanowania == Parametry.Par01_lista_pozycji_ze_skanowania_Enum.FromScanPage)
                    {
                        var intent = new Intent(this, typeof(ActivityDokumentScanAddUniversal));
                        StartActivity(intent);
                    }
                    Finish();
                }
                catch (Exception ex)
                {
                    Toast.MakeText(this, ex.Message.ToString(), ToastLength.Long).Show();
                    var intent = new Intent(this, typeof(ActivityDokumentScanAddUniversal));
                    StartActivity(intent);
                    Finish();
                }
            };
            btnSearch.Click += (sender, e) =>
            {
                HideKeyboard(txtSearch);
                // Search mode turns non-empty text into the list filter and reloads. Code mode
                // stores the text as the last code, marks the origin as this list and hands over
                // to the scan page. Empty text does nothing in either mode.
                if (Parametry.Par04_trybszukania)
                {
                    if (txtSearch.Text != "")
                    {
                        Parametry.Par05_filtr_tryb_szukania = txtSearch.Text;
                        LoadDocPosList(0);
                    }
                }
                else
                {
                    if (txtSearch.Text != "")
                    {
                        Parametry.Par06_last_kod = txtSearch.Text;
                        Parametry.Par01_lista_pozycji_ze_skanowania = Parametry.Par01_lista_pozycji_ze_skanowania_Enum.FromDocPosList;

                        var intent = new Intent(this, typeof(ActivityDokumentScanAddUniversal));
                        StartActivity(intent);
                        Finish();
                    }
                }

                // The field is cleared after every press, so a repeated Enter with no new text is
                // a no-op.
                txtSearch.Text = "";

            };
            btnMenu.Click += (sender, e) =>
            {
                LoadDocPosListMenu();
            };
            btnSkaner.Click += (sender, e) =>
            {
                RunSkanerAsync();
            };
            btnRfid.Click += (sender, e) =>
            {
                var intent = new Intent(this, typeof(ActivityRfidSearchItems));
                // Request code 0 is shared with the product search. OnActivityResult does not tell
                // the two apart and reads a "barcode" extra from either.
                StartActivityForResult(intent, 0);
            };


            btnSearchProduct.Click += (sender, e) =>
            {
                Search();
            };

            //

            LoadDocPosList(0);

            Par_local_pokazywac_imager = Parametry.Par0_pokazywac_scan_from_imager;
            if (Par_local_pokazywac_imager)
            {
                // The ZXing scanner is initialized only when imager scanning is enabled, which is
                // the only case in which its button is visible.
                MobileBarcodeScanner.Initialize(Application);
                btnSkaner.Visibility = ViewStates.Visible;
            }
            else
            {

                btnSkaner.Visibility = ViewStates.Invisible;
            }

            // A System.Timers.Timer raises Elapsed on a pool thread, not on the UI thread. Its 500
            // ms interval delays the keyboard hide until after startup focus.
            t = new Timer();
            t.Interval = 500;
            t.Elapsed += t_Elapsed;
            t.Start();
        }
        /// <summary>
        /// Must run before any handler is attached, because every view field is null until it is
        /// looked up here.
        /// </summary>
        private void SetUpActivityElements()
        {
            btnBack = FindViewById<ImageButton>(Resource.Id.btnDocPosL_Back);
            btnMenu = FindViewById<ImageButton>(Resource.Id.btnDocPosL_Menu);
            btnSearch = FindViewById<Button>(Resource.Id.btnDocPosL_Search);
            txtSearch = FindViewById<EditText>(Resource.Id.txtDocPosL_Search);
            txtFilter = FindViewById<TextView>(Resource.Id.txtDocPosL_Filter);
            btnSkaner = FindViewById<ImageButton>(Resource.Id.ibtn_Scanner);
            btnRfid = FindViewById<Button>(Resource.Id.btnDocPosL_Rfid);
            // The RFID button is removed from the layout entirely (Gone) unless RFID is enabled.
            btnRfid.Visibility = Parametry.Par57_RFID_Enable ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
            btnSearchProduct = FindViewById<ImageButton>(Resource.Id.ibDocPosL_SearchProduct);

            txtInfoDocPosNag = FindViewById<TextView>(Resource.Id.txtInfoDocPosNag);
            // Hidden here and again on every reload, so this header text view never shows.
            txtInfoDocPosNag.Visibility = ViewStates.Gone;
            txtInfoDocPosNagZaznaczona = FindViewById<TextView>(Resource.Id.txtInfoDocPosNag_Zaznaczona);

            lv = FindViewById<ListView>(Resource.Id.lvDocPosL);
            iv_FilterClear = FindViewById<ImageView>(Resource.Id.iv_FilterClear);

            lv_docinfo = FindViewById<ListView>(Resource.Id.listViewDocInfo);

            _lblCounted = FindViewById<TextView>(Resource.Id.lblCounted);
            _lblDifference = FindViewById<TextView>(Resource.Id.lblDifference);
            _lblHeader = FindViewById<TextView>(Resource.Id.lblHeader);
            _lblToDo = FindViewById<TextView>(Resource.Id.lblToDo);
            // The hint follows the search mode, using the same expression as the menu toggle that
            // switches modes.
            txtSearch.Hint = (Parametry.Par04_trybszukania == false) ? GetString(Resource.String.strKod) : GetString(Resource.String.strSzukaj);
            _lblCounted.Text = GetString(Resource.String.strCounted);
            _lblDifference.Text = GetString(Resource.String.strDifference);
            _lblToDo.Text = GetString(Resource.String.strMissing);
            _lblHeader.Text = GetString(Resource.String.strDocPositions) + " - " + GetString(Resource.String.strProduct);
            ShowFilter();
        }
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            // Passes every key through unchanged.
            return base.OnKeyDown(keyCode, e);
        }

        /// <summary>
        /// Only a result of Ok is handled; any other result leaves the screen as it is. A barcode
        /// extra is fed through the same Enter path as typing, and a missing extra becomes an empty
        /// string, which the search handler ignores. An Ok result with no data only reloads the
        /// list.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (resultCode == Result.Ok)
            {
                if (data != null)
                {
                    var barcode = data.GetStringExtra("barcode") ?? "";
                    txtSearch.Text = barcode ?? "";
                    // A synthetic Enter event. TxtSearch_KeyPress checks only its key code.
                    var enterKeyArgs = new View.KeyEventArgs(true, Keycode.Enter, null);
                    TxtSearch_KeyPress(this, enterKeyArgs);
                }
                else
                {
                    LoadDocPosList(0);
                }
            }
        }
        /// <summary>
        /// An async void handler. Exceptions from the scan are caught below and shown as a toast
        /// rather than escaping. A cancelled scan returns null and leaves the field empty.
        /// </summary>
        private async void RunSkanerAsync()
        {
            txtSearch.Text = "";
            try
            {
                var scanner = new MobileBarcodeScanner();
                ZXing.Result result = await scanner.Scan();
                if (result != null)
                {
                    // A scanned code follows the same path as a typed one: a sound plays, then the
                    // search button handler runs.
                    txtSearch.Text = result.ToString();
                    Utilities.SoundMy.soundPoolGlobal.Play(Utilities.SoundMy.smGlobal[2], 1, 1, 1, 0, 1);
                    btnSearch.CallOnClick();
                }
            }
            catch (Exception ex_sk)
            {
                Toast.MakeText(ApplicationContext, ex_sk.Message.ToString(), ToastLength.Long).Show();
            }
        }
        protected void t_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopped before doing anything, so the timer fires only once.
            t.Stop();
            HideKeyboard(txtSearch);

        }

        protected void t_click_lv_Elapsed(object sender, ElapsedEventArgs e)
        {
            t_click_lv.Stop();

            long ev_time = SystemClock.UptimeMillis();

            long ev_time_long = SystemClock.UptimeMillis() + 100;
            float ev_x = 100f;
            float ev_y = 500f;
            int ev_metaState = 0;

            // The "?" placeholder is replaced once the click on row 0 reaches lv_ItemClick.
            txtInfoDocPosNagZaznaczona.Text = "?";
            lv.PerformItemClick(lv, 0, lv.GetItemIdAtPosition(0));

        }
        public void ShowKeyboard(View pView)
        {
            // Focus is requested first because ShowSoftInput acts on the view that holds focus.
            pView.RequestFocus();
            var imm = (Android.Views.InputMethods.InputMethodManager)Application.GetSystemService(Android.Content.Context.InputMethodService);
            imm.ShowSoftInput(pView, Android.Views.InputMethods.ShowFlags.Forced);
            imm.ToggleSoftInput(Android.Views.InputMethods.ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
        }
        public void HideKeyboard(View pView)
        {
            // Hides the keyboard through the view's window token, whether or not the view is
            // focused.
            var imm = (Android.Views.InputMethods.InputMethodManager)Application.GetSystemService(Android.Content.Context.InputMethodService);
            imm.HideSoftInputFromWindow(pView.WindowToken, HideSoftInputFlags.None);
        }
        private void ShowFilter()
        {
            // For a filter of ABC the label reads the localized filter word, then " : ABC". With a
            // null or empty filter, both the label and the clear icon are Gone.
            txtFilter.Text = GetString(Resource.String.strFilter) + " : " + Parametry.Par05_filtr_tryb_szukania;
            iv_FilterClear.Visibility = (string.IsNullOrEmpty(Parametry.Par05_filtr_tryb_szukania) ? ViewStates.Gone : ViewStates.Visible);
            txtFilter.Visibility = iv_FilterClear.Visibility;
        }
        private void TxtSearch_KeyPress(object sender, View.KeyEventArgs e)
        {
            if (e.KeyCode == Keycode.Enter)
            {
                // Enter runs the search handler. Any other key is marked unhandled so the EditText
                // still receives it as typing.
                btnSearch.CallOnClick();
            }
            else
            {
                e.Handled = false; //przekazanie evenetu dalej  
            }

        }
        /// <summary>
        /// Gives the localized yes or no text used in the menu summary toast.
        /// </summary>
        public string BoolToStringMultilanguage(bool par)
        {
            if (par)
            {
                return GetString(Resource.String.strTak);
            }
            else
            {
                return GetString(Resource.String.strNie);
            }
        }
        /// <summary>
        /// The options menu is rebuilt on every press, so its check marks always reflect the
        /// current Parametry flags.
        /// </summary>
        private void LoadDocPosListMenu()
        {
            PopupMenu menu;
            try
            {
                // Falls back to the constructor without gravity if the one with GravityFlags.End
                // throws.
                menu = new PopupMenu(this, btnMenu, GravityFlags.End);
            }
            catch
            {
                menu = new PopupMenu(this, btnMenu);
            }

            // Reads the PopupMenu's private mPopup field by reflection and calls
            // setForceShowIcon(true), so the icons show next to the titles.
            var fieldMPopup = menu.Class.GetDeclaredField("mPopup");
            fieldMPopup.Accessible = true;
            var mPopup = fieldMPopup.Get(menu);
            var argClass = new Java.Lang.Class[] { Java.Lang.Boolean.Type };
            var methodSetForceShowIcon = mPopup.Class.GetDeclaredMethod("setForceShowIcon", argClass);
            methodSetForceShowIcon.Invoke(mPopup, true);
            // Items 0 to 2 come from the inflated menu and map to group, only-differences and
            // search mode. The code treats item 3 as the one added below, so the inflated menu
            // must hold exactly three items.
            menu.Inflate(Resource.Menu.optionspozycje);
            menu.Menu.GetItem(0).SetChecked(Parametry.Par02_grupuj);//grupuj
            menu.Menu.GetItem(0).SetTitle("   " + GetString(Resource.String.strMenuGroup));
            menu.Menu.GetItem(1).SetChecked(Parametry.Par03_tylkoniezgodne);//tylko niezgodne
            menu.Menu.GetItem(1).SetTitle("   " + GetString(Resource.String.strMenuOnlyDifference));
            menu.Menu.GetItem(2).SetChecked(Parametry.Par04_trybszukania);
            menu.Menu.GetItem(2).SetTitle("   " + GetString(Resource.String.strMenuSearchMode));
            menu.Menu.Add("   " + GetString(Resource.String.srtMenuSortbyTime));
            menu.Menu.GetItem(3).SetCheckable(true);//sort po fakcie dodania
            menu.Menu.GetItem(3).SetIcon(Resource.Drawable.sort);
            menu.Menu.GetItem(3).SetChecked(Parametry.Par07_sortujpoodczycie);
            // The clear-filter item is added only while a filter is set. This is why the handler
            // checks for a menu size of 5 before reading item 4.
            if (Parametry.Par05_filtr_tryb_szukania != "")
            {
                menu.Menu.Add("   " + GetString(Resource.String.strMenuClearFilter));
                menu.Menu.GetItem(4).SetIcon(Resource.Drawable.close_settings);
            }

            var podsumowanie_wyboru = "";
            // Items are matched by their title text, which includes the three leading spaces, not
            // by ID. Each flag is set to the opposite of the check mark the item showed. A summary
            // toast follows every click, even one that changed nothing.
            menu.MenuItemClick += (s1, arg1) =>
            {
                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(0).TitleFormatted.ToString()) //grupuj
                {
                    if (arg1.Item.IsChecked) { Parametry.Par02_grupuj = false; }
                    else { Parametry.Par02_grupuj = true; }
                    LoadDocPosList(0);
                }
                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(1).TitleFormatted.ToString()) //tylko niezgodne
                {
                    if (arg1.Item.IsChecked) { Parametry.Par03_tylkoniezgodne = false; }
                    else { Parametry.Par03_tylkoniezgodne = true; }
                    LoadDocPosList(0);
                }
                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(2).TitleFormatted.ToString()) //tryb szukania
                {
                    if (arg1.Item.IsChecked) { Parametry.Par04_trybszukania = false; }
                    else { Parametry.Par04_trybszukania = true; }
                    // The hint and the product-search button follow the new mode. The
                    // product-search button shows only in code mode.
                    txtSearch.Hint = (Parametry.Par04_trybszukania == false) ? GetString(Resource.String.strKod) : GetString(Resource.String.strSzukaj);
                    btnSearchProduct.Visibility = Parametry.Par04_trybszukania ? ViewStates.Gone : ViewStates.Visible;
                    LoadDocPosList(0);
                }
                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(3).TitleFormatted.ToString()) //sort po fakcie dodania
                {
                    if (arg1.Item.IsChecked) { Parametry.Par07_sortujpoodczycie = false; }
                    else { Parametry.Par07_sortujpoodczycie = true; }
                    LoadDocPosList(0);
                }

                // The size check keeps GetItem(4) from running when the clear-filter item was
                // never added.
                if ((menu.Menu.Size() == 5) && arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(4).TitleFormatted.ToString()) //wyczysc filtr
                {
                    Parametry.Par05_filtr_tryb_szukania = "";
                    LoadDocPosList(0);
                }
                //podsumowanie wyboru 
                podsumowanie_wyboru = menu.Menu.GetItem(0).TitleFormatted.ToString() + " : " + BoolToStringMultilanguage(Parametry.Par02_grupuj) + "\n" +
                                      menu.Menu.GetItem(1).TitleFormatted.ToString() + " : " + BoolToStringMultilanguage(Parametry.Par03_tylkoniezgodne) + "\n" +
                                      menu.Menu.GetItem(2).TitleFormatted.ToString() + " : " + BoolToStringMultilanguage(Parametry.Par04_trybszukania) + "\n" +
                                      menu.Menu.GetItem(3).TitleFormatted.ToString() + " : " + BoolToStringMultilanguage(Parametry.Par07_sortujpoodczycie) + "\n" +
                                      GetString(Resource.String.strFilter) + ": " + Parametry.Par05_filtr_tryb_szukania;

                Toast.MakeText(this, podsumowanie_wyboru, ToastLength.Long).Show();


            };

            menu.DismissEvent += (s2, arg2) =>
            {
            };
            menu.Show();
        }
        /// <summary>
        /// Loading with the saved filter can fail. In that case a toast is shown and the list loads
        /// once more with an empty filter, while the stored filter text stays unchanged.
        /// </summary>
        private void LoadDocPosList(int na_jakiej_pozycji)
        {
            int dokId = Parametry.DocId;
            SQLiteHelper db = new SQLiteHelper(this);
            try
            {
                listItems = db.GetAllDocPos(dokId, Parametry.Par05_filtr_tryb_szukania, null);
            }
            catch (Exception x)
            {
                Toast.MakeText(this, x.Message ?? "", ToastLength.Long).Show();
                listItems = db.GetAllDocPos(dokId, "", null);
            }



            // Every reload creates a new adapter over the new listItems, so row indexes taken from
            // an earlier list no longer apply.
            this.lv.Adapter = new SQLiteBaseAdapter_ReadDocPositions(this, listItems);
            txtInfoDocPosNag.Visibility = ViewStates.Gone;
            listDocInfoItems = db.GetDocById(Parametry.DocId);
            this.lv_docinfo.Adapter = new SQLiteBaseAdapter_ReadDocInfo(this, listDocInfoItems);
            // Removing each handler before adding it keeps exactly one subscription, however often
            // the list reloads. Removing a handler that was never added does nothing.
            lv.ItemClick -= lv_ItemClick;
            lv.ItemLongClick -= lv_ItemLongClick;
            lv.ItemClick += lv_ItemClick;
            lv.ItemLongClick += lv_ItemLongClick;
            try
            {
                // Par06_last_docposition is the 0-based row of the last read code, as GetAllDocPos
                // counts it: the selection scrolls to that row and the item click marks the same
                // row. Example: a value of 3 scrolls row index 3 into view and then clicks it.
                int lastOrScannedPosition = Parametry.Par06_last_docposition;
                lv.SetSelection(lastOrScannedPosition);
                lv.PerformItemClick(lv, Parametry.Par06_last_docposition, lv.GetItemIdAtPosition(Parametry.Par06_last_docposition));//ustawia zaznaczenie w widoku z ostatnio dodanym                                                                                     
            }
            catch (Exception e)
            {
                Toast.MakeText(this, e.Message, ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Turns the 0-based position into a 1-based row number. For the third row of ten, the
        /// position is 2 and the label ends in 3/10. A position past the count shows 0.
        /// </summary>
        private void lv_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            int dpl_poz = 0;
            if ((e.Position + 1) <= lv.Count)
            {
                dpl_poz = e.Position + 1;
            }
            txtInfoDocPosNagZaznaczona.Text = GetMessageLvItemClick(dpl_poz);
        }

        private string GetMessageLvItemClick(int pozClick)
        {
            // This is the path by which the filter label updates after a reload, since each reload
            // ends by clicking a row.
            ShowFilter();
            // Uses the first three characters of the localized position string as a prefix, so
            // that string needs at least three characters.
            return GetString(Resource.String.strPosition).Substring(0, 3) + ": " + pozClick.ToString() + "/" + lv.Count.ToString();
        }

        /// <summary>
        /// Updates the row label like a normal click, then opens a delete and edit popup anchored
        /// to the first visible child rather than to the pressed row.
        /// </summary>
        private void lv_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            int dpl_poz = 0;
            if ((e.Position + 1) <= lv.Count)
            {
                dpl_poz = e.Position + 1;
            }

            txtInfoDocPosNagZaznaczona.Text = GetMessageLvItemClick(dpl_poz);

            try
            {
                if (menu_docpoz != null)
                {
                    menu_docpoz.Menu.Close();
                    menu_docpoz.Dispose();
                    menu_docpoz = null;
                }
                menu_docpoz = new PopupMenu(this, lv.GetChildAt(0), GravityFlags.End);

            }
            catch
            {
                menu_docpoz = new PopupMenu(this, lv.GetChildAt(0));
            }

            var fieldMPopup = menu_docpoz.Class.GetDeclaredField("mPopup");
            fieldMPopup.Accessible = true;
            var mPopup = fieldMPopup.Get(menu_docpoz);
            var argClass = new Java.Lang.Class[] { Java.Lang.Boolean.Type };
            var methodSetForceShowIcon = mPopup.Class.GetDeclaredMethod("setForceShowIcon", argClass);
            methodSetForceShowIcon.Invoke(mPopup, true);
            menu_docpoz.Inflate(Resource.Menu.optionsdocpoz);
            // The inflated items are cleared and replaced by two added items: index 0 deletes and
            // index 1 edits.
            menu_docpoz.Menu.Clear();
            menu_docpoz.Menu.Add("   " + GetString(Resource.String.strRecordDelete));
            menu_docpoz.Menu.Add("   " + GetString(Resource.String.strRecordEdit));
            menu_docpoz.Menu.GetItem(0).SetIcon(Resource.Drawable.delete);
            // With this flag set, the delete item stays in the menu at index 0 but is hidden.
            if (Par513_DisableDeletePositionInMenu)
            {

                menu_docpoz.Menu.GetItem(0).SetVisible(false);
            }
            menu_docpoz.Menu.GetItem(1).SetIcon(Resource.Drawable.edit);
            menu_docpoz.MenuItemClick += (s1, arg1) =>
            {
                // While grouping is on, rows cannot be edited or deleted, so any choice only shows
                // a toast.
                if (!Parametry.Par02_grupuj)
                {
                    if (arg1.Item.TitleFormatted.ToString() == menu_docpoz.Menu.GetItem(0).TitleFormatted.ToString()) //usuwanie pozycji
                    {
                        RunOnUiThread(() =>
                        {
                            menu_docpoz.Menu.Close();
                        });
                        // e.Position is captured from the long-click and used as an index into
                        // listItems. It is valid only while the adapter still holds that same
                        // list.
                        UsuwaniePozycji(e.Position);
                    }
                    if (arg1.Item.TitleFormatted.ToString() == menu_docpoz.Menu.GetItem(1).TitleFormatted.ToString()) // edycja pozycji
                    {
                        RunOnUiThread(() =>
                        {
                            menu_docpoz.Menu.Close();
                        });
                        EdycjaPozycji(e.Position);
                    }
                }
                else
                {
                    Toast.MakeText(this, GetString(Resource.String.strNoEditable), ToastLength.Long).Show();
                }

            };

            menu_docpoz.DismissEvent += (s2, arg2) =>
            {
            };
            menu_docpoz.Show();
        }
        // Update position :
        public string UpdatePozycji(int no, string input)
        {
            string item_Kod = "";
            try
            {
                // The row index must match listItems. Any error here or below, including a bad
                // number, is returned as message text instead of being thrown. An empty string
                // means success.
                Table_ReadDocPositionInfo docInfo = listItems[no];

                item_Kod = docInfo.KodKreskowy;
                SQLiteHelper dBase = new SQLiteHelper(this);
                //prostsze i sprawdzone -update
                global::Android.Database.ICursor dbC = dBase.getTable2PosByDocIdAndKodKreskowy(Parametry.DocId, item_Kod);
                dbC.MoveToFirst();

                float ilosc_scan = dbC.GetFloat(dbC.GetColumnIndex("Ilosc"));
                float ilosc_zadana = dbC.GetFloat(dbC.GetColumnIndex("IloscZad"));

                // The text is parsed with the invariant culture after commas become dots. "2,5"
                // becomes 2.5, while "" or "1.234,5" fail, and the error text is returned.
                float ilosc_do_update_temp = float.Parse(input.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);

                DataStructures.Table2 item = new DataStructures.Table2
                {
                    DocId1 = Parametry.DocId,
                    KodKreskowy1 = item_Kod,
                    Ilosc = ilosc_do_update_temp,
                    Table2Id = docInfo.Table2Id
                };

                dBase.UpdateDocPosWithId_Simple(item);

                return "";
            }
            catch (Exception ex)
            {

                return ex.Message;

            }
        }
        //delete position :
        public void UsuwaniePozycji(int no)
        {
            Table_ReadDocPositionInfo docInfo = listItems[no];

            AlertDialog.Builder alertPositionDelete = new AlertDialog.Builder(this);
            alertPositionDelete.SetTitle(GetString(Resource.String.strDocPositions));
            alertPositionDelete.SetMessage(GetString(Resource.String.strCode) + ": " + docInfo.KodKreskowy + "\n" + docInfo.Nazwa + "\n\n" + GetString(Resource.String.strDelete) + " ?");

            alertPositionDelete.SetPositiveButton(GetString(Resource.String.strTak), (senderAlert, args) =>
            {
                SQLiteHelper db = new SQLiteHelper(this);
                db.DeleteDocPosWithId(Parametry.DocId, docInfo.Table2Id);
                // Reloading discards the old listItems, so row indexes captured earlier are stale
                // after a delete.
                LoadDocPosList(no);
            });

            alertPositionDelete.SetNeutralButton(GetString(Resource.String.strNie), (senderAlert, args) =>
            {
                // No re-clicks the same row, which restores the position label and the selection.
                lv.PerformItemClick(lv, no, lv.GetItemIdAtPosition(no));//ustawia zaznaczenie w widoku z ostatnio dodanym
            });

            Dialog dialogPositionlistDelete = alertPositionDelete.Create();
            dialogPositionlistDelete.Show();
        }
        //edit position :
        public void EdycjaPozycji(int no)
        {
            Table_ReadDocPositionInfo docInfo = listItems[no];
            // get document_position.xml view
            LayoutInflater li = LayoutInflater.From(this);
            View promptsView = li.Inflate(Resource.Layout.document_position, null);

            AlertDialog.Builder alert = new AlertDialog.Builder(this);
            alert.SetTitle(GetString(Resource.String.strDocPositions));
            alert.SetMessage(GetString(Resource.String.strCode) + ": " + docInfo.KodKreskowy + "\n" + docInfo.Nazwa + "\n\n" + GetString(Resource.String.strAmount));
            alert.SetView(promptsView);

            EditText userdata = promptsView.FindViewById<EditText>(Resource.Id.txtDocPosUpdate_IloscSpisana);
            userdata.Text = docInfo.IloscSpisana.ToString();
            userdata.SelectAll();
            userdata.RequestFocus();

            alert.SetCancelable(false)
                    .SetPositiveButton(GetString(Resource.String.strSave), (e, i) =>
                    {
                        // The returned error text is shown to the user. The list reloads
                        // whether or not the save worked.
                        string komunikat_bledu = UpdatePozycji(no, userdata.Text);
                        if (komunikat_bledu != "")
                        {
                            Toast.MakeText(this, komunikat_bledu, ToastLength.Long).Show();
                        }
                        // Stores the edited code as the last code, the same field the code-mode
                        // search sets.
                        Parametry.Par06_last_kod = docInfo.KodKreskowy;//zeby dac znac co bylo ostatnia zmieniane
                        HideKeyboard(userdata);
                        LoadDocPosList(no);
                    })
                    .SetNeutralButton(GetString(Resource.String.strCancel), (e, i) =>
                    {
                        alert.Dispose();
                        HideKeyboard(userdata);

                    });

            Dialog dialog = alert.Create();
            dialog.Show();
            // Called after Show so the field sits in a visible window when the keyboard is forced
            // up.
            ShowKeyboard(userdata);
        }



        public override void OnBackPressed()
        {
            // The hardware Back key follows the same routing as the on-screen back button, not a
            // plain finish.
            this.btnBack.CallOnClick();
        }
        /// <summary>
        /// Passes the current field text to the product search through the static
        /// Par513_SearchProductText, then clears the field. The result comes back to
        /// OnActivityResult under request code 0.
        /// </summary>
        public void Search()
        {
            var intent = new Intent(this, typeof(ActivityProductSearch));
            Par513_SearchProductText = txtSearch.Text ?? "";
            txtSearch.Text = "";
            StartActivityForResult(intent, 0);
        }
    }
}
