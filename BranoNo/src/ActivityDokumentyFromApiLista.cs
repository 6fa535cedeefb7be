/*
 * Lists inventory documents fetched from an API in a dialog-styled activity and hands the user's
 * choices off to other screens or to the local SQLite database. OnCreate finds the views and wires
 * the handlers, then starts the first load. LoadDocsListFromApi prepares the shared
 * DocumentToApiTransmitter and posts ProcessWrite to the UI thread. ProcessWrite downloads the
 * documents, filters them and builds the adapter. The filtered list in listItems is the state
 * every handler shares: row positions from clicks, long clicks and popup menus all index into it.
 * Edits made from the long-click popup (type, name, export flag, delete) are written to SQLite,
 * and each successful edit triggers a fresh load from the API.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Media;
using Android.Text;
using Android.Views.InputMethods;
using Android.Widget;
using BranoNo.DataStructures;
using BranoNo.Configuration;
using BranoNo.Services.OnLine;
using BranoNo.Services.LocalDB;
using BranoNo.Utilities;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Linq;
using System.Timers;
using JRetailCommon.Models.Documents;
using JRetailCommon.Models.Enums;
using System.Threading.Tasks;

namespace BranoNo
{
    /// <summary>
    /// SingleTop makes an instance already on top of the task receive a new intent instead of being
    /// created again; the dialog theme shows the list as a floating window.
    /// </summary>
    [Activity(Label = "... ", LaunchMode = LaunchMode.SingleTop, Theme = "@android:style/Theme.DeviceDefault.Light.Dialog")]
    public class ActivityDokumentyFromApiLista : Activity
    {
        /// <summary>
        /// Substring filter on document names, applied in ProcessWrite; it is set only by SearchDoc
        /// from the search box, and an empty value turns name filtering off.
        /// </summary>
        string filterDocOpis = string.Empty;

        Button btnSearch;
        Button btnHome;
        ImageButton btnAdd;
        ImageButton btnSkaner;
        ImageButton btnMenu, btnDocsDownloadSelected, btnBack;
        EditText txtSearch;
        TextView txtFilter;
        LinearLayout titleLayout;
        ListView lv;
        CheckBox lvSelect;
        TextView _lblHeader, _lr_docsType;
        IList<DocTable1> listItems_Old;
        /// <summary>
        /// Holds the list after the CC and name filters; the same object is handed to the adapter,
        /// so row positions index it directly. It starts empty, so a download before the first load
        /// finds nothing selected.
        /// </summary>
        IList<InventoryDocument> listItems = new List<InventoryDocument>();
        /// <summary>
        /// Holds the full download, which ProcessWrite reverses in place before filtering.
        /// </summary>
        List<InventoryDocument> list;
        /// <summary>
        /// The long-click popup is kept in a field so the previous one can be closed and disposed
        /// before a new one is built; LoadDocTransferMenu declares a local with the same name,
        /// which shadows this field.
        /// </summary>
        PopupMenu menu, menu_doc_type_change;
        private static string SCAN = "com.google.zxing.client.android";
        Utilities.Message localMessage;
        TableLayout searchLayout;
        ImageView iv_FilterClear;
        /// <summary>
        /// One-shot timer that hides the keyboard 500 ms after start; it is started only when
        /// Par52_focus_OnBarcodeInput is set.
        /// </summary>
        System.Timers.Timer t;
        bool Par_local_pokazywac_imager;
        /// <summary>
        /// Toggled on every Enter event so only every second one searches; View.KeyPress reports
        /// both the down and the up action, e.g. Enter down searches and sets false, and Enter up
        /// resets it to true without searching.
        /// </summary>
        bool IsFirstEnter = true;

        /// <summary>
        /// SetUpActivityElements must run before any of the handlers below are attached, because it
        /// assigns every view field they use.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.ListaItems_Universal);

            SetUpActivityElements();

            // With a null raw input type, focus alone does not open the soft keyboard, but key
            // events still reach the field; the Click handler below opens the keyboard explicitly.
            if (!Parametry.Par52_focus_OnBarcodeInput) txtSearch.SetRawInputType(InputTypes.Null);
            txtSearch.RequestFocus();
            txtSearch.KeyPress += TxtSearch_KeyPress;
            txtSearch.Click += delegate
            {
                ShowKeyboard(txtSearch);
            };

            localMessage = new Utilities.Message(this);

            btnBack.Click += delegate
            {
                SetResult(Result.Ok);
                Finish();
            };

            btnAdd.Click += delegate
            {
                ShowNewDoc();
            };

            btnSkaner.Click += delegate
            {
                RunSkanerAsync();
            };

            iv_FilterClear.Click += delegate
                {
                    txtSearch.Text = "";
                    SearchDoc();
                };

            btnMenu.Click += delegate
            {
                LoadDocTransferMenu();
            };

            btnDocsDownloadSelected.Click += delegate
            {
                DownloadSelectedDocsFromApiToDB();
            };

            // Not awaited, so OnCreate goes on with the scanner and timer setup while the download
            // is still running.
            LoadDocsListFromApi();

            Parametry.Par06_last_kod = "";
            Par_local_pokazywac_imager = Parametry.Par0_pokazywac_scan_from_imager;

            // ZXing is initialized only when the imager option is on, and only then is the scan
            // button shown, so RunSkanerAsync is reachable only after initialization.
            if (Par_local_pokazywac_imager)
            {
                ZXing.Mobile.MobileBarcodeScanner.Initialize(Application);
                btnSkaner.Visibility = ViewStates.Visible;
            }
            else { btnSkaner.Visibility = ViewStates.Invisible; }
            // The timer is set up every time but started only in barcode-focus mode, the mode in
            // which the input type was not nulled above; it then hides the keyboard that focus may
            // have opened.
            t = new System.Timers.Timer();
            t.Interval = 500;
            t.Elapsed += new ElapsedEventHandler(t_Elapsed);
            if (Parametry.Par52_focus_OnBarcodeInput)
                t.Start();
        }

        void LvSelect_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            int lvID = lv.Id;
        }

        /// <summary>
        /// Stopping first makes the timer fire only once per Start, even though System.Timers.Timer
        /// repeats by default.
        /// </summary>
        protected void t_Elapsed(object sender, ElapsedEventArgs e)
        {
            t.Stop();
            HideKeyboard(txtSearch);

        }

        /// <summary>
        /// Resolves every view the activity uses and sets the header texts; the add and menu
        /// buttons are hidden here, so their OnCreate handlers get no taps while hidden.
        /// </summary>
        private void SetUpActivityElements()
        {
            // Get our buttons    
            btnAdd = FindViewById<ImageButton>(Resource.Id.imageButtonAdd);
            btnMenu = FindViewById<ImageButton>(Resource.Id.imageButtonMenu);
            btnMenu.Visibility = ViewStates.Invisible;

            btnDocsDownloadSelected = FindViewById<ImageButton>(Resource.Id.imageButtonDocsDownloadSelected);

            btnAdd.Visibility = ViewStates.Invisible;

            btnBack = FindViewById<ImageButton>(Resource.Id.imageButtonBack);
            txtSearch = FindViewById<EditText>(Resource.Id.editTextSearch);
            txtFilter = FindViewById<TextView>(Resource.Id.textViewFilter);
            lvSelect = FindViewById<CheckBox>(Resource.Id.checkBoxList);
            searchLayout = FindViewById<TableLayout>(Resource.Id.tableLayoutSearch);
            btnSkaner = FindViewById<ImageButton>(Resource.Id.imageButtonSkaner);
            lv = FindViewById<ListView>(Resource.Id.listViewIt);

            _lblHeader = FindViewById<TextView>(Resource.Id.lblWarehousepage);
            titleLayout = FindViewById<LinearLayout>(Resource.Id.layoutTitle);
            // The custom title row is hidden, so the header text set next is not shown; the window
            // title from SetTitle is used instead.
            titleLayout.Visibility = ViewStates.Gone;
            _lblHeader.Text = GetString(Resource.String.page_receiptAdd) + " - " + GetString(Resource.String.page_docs_list);

            txtSearch.Hint = GetString(Resource.String.button_search);

            SetTitle(Resource.String.label_Comm_Menu_KomunikacjaZApi);

            iv_FilterClear = FindViewById<ImageView>(Resource.Id.imageViewFilterClear);
            // With the filter still empty at creation, this hides the filter label and the clear
            // icon.
            ShowFilter();
        }

        /// <summary>
        /// async void: the scan runs without blocking the UI, and any exception from creating or
        /// running the scanner becomes a long toast.
        /// </summary>
        async void RunSkanerAsync()
        {
            txtSearch.Text = "";

            try
            {
                var scanner = new ZXing.Mobile.MobileBarcodeScanner();

                var result = await scanner.Scan();

                // A null result means nothing was read; the search box then stays cleared and no
                // search or sound follows.
                if (result != null)
                {
                    txtSearch.Text = result.ToString();
                    // Signals a successful read before the search uses the scanned text as the
                    // name filter.
                    SoundMy.soundPoolGlobal.Play(SoundMy.smGlobal[2], 1, 1, 1, 0, 1);
                    SearchDoc();
                }
            }
            catch (Exception eq)
            {
                Toast.MakeText(this.ApplicationContext, eq.Message.ToString(), ToastLength.Long).Show();
            }

        }


        /// <summary>
        /// Focus is requested first because the input method shows the keyboard for the focused
        /// view.
        /// </summary>
        public void ShowKeyboard(View pView)
        {
            pView.RequestFocus();
            var imm = Application.GetSystemService(Context.InputMethodService) as InputMethodManager;
            imm.ShowSoftInput(pView, ShowFlags.Forced);
            imm.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
        }


        /// <summary>
        /// Hides the keyboard using the window token of the given view, which must be attached to a
        /// window.
        /// </summary>
        public void HideKeyboard(View pView)
        {
            var inputMethodManager = Application.GetSystemService(Context.InputMethodService) as InputMethodManager;
            inputMethodManager.HideSoftInputFromWindow(pView.WindowToken, HideSoftInputFlags.None);
        }

        /// <summary>
        /// Label and clear icon share one visibility: for a filter of "ABC" both show the filter
        /// caption followed by " : ABC", and for an empty filter both are gone.
        /// </summary>
        private void ShowFilter()
        {
            txtFilter.Text = GetString(Resource.String.label_filtr) + " : " + filterDocOpis;
            iv_FilterClear.Visibility = string.IsNullOrEmpty(filterDocOpis) ? ViewStates.Gone : ViewStates.Visible;
            txtFilter.Visibility = iv_FilterClear.Visibility;

        }
        /// <summary>
        /// The order matters: the text becomes the filter before the reload reads it, and the box
        /// is cleared only afterwards so the next entry or scan starts empty. The clear icon calls
        /// this with empty text, which removes the filter.
        /// </summary>
        private void SearchDoc()
        {
            HideKeyboard(txtSearch);
            filterDocOpis = txtSearch.Text;
            ShowFilter();

            LoadDocsListFromApi();

            txtSearch.Text = "";

        }

        private void TxtSearch_KeyPress(object sender, View.KeyEventArgs e)
        {

            if (e.KeyCode == Keycode.Enter)
            {
                // Only the first of each pair of Enter events runs a search; the second only
                // resets the flag.
                if (IsFirstEnter)
                {
                    SearchDoc();
                    IsFirstEnter = false;
                }
                else
                {
                    IsFirstEnter = true;
                }

            }
            else
            {
                // Non-Enter keys are marked unhandled so the EditText still processes them as
                // typing; Enter events leave Handled unchanged.
                e.Handled = false;
            }
        }

        /// <summary>
        /// Picks one of three outcomes: a one-document limit alert, a demo-limit alert, or opening
        /// ActivityDokumentAdd and closing this list. lv.Count counts the rows currently shown,
        /// after the CC and name filters.
        /// </summary>
        private void ShowNewDoc()
        {
            string error = "";

            // With Par51 on, any visible row blocks creating a new document.
            if (Parametry.Par51_OgraniczenieDoJednegoDokumentu && lv.Count > 0)//sprawdzamy czy jest co najmniej jeden dokument
            {
                //jakis dokument jest w bazie - nie wywolac kokumentu bo bedziemy mieli wiele otwarych dokumentow
                var alert = new AlertDialog.Builder(this);
                alert.SetTitle(GetString(Resource.String.page_inwent));
                alert.SetMessage(GetString(Resource.String.label_Doc_NAtensping));
                alert.SetPositiveButton(GetString(Resource.String.page_btn_ok), (sender, args) => { });
                Dialog dialog = alert.Create();
                dialog.Show();
            }

            else
            {
                // Demo mode allows a new document only while fewer than three rows are shown, e.g.
                // two rows open the add screen and three show the demo message.
                if (!Parametry.Par0_demo1_dokumenty || lv.Count < 3)//ogranicznie wersji demo
                {
                    try
                    {

                        Parametry.Par06_last_docname = "";// tworzony jest nowy dokument więc nie wiemy jak będzie się nazywa
                        Intent i = new Intent(this, typeof(ActivityDokumentAdd));
                        StartActivity(i);
                        Finish();
                    }
                    catch (System.Exception err)
                    {
                        error = err.Message.ToString();
                    }
                }
                else
                {
                    var alert = new AlertDialog.Builder(this);
                    alert.SetTitle(GetString(Resource.String.page_inwent));
                    alert.SetMessage(Parametry.DistributionChangeDEMO(GetString(Resource.String.label_Mess_ProgramWeWersjiDEMO_NieMoznaDodacKolejnegoDokumentu)));
                    alert.SetPositiveButton(GetString(Resource.String.page_btn_ok), (sender, args) => { });
                    Dialog dialog = alert.Create();
                    dialog.Show();
                }

                // Non-empty only when starting the add screen or finishing this one threw in the
                // try above.
                if (error.Length > 0)
                {
                    var alert = new AlertDialog.Builder(this);
                    alert.SetTitle(GetString(Resource.String.page_inwent));
                    alert.SetMessage(error);
                    alert.SetPositiveButton(GetString(Resource.String.page_btn_ok), (sender, args) => { });
                    Dialog dialog = alert.Create();
                    dialog.Show();

                }
            }
        }

        /// <summary>
        /// Shows a spinner, awaits the download, resets the transmitter status to Success and
        /// removes the indicator handler added by LoadDocsListFromApi. It then reverses, filters
        /// and binds the list. The returned list is the full reversed download, not the filtered
        /// listItems.
        /// </summary>
        [Obsolete]
        public async Task<List<InventoryDocument>> ProcessWrite()
        {
            // The progress dialog is indeterminate and stays up until the download await
            // completes.
            var progressDialog = ProgressDialog.Show(this, GetString(Resource.String.comm_operation_getData) ?? "", GetString(Resource.String.comm_operation_loadingFilesReadParse), true);
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);

            list = await DocumentToApiTransmitter.GetOnlyDocumentsFromApiAsync();

            progressDialog.Dismiss();

            // Status goes back to Success because LoadDocsListFromApi and the menu actions run
            // only in that state. The -= pairs with the += made before the download; each += adds
            // one more delegate, so without this removal the indicator would run once more per
            // load.
            DocumentToApiTransmitter.OperationStatusObject.OperationStatus = StatusEnum.Success;
            DocumentToApiTransmitter.DocumentUpdaterStatusChanged -= DocumentToApiTransmitter.DocumentsOperationIndicator;
            // True only for a non-null empty result; the transmitter's status text is then shown
            // and cleared so it is not shown again.
            if (list?.Count == 0)
            {
                localMessage.ShowMessage(DocumentToApiTransmitter.StatusDisplayText, true);
                DocumentToApiTransmitter.StatusDisplayText = string.Empty;
            }
            // The order is reversed before filtering. The position in listItems is the row
            // position, and every click handler indexes listItems with it.
            list.Reverse();
            listItems = list;
            // Only_CC keeps documents whose DocIsCC is exactly 1; any other setting keeps the
            // rest, e.g. values 0 and 2 stay and 1 is dropped.
            if (Parametry.Par510_DocsFromAPI == Parametry.DocsOnListEnum.Only_CC)
            {
                listItems = listItems.Where(x => x.DocIsCC == 1).ToList();
            }
            else
            {
                // The name filter that follows uses string.Contains, which is ordinal and
                // case-sensitive, so the filter "ab" does not match a document named "AB1".
                listItems = listItems.Where(x => x.DocIsCC != 1).ToList();
            }


            //jesli jest filtr
            if (!string.IsNullOrEmpty(filterDocOpis))
                listItems = listItems.Where(x => x.Name.Contains(filterDocOpis ?? "")).ToList();

            // The adapter receives the same filtered list object that listItems refers to.
            // Selection flags and click positions therefore both refer to this list.
            lv.Adapter = new SQLiteBaseAdapter_ReadDocsFromApi(this, listItems);
            return list;
        }

        //wczytanie danych do lv
        private async Task LoadDocsListFromApi()
        {



            try
            {
                // Any status other than Success makes the call return without touching the list.
                // ProcessWrite runs inside an async lambda handed to RunOnUiThread as an Action,
                // so this method returns once the lambda reaches its first await, before the
                // adapter is replaced.
                if (DocumentToApiTransmitter.CurrentStatus == StatusEnum.Success)
                {
                    DocumentToApiTransmitter.SetDefaultsForDocumentTransmitter();
                    DocumentToApiTransmitter.context = this.ApplicationContext;
                    DocumentToApiTransmitter.DocumentUpdaterStatusChanged += DocumentToApiTransmitter.DocumentsOperationIndicator;



                    RunOnUiThread(async () =>
                    {
                        await ProcessWrite();
                    });

                }
            }
            catch
            {

                // On failure the list is emptied. The adapter is not replaced, though, so the rows
                // on screen can differ from listItems until the next successful load.
                listItems = new List<InventoryDocument>();

            }
        }

        /// <summary>
        /// Stores the tapped document's id, name and type settings in the global Parametry, marks
        /// the source, and opens the universal scan screen, closing this one.
        /// </summary>
        private void lv_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // e.Position is used directly as an index into listItems. This depends on the adapter
            // having been built from the current listItems.
            var v = listItems[e.Position];
            // Convert.ToInt32 turns the API id into the int key used by the local database and the
            // next screen.
            Parametry.DocId = Convert.ToInt32(v.Id);
            Parametry.Par06_last_docname = v.Name;
            Parametry.SetParametersForDocType(v.DocumentType);

            string error = "";
            try
            {
                // These two markers tell the next screen which list it was opened from.
                Parametry.Par01_lista_pozycji_ze_skanowania = Parametry.Par01_lista_pozycji_ze_skanowania_Enum.FromScanPage;
                Parametry.Par01_lista_pozycji_ze_skanowania2 = Parametry.Par01_lista_pozycji_ze_skanowania_Enum2.FromDocsCCList;
                Intent i = new Intent(this, typeof(ActivityDokumentScanAddUniversal));
                StartActivity(i);
                Finish();

            }
            catch (System.Exception err)
            {
                error = err.Message.ToString();
            }

            // After a failure in the try, the same screen start is made once more; an exception at
            // that point is not caught here.
            if (error.Length > 0)
            {
                Intent i = new Intent(this, typeof(ActivityDokumentScanAddUniversal));
                StartActivity(i);
                Finish();
            }
        }

        /// <summary>
        /// Non-cancelable, so only the OK button closes it, and OK also ends this activity with
        /// Result.Ok.
        /// </summary>
        public void ShowFinal(String message)
        {
            var alert = new AlertDialog.Builder(this);
            alert.SetTitle(Resource.String.page_inwent);
            alert.SetMessage(message);

            alert.SetCancelable(false)
                .SetPositiveButton(Resource.String.page_btn_ok, (object sender, DialogClickEventArgs args) =>
                {
                    SetResult(Result.Ok);
                    Finish();

                });
            Dialog dialog = alert.Create();
            dialog.Show();
        }
        /// <summary>
        /// async void: downloads the checked documents and then shows the transmitter's status text
        /// in ShowFinal, whose OK button closes this list.
        /// </summary>
        private async void DownloadSelectedDocsFromApiToDB()
        {
            // The adapter was given this same list object, so both read the same
            // IsSelectedToDownloadFromAPI flag on each item.
            var listOfSelectedDocs = listItems.Where(x => x.IsSelectedToDownloadFromAPI == true).ToList();
            // ToList never returns null, so this is just a count check; with nothing checked the
            // button does nothing and shows no message.
            if (listOfSelectedDocs?.Count > 0)
            {

                // The indicator handler is attached only for this download and removed once it
                // ends, and the status is reset to Success so later loads pass their guard.
                DocumentToApiTransmitter.context = this.ApplicationContext;
                DocumentToApiTransmitter.DocumentUpdaterStatusChanged += DocumentToApiTransmitter.DocumentsOperationIndicator;
                var trigger = await DocumentToApiTransmitter.SetDocumentsFromApiAsync(listOfSelectedDocs);

                ShowFinal(DocumentToApiTransmitter.StatusDisplayText);

                DocumentToApiTransmitter.DocumentUpdaterStatusChanged -= DocumentToApiTransmitter.DocumentsOperationIndicator;
                DocumentToApiTransmitter.OperationStatusObject.OperationStatus = StatusEnum.Success;
            }
        }
        /// <summary>
        /// Builds a two-item popup on the menu button whose items start transfers through
        /// DocumentToApiTransmitter; the menu lives in a local variable, not in the menu field.
        /// </summary>
        private void LoadDocTransferMenu()
        {
            

            PopupMenu menu;
            // The gravity constructor is tried first; if it throws, the two-argument constructor
            // without gravity is used instead.
            try
            {
                menu = new PopupMenu(this, btnMenu, GravityFlags.Right);
            }
            catch
            {
                menu = new PopupMenu(this, btnMenu);
            }

            // Reflection reads the popup's private mPopup field and calls setForceShowIcon(true)
            // so the item icons are drawn; if either member is missing, an exception is thrown
            // here and the menu is never shown.
            Java.Lang.Reflect.Field mFieldPopup = menu.Class.GetDeclaredField("mPopup");
            mFieldPopup.Accessible = true;
            Java.Lang.Object mPopupWindow = mFieldPopup.Get(menu);
            Java.Lang.Reflect.Method mMethodSetForceIcons = mPopupWindow.Class.GetDeclaredMethod("setForceShowIcon", Java.Lang.Boolean.Type);
            mMethodSetForceIcons.Invoke(mPopupWindow, true);

            // The inflated resource items are cleared at once, so the menu holds only the items
            // added below, at indices 0 and 1.
            menu.Inflate(Resource.Menu.popup_menu_from_inw_docs);
            menu.Menu.Clear();
            // The leading spaces are part of the title and therefore part of the text comparison
            // in the click handler.
            menu.Menu.Add("   " + GetString(Resource.String.button_Comm_Work_Send_to_API));

            menu.Menu.Add("   " + GetString(Resource.String.button_Comm_Refresh));

            menu.Menu.GetItem(0).SetIcon(Resource.Drawable.inwazyjna_130__message_sms_hd_1);
            menu.Menu.GetItem(1).SetIcon(Resource.Drawable.subtract);

            // Items are matched by comparing title text, not ids. The first item calls
            // GetDocumentsFromApiAsync and the second calls TrySendDocumentsToApiAsync, each only
            // while the status is Success.
            menu.MenuItemClick += async (s1, arg1) =>
            {
                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(0).TitleFormatted.ToString() && DocumentToApiTransmitter.CurrentStatus == StatusEnum.Success)
                {
                    DocumentToApiTransmitter.SetDefaultsForDocumentTransmitter();
                    var trigger = await DocumentToApiTransmitter.GetDocumentsFromApiAsync();
                }
                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(1).TitleFormatted.ToString())
                {
                    // Starts as Pending, so when the status is not Success and nothing is sent,
                    // the forced export below is skipped because it requires Error.
                    StatusEnum trigger = StatusEnum.Pending;
                    if (DocumentToApiTransmitter.CurrentStatus == StatusEnum.Success)
                    {
                        DocumentToApiTransmitter.SetDefaultsForDocumentTransmitter();
                        trigger = await DocumentToApiTransmitter.TrySendDocumentsToApiAsync();
                    }

                    #region DocumentBackupSection

                    // The forced export runs only when the parameter allows it and the send
                    // attempt returned Error.
                    if (Parametry.ForceInventoryDocumentExport && trigger == StatusEnum.Error)
                        await DocumentToApiTransmitter.TryToForceDocumentExport();

                    #endregion

                }
            };

            menu.DismissEvent += (s2, arg2) => {
            };
            menu.Show();
        }

        /// <summary>
        /// Replaces any earlier long-click popup with a new one anchored to the first visible child
        /// row, not the pressed one. The row position is captured for every action chosen from it.
        /// </summary>
        private void lv_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            try
            {
                if (menu != null)
                {
                    menu.Menu.Close();
                    menu.Dispose();
                    menu = null;
                }

                // The try covers both the disposal and the gravity constructor; a failure in
                // either falls back to the plain constructor.
                menu = new PopupMenu(this, lv.GetChildAt(0), GravityFlags.Right);
            }
            catch
            {
                menu = new PopupMenu(this, lv.GetChildAt(0));
            }

            // Stays false when the id has no local record or when the lookup throws, since the
            // catch below leaves it untouched.
            Boolean czy_eksportowac = false;
            try
            {
                var doc = listItems[e.Position];
                // The export flag starts from the stored state of the document with this id, the
                // one the export item below updates.
                czy_eksportowac = new SQLiteHelper(this).GetDocsAll().FirstOrDefault(x => x.DocId == Convert.ToInt32(doc.Id))?.DocDoEksportu ?? false;
            }
            catch
            {
            }

            // Same reflection as the transfer menu, forcing icons to show; it throws if the
            // private members are not found.
            Java.Lang.Reflect.Field mFieldPopup = menu.Class.GetDeclaredField("mPopup");
            mFieldPopup.Accessible = true;
            Java.Lang.Object mPopupWindow = mFieldPopup.Get(menu);
            Java.Lang.Reflect.Method mMethodSetForceIcons = mPopupWindow.Class.GetDeclaredMethod("setForceShowIcon", Java.Lang.Boolean.Type);
            mMethodSetForceIcons.Invoke(mPopupWindow, true);

            // After Clear, the five items sit at indices 0 to 4: positions, delete, edit type,
            // edit name, export flag; the handler relies on this order.
            menu.Inflate(Resource.Menu.popup_menu_from_inw_doc);
            menu.Menu.Clear();
            menu.Menu.Add("   " + GetString(Resource.String.button_popup_Pozycje));

            menu.Menu.Add("   " + GetString(Resource.String.button_popup_Delete));
            menu.Menu.Add("   " + GetString(Resource.String.button_popup_Edit_Type));
            menu.Menu.Add("   " + GetString(Resource.String.button_popup_Edit_Name));
            menu.Menu.Add("   " + GetString(Resource.String.button_popup_Edit_Eksport));

            menu.Menu.GetItem(0).SetIcon(Resource.Drawable.inwazyjna_174_table_row);
            menu.Menu.GetItem(1).SetIcon(Resource.Drawable.inwazyjna_147_trash_delete_remove_bin_128);
            menu.Menu.GetItem(2).SetIcon(Resource.Drawable.inwazyjna_33__retail_german);
            menu.Menu.GetItem(3).SetIcon(Resource.Drawable.inwazyjna_11__stock_label);
            // Type and name editing are enabled only when Par0_kierownik is set.
            menu.Menu.GetItem(2).SetEnabled(Parametry.Par0_kierownik);
            menu.Menu.GetItem(3).SetEnabled(Parametry.Par0_kierownik);

            // The export item is checkable and starts checked from the stored local flag read
            // above.
            menu.Menu.GetItem(4).SetCheckable(true);
            menu.Menu.GetItem(4).SetIcon(Resource.Drawable.inwazyjna_file_upload_from_cloud_10);
            menu.Menu.GetItem(4).SetChecked(czy_eksportowac);

            // Every branch compares titles, closes the menu on the UI thread, and passes the
            // position captured at the long click, which indexes listItems as it is when the
            // action runs.
            menu.MenuItemClick += (s1, arg1) =>
            {
                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(0).TitleFormatted.ToString())//pokaż pozycje
                {
                    RunOnUiThread(() =>
                    {
                        menu.Menu.Close();
                    });
                    ListaPozycji(e.Position);
                }
                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(1).TitleFormatted.ToString())//usuń
                {
                    RunOnUiThread(() =>
                    {
                        menu.Menu.Close();
                    });
                    UsunDokument(e.Position);
                }
                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(2).TitleFormatted.ToString())//edytuj typ
                {
                    RunOnUiThread(() =>
                    {
                        menu.Menu.Close();
                    });
                    DokumentZmienTypLoadMenu(e.Position);
                }
                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(3).TitleFormatted.ToString())//edytuj nazwe
                {
                    RunOnUiThread(() =>
                    {
                        menu.Menu.Close();
                    });
                    DokumentZmienNazwe(e.Position);
                }

                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(4).TitleFormatted.ToString())//ustaw jako do eksportu
                {
                    // Choosing the checkable item inverts the captured flag, so a document
                    // marked for export is unmarked.
                    if (czy_eksportowac == false)
                    {
                        czy_eksportowac = true;
                    }
                    else
                    {
                        czy_eksportowac = false;
                    }
                    RunOnUiThread(() =>
                    {
                        menu.Menu.Close();
                    });
                    // E.g. a stored flag of true becomes false and is written as false for this
                    // document.
                    UpdateDocDoEksportu(e.Position, czy_eksportowac);
                }
            };

            menu.DismissEvent += (s2, arg2) => {
            };
            menu.Show();
        }

        /// <summary>
        /// Works like a row tap but opens the positions list screen for the chosen document and
        /// closes this one.
        /// </summary>
        public void ListaPozycji(int no)
        {
            var v = listItems[no];
            Parametry.DocId = Convert.ToInt32(v.Id);
            Parametry.Par06_last_docname = v.Name;
            Parametry.SetParametersForDocType(v.DocumentType);

            string error = "";
            try
            {
                Parametry.Par01_lista_pozycji_ze_skanowania = Parametry.Par01_lista_pozycji_ze_skanowania_Enum.FromScanPage;
                Parametry.Par01_lista_pozycji_ze_skanowania2 = Parametry.Par01_lista_pozycji_ze_skanowania_Enum2.FromDocsCCList;
                Intent i = new Intent(this, typeof(ActivityDokumentPozycjeLista));
                StartActivity(i);
                Finish();
            }
            catch (System.Exception err)
            {
                error = err.Message.ToString();
            }
        }

        /// <summary>
        /// Offers every configured type except the current one, e.g. types A, B, C with current B
        /// show A and C; duplicate names in the configuration give duplicate items.
        /// </summary>
        public void DokumentZmienTypLoadMenu(int no)
        {
            var v = listItems[no];
            string current_DocType = v.DocumentType;

            try
            {
                // The previous type menu is closed and disposed before a new one is anchored to
                // the first visible row.
                if (menu_doc_type_change != null)
                {
                    menu_doc_type_change.Menu.Close();
                    menu_doc_type_change.Dispose();
                    menu_doc_type_change = null;
                }

                menu_doc_type_change = new PopupMenu(this, lv.GetChildAt(0), GravityFlags.Right);
            }
            catch
            {
                menu_doc_type_change = new PopupMenu(this, lv.GetChildAt(0));
            }

            menu_doc_type_change.Inflate(Resource.Menu.popup_menu_from_inw_doc_change_type);
            menu_doc_type_change.Menu.Clear();
            foreach (var item in Parametry.Par49_doc_type_list)
            {
                if (item.DocType_Nazwa != current_DocType)
                {
                    menu_doc_type_change.Menu.Add(item.DocType_Nazwa);
                }
            }

            menu_doc_type_change.MenuItemClick += (s1, arg1) =>
            {

                RunOnUiThread(() =>
                {
                    menu_doc_type_change.Menu.Close();
                });
                // The chosen item's title is passed on unchanged as the new type name.
                string new_DocType = arg1.Item.TitleFormatted.ToString();
                DokumentZmienTyp(no, new_DocType);
            };

            menu_doc_type_change.DismissEvent += (s2, arg2) => {

            };

            // When every configured type equals the current one, there is nothing to show and a
            // message is displayed instead.
            if (menu_doc_type_change.Menu.Size() > 0)
            {
                menu_doc_type_change.Show();
            }
            else//nie bylo zadnych opcji na menu
            {
                localMessage.ShowMessage(GetString(Resource.String.label_NieMaInnychDostepnychTypow) + " !", false);
            }
        }

        /// <summary>
        /// Asks for confirmation before the type change. OK writes it through UpdateDocType, and
        /// cancel only disposes the builder. It is not cancelable, so only these buttons close it.
        /// </summary>
        public void DokumentZmienTyp(int no, string new_type)
        {
            var v = listItems[no];
            var alert = new AlertDialog.Builder(this);
            alert.SetTitle(GetString(Resource.String.page_inwent));
            alert.SetMessage(GetString(Resource.String.button_popup_Edit_Type) + ": " + v.Name + " " + GetString(Resource.String.form_add_doc_type_dot) + " " + v.DocumentType + " " + GetString(Resource.String.form_doc_values_zamien_plural) + " " + new_type + " ?");

            alert.SetCancelable(false)
            .SetPositiveButton(Resource.String.page_btn_ok, (sender, args) =>
            {
                string error = UpdateDocType(no, new_type);
            })
            .SetNeutralButton(Resource.String.page_btn_cancel, (sender, args) =>
            {
                alert.Dispose();
            });
            Dialog dialog = alert.Create();
            dialog.Show();
        }

        /// <summary>
        /// Opens a dialog whose input box is prefilled with the current name. OK saves the edited
        /// text through UpdateDocName, and both buttons hide the keyboard.
        /// </summary>
        public void DokumentZmienNazwe(int no)
        {
            var v = listItems[no];

            LayoutInflater layoutInflater = LayoutInflater.From(this);
            View view = layoutInflater.Inflate(Resource.Layout.inputbox3, null);

            var alert = new AlertDialog.Builder(this);
            alert.SetTitle(GetString(Resource.String.page_inwent));
            alert.SetMessage(GetString(Resource.String.button_popup_Edit_Name) + ": " + v.Name + " " + GetString(Resource.String.label_for).ToLower() + ": " + v.DocumentType);
            alert.SetView(view);

            EditText userdata = view.FindViewById<EditText>(Resource.Id.doc_name_editText1);
            userdata.Text = v.Name;

            // Puts the cursor after the last character, e.g. index 4 for a name of four
            // characters, so typing appends.
            userdata.SetSelection(userdata.Text.Length);
            userdata.RequestFocus();


            alert.SetCancelable(false)
            .SetPositiveButton(Resource.String.page_btn_ok, (sender, args) =>
            {
                string error = UpdateDocName(no, userdata.Text);
                Keyboard.HideKeyboard(userdata, this.Application);
            })
            .SetNeutralButton(Resource.String.page_btn_cancel, (sender, args) =>
            {
                alert.Dispose();
                Keyboard.HideKeyboard(userdata, this.Application);
            });
            Dialog dialog = alert.Create();
            dialog.Show();
            // The keyboard is shown after dialog.Show so the input field is already on screen.
            Keyboard.ShowKeyboard(userdata, this.Application);
        }

        /// <summary>
        /// Writes only the new type for this id to local SQLite and returns an exception message,
        /// or "" on success. A database error string is shown directly rather than returned.
        /// </summary>
        public string UpdateDocType(int no, string new_type)
        {

            string error = "";

            try
            {
                // Only the exact empty string is rejected; a type of spaces would pass.
                if (new_type != "")
                {
                    var v = listItems[no];

                    DocTable1 doc = new DocTable1();

                    doc.DocId = Convert.ToInt32(v.Id);

                    doc.DocType = new_type;

                    SQLiteHelper sqLiteHelper = new SQLiteHelper(this);

                    var errorBase = sqLiteHelper.UpdateDocType_Simple(doc);

                    if (errorBase != "")
                    {
                        localMessage.ShowMessage(errorBase, true);
                    }
                    else
                    {
                        Parametry.Par06_last_docname = v.Name;
                        // The list is reloaded from the API, not from the local database where the
                        // change was written.
                        LoadDocsListFromApi();
                    }
                }
                else
                {
                    localMessage.ShowMessage(GetString(Resource.String.label_zaPustyTyp) + " !", true);
                }
            }
            catch (System.Exception err)
            {
                error = err.Message.ToString();
            }
            return error;
        }

        /// <summary>
        /// Same flow as UpdateDocType, but it writes DocName and also records the new name in
        /// Par06_last_docname.
        /// </summary>
        public string UpdateDocName(int no, string input)
        {
            string error = "";

            try
            {
                // An empty name shows a message; whitespace-only input passes this check.
                if (input != "")
                {
                    var v = listItems[no];

                    DocTable1 doc = new DocTable1();

                    doc.DocId = Convert.ToInt32(v.Id);

                    doc.DocName = input;

                    SQLiteHelper sqLiteHelper = new SQLiteHelper(this);

                    var errorBase = sqLiteHelper.UpdateDocName_Simple(doc);

                    if (errorBase != "")
                    {
                        localMessage.ShowMessage(errorBase, true);
                    }
                    else
                    {
                        Parametry.Par06_last_docname = input;
                        LoadDocsListFromApi();
                    }
                }
                else
                {
                    localMessage.ShowMessage(GetString(Resource.String.label_ZaPustaNazwa) + " ! ", true);
                }
            }
            catch (System.Exception err)
            {
                error = err.Message.ToString();
            }
            return error;
        }

        /// <summary>
        /// Stores the export flag for this id; a bool has no empty case, so there is no input check
        /// before the write.
        /// </summary>
        public string UpdateDocDoEksportu(int no, bool new_eksport)
        {

            string error = "";

            try
            {

                var v = listItems[no];

                DocTable1 doc = new DocTable1();

                doc.DocId = Convert.ToInt32(v.Id);

                doc.DocDoEksportu = new_eksport;

                SQLiteHelper sqLiteHelper = new SQLiteHelper(this);

                var errorBase = sqLiteHelper.UpdateDocDoEksportu_Simple(doc);

                if (errorBase != "")
                {
                    localMessage.ShowMessage(errorBase, true);
                }
                else
                {
                    Parametry.Par06_last_docname = v.Name;
                    LoadDocsListFromApi();
                }


            }
            catch (System.Exception err)
            {
                error = err.Message.ToString();
            }
            return error;
        }

        /// <summary>
        /// Yes deletes the local record with this document's id and reloads from the API; No closes
        /// the dialog without changes.
        /// </summary>
        public void UsunDokument(int no)
        {
            var v = listItems[no];
            var alert = new AlertDialog.Builder(this);

            alert.SetTitle(Resource.String.page_inwent);
            alert.SetMessage(GetString(Resource.String.button_popup_Delete) + ": " + v.Name);

            alert.SetCancelable(false)
            .SetPositiveButton(Resource.String.page_btn_yes, (sender, args) =>
            {
                SQLiteHelper sqLiteHelper = new SQLiteHelper(this);

                sqLiteHelper.DeleteDoc(Convert.ToInt32(v.Id));

                LoadDocsListFromApi();

            })
            .SetNeutralButton(Resource.String.page_btn_no, (sender, args) =>
            {

            });
            Dialog dialog = alert.Create();
            dialog.Show();

        }
    }
}
