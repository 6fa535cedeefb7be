/*
 * Shows the CC documents stored in the local SQLite database, filtered by a description text and
 * by send status, and lets the user open, rename, retype, flag, send, share or delete them.
 * OnCreate looks up the views, wires the handlers and calls LoadDocsList, which queries
 * SQLiteHelper.GetDocsAll and binds a new adapter. Each action that changes data, and each search
 * or filter change, ends by calling LoadDocsList again, so listItems and the ListView change
 * together. Handlers that take a list position read listItems, so they act on the rows from the
 * latest load. Values the next screen needs are written to Parametry before StartActivity and
 * Finish, and the two popup menus are rebuilt on every open and match clicked items by their title
 * text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.Lang.Reflect;
using System.Timers;

using JRetailCommon.Models.Enums;
using BranoNo.Configuration;
using BranoNo.DataStructures;
using BranoNo.Services.LocalDB;
using BranoNo.Services.OnLine;
using BranoNo.Utilities;
using Message = BranoNo.Utilities.Message;

namespace BranoNo
{
    /// <summary>
    /// SingleTop makes a start intent aimed at this activity, while it is already on top of the
    /// task, reuse the existing instance instead of creating a second one. The fixed portrait
    /// orientation means rotation does not recreate the activity, so OnCreate and the first list
    /// load run only once per instance.
    /// </summary>
    [Activity(Label = "Lista dokumentów", Theme = "@android:style/Theme.DeviceDefault.Light.NoActionBar.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class ActivityDokumentyCcLista : Activity
    {
        #region Variables

        private Button btnSearch;

        private Button btnHome;

        private ImageButton btnAdd;

        private ImageButton btnSkaner;

        private ImageButton btnMenu;

        private ImageButton btnBack;

        private EditText txtSearch;

        private TextView txtFilter;

        private ListView lv;

        private TextView _lblHeader;

        private TextView _lr_docsType;

        /// <summary>
        /// Rows currently bound to the ListView. ListaPozycji, DokumentZmienNazwe, UsunDokument and
        /// the UpdateDoc methods take a position and look it up here, so they see whatever rows the
        /// most recent LoadDocsList produced.
        /// </summary>
        private IList<DocTable1> listItems;

        /// <summary>
        /// Holds the long-press menu between presses so that the next long press can close and
        /// dispose the previous one first. LoadDocTransferMenu declares a local with the same name
        /// and never touches this field.
        /// </summary>
        private PopupMenu menu;

        /// <summary>
        /// Holds the type-change submenu, with the same close-and-dispose pattern as the long-press
        /// menu before each new one is built.
        /// </summary>
        private PopupMenu menu_doc_type_change;

        /// <summary>
        /// Created in OnCreate; its IsShow flag lets lv_ItemClick avoid opening a second copy of
        /// the sent-document message.
        /// </summary>
        private Message localMessage;

        private TableLayout searchLayout;

        private ImageView iv_FilterClear;

        /// <summary>
        /// A System.Timers.Timer, so Elapsed is raised on a thread-pool thread rather than the UI
        /// thread.
        /// </summary>
        private Timer t;

        /// <summary>
        /// Description filter passed to GetDocsAll. It is changed only by SearchDoc, from the
        /// search box text, and an empty value makes ShowFilter hide the filter row.
        /// </summary>
        private string filterDocOpis = string.Empty;

        /// <summary>
        /// Send-status filter passed to GetDocsAll. It starts at the Parametry default, and the
        /// second overflow menu item switches it between Only_Sended and that default.
        /// </summary>
        private SQLiteHelper.DocsOnListBySendStatusEnum filterDocsBySendStatus = Parametry.Par510_DocsCcOnListBySendStatusDefault;

        /// <summary>
        /// Read once in OnCreate; it decides whether ZXing is initialised and whether the scan
        /// button is shown.
        /// </summary>
        bool Par_local_pokazywac_imager;

        /// <summary>
        /// Flips on every Enter key event, and only the event that finds it true runs SearchDoc.
        /// View key events arrive for both the down and the up action of a single press, so three
        /// events in a row give search, skip, search.
        /// </summary>
        private bool IsFirstEnter = true;

        #endregion Variables

        /// <summary>
        /// SetContentView must come before SetUpActivityElements, because FindViewById searches the
        /// inflated layout. Handlers are attached only after every view field is set, and
        /// localMessage is created before the first LoadDocsList so that later clicks and updates
        /// can show messages.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.ActivityDokumentyCcLista);

            SetUpActivityElements();

            // With barcode-input focus off, the search box gets raw input type Null, so the soft
            // keyboard does not come up by itself. The Click handler below still forces it open
            // through ShowKeyboard.
            if (!Parametry.Par52_focus_OnBarcodeInput)
            {
                txtSearch.SetRawInputType(Android.Text.InputTypes.Null);
            }
            // Focus is requested in both modes so that keystrokes typed on the device, including
            // those from a hardware scanner, go into the search box.
            txtSearch.RequestFocus();

            // SPOSOB PRZECHWYCENIA PRZYCISKU ENTER Z KLAWIATURY
            txtSearch.KeyPress += TxtSearch_KeyPress;

            // KLAWIATURA - OTWARCIE
            txtSearch.Click += (e, i) =>
            {
                ShowKeyboard(txtSearch);
            };

            localMessage = new Message(this);

            // WYJŚCIE
            btnBack.Click += delegate
            {
                OnBackPressed();
            };

            // stworzenie nowego dokumentu
            btnAdd.Click += delegate
            {
                ShowNewDoc();
            };

            // skaner kodów
            btnSkaner.Click += delegate
            {
                RunSkanerAsync();
            };

            // Clearing the box and then calling SearchDoc copies the empty text into
            // filterDocOpis. That hides the filter row and reloads the list without a description
            // filter.
            iv_FilterClear.Click += delegate
            {
                txtSearch.Text = "";
                SearchDoc();
            };

            // Menu
            btnMenu.Click += (e, i) =>
            {
                LoadDocTransferMenu();
            };

            if (Parametry.Par0_demo1_dokumenty)
            {
                // Demo mode replaces the header set in SetUpActivityElements with the same text
                // plus a demo suffix.
                _lblHeader.Text = GetString(Resource.String.dokumenty_lista) + " - " + GetString(Resource.String.dokumentyCC_lista_s) + " " +
                   Parametry.DistributionChangeDEMO(GetString(Resource.String.promoammm_doc));
            }

            // First load, using the initial empty description filter and the default send-status
            // filter.
            LoadDocsList();

            // Cleared on entry so no barcode carried over from another screen applies here.
            Parametry.Par06_last_kod = "";

            Par_local_pokazywac_imager = Parametry.Par0_pokazywac_scan_from_imager;
            // ZXing is initialised before any MobileBarcodeScanner is created in RunSkanerAsync.
            // Invisible, unlike Gone, keeps the button's space in the layout, so the header layout
            // stays the same in both modes.
            if(Par_local_pokazywac_imager)
            {
                ZXing.Mobile.MobileBarcodeScanner.Initialize(Application);
                btnSkaner.Visibility = ViewStates.Visible; 
            } else
            {
                btnSkaner.Visibility = ViewStates.Invisible;
            }

            // TIMER
            t = new Timer();
            // The timer fires after 500 ms. t_Elapsed stops it before doing anything, so each
            // Start gives exactly one callback.
            t.Interval = 500;
            t.Elapsed += new ElapsedEventHandler(t_Elapsed);
            // Started only in barcode-focus mode, so that half a second after the screen opens the
            // keyboard that the initial focus may have raised is hidden again.
            if(Parametry.Par52_focus_OnBarcodeInput)
            {
                t.Start();
            }

        }

        /// <summary>
        /// Runs once per Start: it stops the timer and then hides the soft keyboard for the search
        /// box.
        /// </summary>
        protected void t_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {

            t.Stop();

            HideKeyboard(txtSearch);

        }

        /// <summary>
        /// Must run after SetContentView. ShowFilter at the end needs txtFilter and iv_FilterClear,
        /// so both lookups come before it.
        /// </summary>
        private void SetUpActivityElements()
        {
            btnAdd = FindViewById<ImageButton>(Resource.Id.btnAdd);
            btnMenu = FindViewById<ImageButton>(Resource.Id.btnMenu);

            // zabezpieczenie przed dodawaniem nowego dokumentu
            btnAdd.Visibility = ViewStates.Invisible;
            // zabezpieczenie przed dodawaniem nowego dokumentu - END

            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            txtSearch = FindViewById<EditText>(Resource.Id.txtSearch);
            txtFilter = FindViewById<TextView>(Resource.Id.txtFilter);
            searchLayout = FindViewById<TableLayout>(Resource.Id.searchLayout);

            btnSkaner = FindViewById<ImageButton>(Resource.Id.btnSkaner);
            lv = FindViewById<ListView>(Resource.Id.listView1);
            _lblHeader = FindViewById<TextView>(Resource.Id.lblHeader);
            // Base header text. OnCreate may overwrite it afterwards in demo mode.
            _lblHeader.Text = GetString(Resource.String.dokumenty_lista) + " - " + GetString(Resource.String.dokumentyCC_lista_s);

            txtSearch.Hint = GetString(Resource.String.FilterDocNameHint);

            iv_FilterClear = FindViewById<ImageView>(Resource.Id.iv_FilterClear);

            // Filter is empty at this point, so this hides the filter text and the clear icon.
            ShowFilter();
        }

        /// <summary>
        /// Reloads only when the child activity reported Ok. The request code is not checked; the
        /// only StartActivityForResult in this class passes 0, for the API document list.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (resultCode == Result.Ok)
                LoadDocsList();
        }

        // SKANER
        async void RunSkanerAsync()
        {
            // Cleared before scanning, so a cancelled or failed scan leaves an empty box.
            txtSearch.Text = "";
            try
            {
                var scanner = new ZXing.Mobile.MobileBarcodeScanner();
                // Awaiting keeps the UI responsive while the scanner view is open. The result is
                // null when no code was read, and in that case nothing is searched.
                var result = await scanner.Scan();
                if (result != null)
                {
                    txtSearch.Text = result.ToString();
                    // SoundPool.Play arguments: sound id from entry 2 of SoundMy.smGlobal, left
                    // and right volume 1, priority 1, no loop, normal rate.
                    SoundMy.soundPoolGlobal.Play(SoundMy.smGlobal[2], 1, 1, 1, 0, 1);

                    // The scanned text becomes the description filter through the same path as
                    // typed input.
                    SearchDoc();

                }
            }
            catch (System.Exception exception)
            {
                // Any scanner exception is shown as a long toast on the application context
                // instead of leaving this method.
                Toast.MakeText(ApplicationContext, exception.Message.ToString(), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Focus comes first, because the input method service shows the keyboard for the view that
        /// has focus; both calls use the Forced flag.
        /// </summary>
        public void ShowKeyboard(Android.Views.View pView)
        {
            pView.RequestFocus();
            var imm = Application.GetSystemService(Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager;
            imm.ShowSoftInput(pView, Android.Views.InputMethods.ShowFlags.Forced);
            imm.ToggleSoftInput(Android.Views.InputMethods.ShowFlags.Forced, Android.Views.InputMethods.HideSoftInputFlags.ImplicitOnly);
        }

        /// <summary>
        /// Hides the keyboard for the window that owns the given view, using its window token and
        /// no flags.
        /// </summary>
        public void HideKeyboard(Android.Views.View pView)
        {
            var imm = Application.GetSystemService(Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager;
            imm.HideSoftInputFromWindow(pView.WindowToken, 0);
        }

        /// <summary>
        /// Example: filterDocOpis "ABC" gives the text "&lt;FiltrTxt&gt; : ABC" with both views
        /// visible. An empty filter sets both views to Gone, so the row takes no space.
        /// </summary>
        private void ShowFilter()
        {
            txtFilter.Text = GetString(Resource.String.FiltrTxt) + " : " + filterDocOpis;

            // The label copies the icon's visibility, so the two always show or hide together.
            iv_FilterClear.Visibility = string.IsNullOrEmpty(filterDocOpis) ? ViewStates.Gone : ViewStates.Visible;
            txtFilter.Visibility = iv_FilterClear.Visibility;
        }

        /// <summary>
        /// Order matters: the box text is copied into the filter before the reload, and the box is
        /// cleared only afterwards. The next scan or typed text then starts from empty while the
        /// filter keeps its value.
        /// </summary>
        private void SearchDoc()
        {
            HideKeyboard(txtSearch);
            filterDocOpis = txtSearch.Text;
            ShowFilter();
            LoadDocsList();
            txtSearch.Text = "";
        }

        /// <summary>
        /// Non-Enter keys are marked unhandled so the EditText still inserts them as text. Enter
        /// events are never marked unhandled, so the box does not receive Enter as input.
        /// </summary>
        private void TxtSearch_KeyPress(object sender, View.KeyEventArgs e)
        {
            if (e.KeyCode == Keycode.Enter)
            {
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
                e.Handled = false;
            }
        }

        // stworzenie nowego dokumentu

        private void ShowNewDoc()
        {
            // Collects the message of an exception thrown while starting the add screen. The
            // dialog after the branches shows it.
            string ErrorMsg = "";
            // With the one-document limit on, the add screen opens only while the list is empty.
            // lv.Count is the adapter's row count, so it reflects the active filters.
            if (Parametry.Par51_OgraniczenieDoJednegoDokumentu && lv.Count > 0)
            {
                Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                alert.SetTitle(GetString(Resource.String.dokumenty_lista));
                alert.SetMessage(GetString(Resource.String.KomunikatOgraniczenieDoJednegoDokumentu));
                alert.SetPositiveButton(GetString(Resource.String.komunikaty_ok), (sender, args) =>
                {
                });
                Dialog dialog = alert.Create();
                dialog.Show();
            }
            else
            {
                // Demo mode allows adding while the list has at most 2 rows. For example, 2 rows
                // opens the add screen, and 3 rows shows the licence dialog instead.
                if (Parametry.Par0_demo1_dokumenty && lv.Count > 2)
                {
                    Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                    alert.SetTitle(GetString(Resource.String.dokumenty_lista));
                    alert.SetMessage(Parametry.DistributionChangeDEMO(GetString(Resource.String.comment_combi_licence)));
                    alert.SetPositiveButton(GetString(Resource.String.komunikaty_ok), (sender, args) =>
                    {
                    });
                    Dialog dialog = alert.Create();
                    dialog.Show();
                }
                else
                {
                    try
                    {
                        // Cleared so the add screen does not inherit the name of a previously
                        // opened document.
                        Parametry.Par06_last_docname = "";
                        var StartDoc = new Intent(this, typeof(ActivityDokumentAdd));
                        StartActivity(StartDoc);
                        // Finish removes this activity from the back stack, so leaving the add
                        // screen does not return to this instance.
                        Finish();
                    }
                    catch (System.Exception e)
                    {
                        ErrorMsg = e.Message.ToString();
                    }
                }
            }

            // ErrorMsg is non-empty only when the catch above ran.
            if (ErrorMsg.Length > 0)
            {
                Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                alert.SetTitle(GetString(Resource.String.dokumenty_lista));
                alert.SetMessage(ErrorMsg);
                alert.SetPositiveButton(GetString(Resource.String.komunikaty_ok), (sender, args) =>
                {
                });
                Dialog dialog = alert.Create();
                dialog.Show();
            }
        }

        // ŁADUJE LISTĘ DOKUMENTÓW
        private void LoadDocsList()
        {


            // A new helper is created on every load; nothing database-related is kept in fields.
            SQLiteHelper db = new SQLiteHelper(this);
            try
            {
                // Only_CC limits the query to CC documents, and both filters held in this activity
                // are applied.
                listItems = db.GetDocsAll(filterDocOpis, SQLiteHelper.DocsOnListEnum.Only_CC, filterDocsBySendStatus);
            }
            catch (System.Exception e)
            {
                // poprawa, bo wywala się bez przyczyny
                listItems = db.GetDocsAll(filterDocOpis, SQLiteHelper.DocsOnListEnum.Only_CC, filterDocsBySendStatus);
            }

            // Every reload replaces listItems, and positions passed from list clicks index into
            // this list.
            lv.Adapter = new SQLiteBaseAdapter_ReadDocs(this, listItems);


            // Each reload puts these Parametry values back to their defaults: false flags, the
            // stored sort default and an empty filter string.
            Parametry.Par02_grupuj = false;
            Parametry.Par02_grupuj = false;
            Parametry.Par03_tylkoniezgodne = false;
            Parametry.Par04_trybszukania = false;
            Parametry.Par07_sortujpoodczycie = Parametry.Par07_sortujpoodczycie_default;
            Parametry.Par05_filtr_tryb_szukania = "";

            // Cleared again after every reload, not only on entry in OnCreate.
            Parametry.Par06_last_kod = "";

            // The handlers are removed before they are added so that repeated reloads keep exactly
            // one subscription of each. Without the removal, every reload would add another
            // handler, and one click would run it several times.
            lv.ItemClick -= lv_ItemClick;
            lv.ItemLongClick -= lv_ItemLongClick;
            lv.ItemClick += lv_ItemClick;
            lv.ItemLongClick += lv_ItemLongClick;

            try
            {
                // Par06_last_docid is used as a list position for scrolling. Any exception from
                // SetSelection is ignored so that scrolling cannot interrupt the load.
                int _num = Parametry.Par06_last_docid;
                lv.SetSelection(_num);
            }
            catch
            {
            }
        }

        // kliknięcie na LISTVIEW w wyniku wpisania i wyszukania tekstu w polu SEARCH
        private void lv_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
                // Positions index into listItems, which matches the adapter bound by the most
                // recent LoadDocsList.
                var listItem = listItems[e.Position];

            if (listItem != null)
            {
                // GetValueOrDefault treats a null status as 0. Only status 1 blocks opening: the
                // message is shown unless one is already visible, and the method returns.
                if (listItem.DocSendStatus.GetValueOrDefault() == 1)
                {
                    if (!localMessage.IsShow)
                    {
                        localMessage.ShowMessage(GetString(Resource.String.UwagaDocumentWysłany), true);
                    }

                    return;
                }
            }

            // DocId and name are stored before SetParametersForDocType, and the opened activity
            // reads the document from these Parametry values.
            Parametry.DocId = listItem.DocId;
            Parametry.Par06_last_docname = listItem.DocName;
            Parametry.SetParametersForDocType(listItem.DocType);

            string ErrorMsg = "";
            try
            {
                // The two origin markers and the target are set before the start. ListaPozycji
                // sets the same origin markers but DocPosList as the target.
                Parametry.Par01_lista_pozycji_ze_skanowania = Parametry.Par01_lista_pozycji_ze_skanowania_Enum.FromScanPage;
                Parametry.Par01_lista_pozycji_ze_skanowania2 = Parametry.Par01_lista_pozycji_ze_skanowania_Enum2.FromDocsCCList;
                Parametry.Par511_FromDocListTo = Parametry.Par511_FromDocListTo_Enum.ScanPage;

                var intentScanAddUniversal = new Intent(this, typeof(ActivityDokumentScanAddUniversal));
                StartActivity(intentScanAddUniversal);
                Finish();
            }
            catch (System.Exception ex)
            {
                ErrorMsg = ex.Message.ToString();
            }


            // When the first start threw, the same activity start is attempted once more.
            if (ErrorMsg.Length > 0)
            {
                var intentScanAddUniversal = new Intent(this, typeof(ActivityDokumentScanAddUniversal));
                StartActivity(intentScanAddUniversal);
                Finish();
            }
        }

        /// <summary>
        /// Takes a list position, or a negative value to skip the per-document flag updates. It
        /// shows a spinner and sends through DocumentToApiTransmitter only while that transmitter's
        /// CurrentStatus is InProcess. Otherwise the result stays ObjectMismatch and nothing is
        /// sent. The final status text is shown, and the status is returned.
        /// </summary>
        [Obsolete]
        public async Task<StatusEnum> TrySendDocumentsToAPIWriteProcess(int idToUnExport)
        {
            ProgressDialog progress;
            progress = ProgressDialog.Show(this, GetString(Resource.String.progressDialog_title) ?? "",
                GetString(Resource.String.dokumenty_transfer_zaczynam), true);
            progress.SetProgressStyle(ProgressDialogStyle.Spinner);

            // wartość domyślna
            var apiCallStatus = StatusEnum.ObjectMismatch;

            // Success is judged from StatusDisplayText rather than from the returned status alone;
            // both must agree before local flags change.
            bool SendStatus;

            // Example: if CurrentStatus is not InProcess, no send happens, apiCallStatus stays
            // ObjectMismatch, and the export and send-status updates below are skipped.
            if (DocumentToApiTransmitter.CurrentStatus == StatusEnum.InProcess)
            {
                DocumentToApiTransmitter.SetDefaultsForDocumentTransmitter();

                DocumentToApiTransmitter.context = this.ApplicationContext;
                DocumentToApiTransmitter.StatusDisplayText = string.Empty;


                // The indicator handler is added here and removed near the end, so sends made one
                // after another do not stack subscriptions.
                DocumentToApiTransmitter.DocumentUpdaterStatusChanged += DocumentToApiTransmitter.DocumentsOperationIndicator;
                // Start transmisji dokumentów z telemtra za pomocą webApi

                apiCallStatus = await DocumentToApiTransmitter.TrySendDocumentsToApiAsync();

                // Puts the operation status back to InProcess after the send.
                DocumentToApiTransmitter.OperationStatusObject.OperationStatus = StatusEnum.InProcess;

            }

            // True when the transmitter's text contains either the English or the Polish save
            // phrase, so either UI language counts as a saved document.
            SendStatus = DocumentToApiTransmitter.StatusDisplayText.Contains("Document saved") || DocumentToApiTransmitter.StatusDisplayText.Contains("Zapisano dokument");
            // Both updates find the row by position in listItems, and each one reloads the list
            // after a successful database write. The second call therefore reads the reloaded
            // list.
            if (idToUnExport >= 0 && apiCallStatus == StatusEnum.OK && SendStatus)
            {
                UpdateDocDoEksportu(idToUnExport, false);
                UpdateDocSendStatus(idToUnExport, EnumDocSendStatus.Sended);
            }

            // A forced export runs only after a send that both returned OK and reported a save.
            // Its status then replaces the value returned to the caller.
            if(Parametry.ForceInventoryDocumentExport)
            {
                if (apiCallStatus == StatusEnum.OK)
                {
                    if (SendStatus)
                    {
                        apiCallStatus = await DocumentToApiTransmitter.TryToForceDocumentExport();
                    }
                }
            }

            // The message is shown whatever the outcome, including the not-sent path.
            localMessage.ShowMessage(DocumentToApiTransmitter.StatusDisplayText, true);

            // Paired with the subscription above.
            DocumentToApiTransmitter.DocumentUpdaterStatusChanged -= DocumentToApiTransmitter.DocumentsOperationIndicator;

            progress.Dismiss();

            return apiCallStatus;
        }
        // MENU

        private void LoadDocTransferMenu()
        {
            // Builds a new overflow menu on every tap. The three-argument constructor with right
            // gravity is tried first, and the two-argument form is used if it throws.
            PopupMenu menu;
            try
            {
                menu = new PopupMenu(this, btnMenu, GravityFlags.Right);
            }
            catch
            {
                menu = new PopupMenu(this, btnMenu);
            }

            // Uses reflection to reach the platform's private mPopup helper and call
            // setForceShowIcon(true), so the icons set below appear next to the item titles. This
            // depends on those internal names existing.
            Java.Lang.Reflect.Field field = menu.Class.GetDeclaredField("mPopup");
            field.Accessible = true;
            Java.Lang.Object menuPopupHelper = field.Get(menu);
            Java.Lang.Reflect.Method setForceIconsMethod = menuPopupHelper.Class.GetDeclaredMethod("setForceShowIcon",
                    new Java.Lang.Class[] { Java.Lang.Boolean.Type });
            setForceIconsMethod.Invoke(menuPopupHelper,
                    new Java.Lang.Object[] { true });

            // The inflated resource items are cleared at once, so only the items added in code
            // remain. Their indices are 0, 1 and 2, in the order they are added.
            menu.Inflate(Resource.Menu.popup_menu_docscc_list);
            menu.Menu.Clear();

            // Every title starts with three spaces. The click handler compares full title text, so
            // the three titles must stay distinct.
            menu.Menu.Add("   " + GetString(Resource.String.uslugi_get_docs_from_api));
            menu.Menu.GetItem(0).SetIcon(Resource.Drawable.icon_documents_get_api);
            // The API download item exists in every case but is visible only when API sync is
            // allowed.
            menu.Menu.GetItem(0).SetVisible(Parametry.ApiSyncAllowed);

            menu.Menu.Add("   " + GetString(Resource.String.dokumentyCC_transmit_to_API_R));
            menu.Menu.GetItem(1).SetCheckable(true);
            menu.Menu.GetItem(1).SetIcon(Resource.Drawable.icon_visible);
            // The check mark shows whether the list is currently limited to sent documents.
            bool SendStatus = filterDocsBySendStatus == SQLiteHelper.DocsOnListBySendStatusEnum.Only_Sended;
            menu.Menu.GetItem(1).SetChecked(SendStatus);


            menu.Menu.Add("   " + GetString(Resource.String.dokumenty_delete_all));
            menu.Menu.GetItem(2).SetIcon(Resource.Drawable.icon_delete);
            // Example: 4 rows with the Only_Sended filter makes delete-all visible, while 4 rows
            // with the default filter hides it. It is enabled only when Par0_kierownik is set.
            bool DeleteStatus = lv.Count > 0 && SendStatus;
            menu.Menu.GetItem(2).SetVisible(DeleteStatus);
            menu.Menu.GetItem(2).SetEnabled(Parametry.Par0_kierownik);

            // Each if compares the clicked title with one item's title, and the three checks are
            // independent of each other.
            menu.MenuItemClick += async (s1, arg1) =>
            {
                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(0).TitleFormatted.ToString())      // Sync API
                {
                    Parametry.Par510_DocsFromAPI = Parametry.DocsOnListEnum.Only_CC;
                    var doc = new Intent(this, typeof(ActivityDokumentyFromApiLista));
                    // Request code 0; OnActivityResult reloads the list when this child returns
                    // Ok.
                    StartActivityForResult(doc, 0);
                }
                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(1).TitleFormatted.ToString())  // wyświetlić dokumenty wysłane 
                {
                    // Android does not toggle a checkable popup item on click, so IsChecked still
                    // holds the state from before the click. Unchecked switches to sent documents,
                    // and checked goes back to the default filter.
                    if (!arg1.Item.IsChecked)
                    {
                        filterDocsBySendStatus = SQLiteHelper.DocsOnListBySendStatusEnum.Only_Sended;
                    }
                    else
                    {
                        filterDocsBySendStatus = Parametry.Par510_DocsCcOnListBySendStatusDefault;
                    }
                    LoadDocsList();
                }
                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(2).TitleFormatted.ToString())      // Usuń wszystkie
                {
                    // The menu is rebuilt on each open, so this delete-all item is reachable only
                    // in the sent-documents view. UsunDokumenty deletes the documents in
                    // listItems.
                    UsunDokumenty();
                }

            };
            // The dismiss handler does nothing.
            menu.DismissEvent += (s2, arg2) =>
            {
            };
            menu.Show();
        }


        // kliknięcie i chwyyyyytyyyyanieeeeeeee na LISTVIEW - menu Usuń, Eksportuj, Przenieś itd.    
        private void lv_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)       // lista
        {
            // MENU
            try
            {
                // The previous long-press menu is closed and disposed before a new one replaces it
                // in the shared field.
                if (menu != null)
                {
                    menu.Menu.Close();
                    menu.Dispose();
                    menu = null;
                }

                // The menu is anchored to the search box with right gravity. If that throws, it
                // falls back to the first visible list row.
                menu = new PopupMenu(this, txtSearch, GravityFlags.Right);
            }
            catch
            {
                menu = new PopupMenu(this, lv.GetChildAt(0));

            }

            // EKSPORTUJ DOKUMENT - menu
            bool czy_eksportowac = false;
            // Both flags are read inside try, so a position that cannot be read leaves them false
            // and the full menu is built.
            bool czy_wyslane = false;
            try
            {
                DocTable1 _aktualnyDok = listItems[e.Position];
                czy_eksportowac = _aktualnyDok.DocDoEksportu;
                if(_aktualnyDok.DocSendStatus.GetValueOrDefault() == 1)
                {
                    czy_wyslane = true;
                }
            }
            catch
            {
            }

            // KONTEKSTOWE MENU POJAWIA SIĘ W MIEJSCU KLIKNIĘCIA
            Field field = menu.Class.GetDeclaredField("mPopup");
            // Same reflection as in LoadDocTransferMenu, used to force item icons to show.
            field.Accessible = true;
            Java.Lang.Object menuPopupHelper = field.Get(menu);
            Java.Lang.Reflect.Method setForceIconsMethod = menuPopupHelper.Class.GetDeclaredMethod("setForceShowIcon",
                    new Java.Lang.Class[] { Java.Lang.Boolean.Type });
            setForceIconsMethod.Invoke(menuPopupHelper,
                    new Java.Lang.Object[] { true });

            // The inflated items are cleared, and the first four items added below get the fixed
            // indices 0 to 3 that the click handler uses.
            menu.Inflate(Resource.Menu.popup_menu_docscc_item);
            menu.Menu.Clear();

            menu.Menu.Add("   " + GetString(Resource.String.dokumenty_preview));
            menu.Menu.Add("   " + GetString(Resource.String.dokumenty_delete_single));
            menu.Menu.Add("   " + GetString(Resource.String.dokumenty_doc_name));
            menu.Menu.Add("   " + GetString(Resource.String.dokumenty_rename));

            menu.Menu.GetItem(0).SetIcon(Resource.Drawable.icon_visible);
            menu.Menu.GetItem(1).SetIcon(Resource.Drawable.icon_delete);
            menu.Menu.GetItem(2).SetIcon(Resource.Drawable.icon_edit);
            menu.Menu.GetItem(3).SetIcon(Resource.Drawable.icon_edit);

            // Items 2 and 3 open the type-change and rename dialogs, and both require
            // Par0_kierownik.
            menu.Menu.GetItem(2).SetEnabled(Parametry.Par0_kierownik);
            menu.Menu.GetItem(3).SetEnabled(Parametry.Par0_kierownik);

            // _poz holds the index of the last added item and is increased before each optional
            // Add. Example: USB sync only puts the mark item at 4 and share at 5. API sync, alone
            // or with USB, puts mark at 4, transfer at 5 and share at 6. No sync puts share at 4.
            int _poz = 3;
            // opcje menu końcowego transferu danych
            if (Parametry.UsbSyncAllowed || Parametry.ApiSyncAllowed)
            {
                _poz++;
                menu.Menu.Add("   " + GetString(Resource.String.dokumenty_mark));
                menu.Menu.GetItem(_poz).SetCheckable(true);
                menu.Menu.GetItem(_poz).SetIcon(Resource.Drawable.icon_eksport_csv);
                menu.Menu.GetItem(_poz).SetChecked(czy_eksportowac);
            }
            if (Parametry.ApiSyncAllowed)
            {
                _poz++;
                menu.Menu.Add("   " + GetString(Resource.String.uslugi_transfer_docs));
                menu.Menu.GetItem(_poz).SetIcon(Resource.Drawable.icon_upload);
            }
            // /opcje menu końcowego transferu danych
            
            _poz++;
            menu.Menu.Add("   " + GetString(Resource.String.dokumenty_exportUdostepnienieCC));
            menu.Menu.GetItem(_poz).SetIcon(Resource.Drawable.icon_csv_computer);

            // jeżeli wysłane to ukryj opcje - tylko możliwe usunięcie 
            if (czy_wyslane)
            {
                // A sent document keeps only item 1 visible; every other item is hidden, not
                // removed, so the indices do not change.
                for (int i = 0; i < menu.Menu.Size(); i++)
                {
                    if (i != 1)
                    {
                        menu.Menu.GetItem(i).SetVisible(false);
                    }
                }
                // The restore item goes after the last existing item. For example, with no sync it
                // lands at index 5. It is enabled only for Par0_kierownik.
                _poz++;
                menu.Menu.Add("   " + GetString(Resource.String.DocsCCButtonRestoreAsNotSended));
                menu.Menu.GetItem(_poz).SetIcon(Resource.Drawable.icon_edit);
                menu.Menu.GetItem(_poz).SetEnabled(Parametry.Par0_kierownik);
            }

            menu.MenuItemClick += (s1, arg1) =>
            {
                // The first four items are matched by index, and the rest by their title built
                // from resources. Each branch closes the menu on the UI thread before acting on
                // e.Position, which the lambda captured.
                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(0).TitleFormatted.ToString())      // Podgląd dokumentu
                {
                    RunOnUiThread(() =>
                    {
                        menu.Menu.Close();
                    });
                    ListaPozycji(e.Position);
                }
                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(1).TitleFormatted.ToString())      // Usuń dokument
                {
                    RunOnUiThread(() =>
                    {
                        menu.Menu.Close();
                    });
                    UsunDokument(e.Position);
                }
                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(2).TitleFormatted.ToString())      // Zmień typ dokumentu
                {
                    RunOnUiThread(() =>
                    {
                        menu.Menu.Close();
                    });
                    DokumentZmienTypLoadMenu(e.Position);
                }
                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(3).TitleFormatted.ToString())      // Zmień nazwę
                {
                    RunOnUiThread(() =>
                    {
                        menu.Menu.Close();
                    });
                    DokumentZmienNazwe(e.Position);
                }

                // Flips the local flag captured when the menu was built and writes it. The method
                // reloads the list after a successful write.
                if (arg1.Item.TitleFormatted.ToString() == "   " + GetString(Resource.String.dokumenty_mark))      // Eksport CSV
                {
                    if (!czy_eksportowac)
                        czy_eksportowac = true;
                    else
                        czy_eksportowac = false;

                    RunOnUiThread(() =>
                    {
                        menu.Menu.Close();
                    });
                    UpdateDocDoEksportu(e.Position, czy_eksportowac);
                }
                if (arg1.Item.TitleFormatted.ToString() == "   " + GetString(Resource.String.uslugi_transfer_docs))      // Transmisja danych
                {
                    RunOnUiThread(() =>
                    {
                        menu.Menu.Close();
                    });

                    // The row is flagged first, and then the database count decides the next step.
                    // A send starts only when exactly one document is flagged. Example: with
                    // another document already flagged the count is 2, GetDocsToExportCount shows
                    // the restriction message, no send happens, and this row stays flagged.
                    UpdateDocDoEksportu(e.Position, true);
                    if (GetDocsToExportCount() == 1)
                    {
                        if (Parametry.ApiSyncAllowed)
                        {
                            RunOnUiThread(async () =>
                            {
                                await TrySendDocumentsToAPIWriteProcess(e.Position);
                            });
                        }
                    }
                }
                if (arg1.Item.TitleFormatted.ToString() == "   " + GetString(Resource.String.dokumenty_exportUdostepnienieCC))
                {
                    RunOnUiThread(() =>
                    {
                        menu.Menu.Close();
                    });
                    DokumentCCUdostepnij (e.Position);
                }

                // przywróci status wysłania dokumentu na niewysłany
                if (arg1.Item.TitleFormatted.ToString() == "   " + GetString(Resource.String.DocsCCButtonRestoreAsNotSended))
                {
                    RunOnUiThread(() =>
                    {
                        menu.Menu.Close();
                    });
                    // Sets the send status back to NoSend; a successful write reloads the list.
                    UpdateDocSendStatus(e.Position, EnumDocSendStatus.NoSend);
                }
            };
            // The dismiss handler does nothing.
            menu.DismissEvent += (s2, arg2) =>
            {
            };
            menu.Show();
        }

        // Lista pozycji
        public void ListaPozycji(int no)
        {
            // Works like a plain item click but skips the sent-status check and opens the position
            // list, with DocPosList as the target.
            DocTable1 _linepos = listItems[no];
            Parametry.DocId = _linepos.DocId;
            Parametry.Par06_last_docname = _linepos.DocName;
            Parametry.SetParametersForDocType(_linepos.DocType);


            string ErrorMsg = "";
            try
            {
                Parametry.Par01_lista_pozycji_ze_skanowania = Parametry.Par01_lista_pozycji_ze_skanowania_Enum.FromScanPage;
                Parametry.Par01_lista_pozycji_ze_skanowania2 = Parametry.Par01_lista_pozycji_ze_skanowania_Enum2.FromDocsCCList;

                Parametry.Par511_FromDocListTo = Parametry.Par511_FromDocListTo_Enum.DocPosList;

                var StartDoc = new Intent(this, typeof(ActivityDokumentPozycjeLista));
                StartActivity(StartDoc);
                Finish();
            }
            catch (System.Exception e)
            {
                ErrorMsg = e.Message.ToString();
            }


        }

        // ZMIENIA TYP DOKUMENTU

        public void DokumentZmienTypLoadMenu(int no)
        {
            // Builds the type submenu from Par49_doc_type_list without the row's current type.
            // Example: types A, B and C for a row of type B give a menu with A and C.
            DocTable1 _linepos = listItems[no];
            string _oldtype = _linepos.DocType;

            try
            {
                if (menu_doc_type_change != null)
                {
                    menu_doc_type_change.Menu.Close();
                    menu_doc_type_change.Dispose();
                    menu_doc_type_change = null;
                }

                // Both constructors anchor the menu to the first visible list row; the second one
                // is used when the gravity form throws.
                menu_doc_type_change = new PopupMenu(this, lv.GetChildAt(0), GravityFlags.Right);
            }
            catch
            {
                menu_doc_type_change = new PopupMenu(this, lv.GetChildAt(0));

            }

            menu_doc_type_change.Inflate(Resource.Menu.popup_doc_type_change_menu);
            menu_doc_type_change.Menu.Clear();


            foreach (DocType dokT in Parametry.Par49_doc_type_list)
            {
                // These titles have no leading spaces, so the clicked title is exactly the type
                // name passed to DokumentZmienTyp.
                if (dokT.DocType_Nazwa != _oldtype)
                    menu_doc_type_change.Menu.Add(dokT.DocType_Nazwa);
            }


            menu_doc_type_change.MenuItemClick += (s1, arg1) =>
            {
                RunOnUiThread(() =>
                {
                    menu_doc_type_change.Menu.Close();
                });

                string MenuDocType = arg1.Item.TitleFormatted.ToString();

                // The position captured when the menu was built is passed on, not a fresh lookup.
                DokumentZmienTyp(no, MenuDocType);
            };
            menu_doc_type_change.DismissEvent += (s2, arg2) =>
            {
            };
            // If every configured type equals the current one, or the list is empty, a message is
            // shown instead of an empty menu.
            if (menu_doc_type_change.Menu.Size() > 0)
            {
                menu_doc_type_change.Show();
            }
            else
            {
                localMessage.ShowMessage(GetString(Resource.String.dokumenty_nie_ma_typow_doc) + " !", false);
            }
        }

        /// <summary>
        /// Asks for confirmation and cannot be dismissed by tapping outside. Only Yes writes the
        /// type, and the exception text returned by UpdateDocType is shown if it is not empty.
        /// </summary>
        public void DokumentZmienTyp(int no, string new_type)
        {
            DocTable1 _linepos = listItems[no];

            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
            alert.SetTitle(GetString(Resource.String.dokumenty_lista));
            alert.SetMessage(GetString(Resource.String.dokumenty_doc_name) + ": " + _linepos.DocName + " " +
                 GetString(Resource.String.dokumenty_doc_type) + " " + _linepos.DocType + " " + GetString(Resource.String.dokumenty_zmienTypNaZmienTypNaNowy) + " " + new_type + " ?");

            alert.SetCancelable(false)
                .SetPositiveButton(GetString(Resource.String.komunikaty_yes), (e, i) =>
                {
                    var _errorMsg = UpdateDocType(no, new_type);
                    if (_errorMsg != "")
                    {
                        localMessage.ShowMessage(_errorMsg, true);
                    }
                })
                .SetNeutralButton(GetString(Resource.String.komunikaty_no), (e, i) =>
                {
                    alert.Dispose();
                });

            Dialog dialog = alert.Create();
            dialog.Show();
        }

        // dokument CC Udostępnij

        [Obsolete]
        public void DokumentCCUdostepnij(int no)
        {
            // The row lookup is inside try, so an invalid position or a sharing failure appears as
            // a message instead of an exception.
            try
            {
                DocTable1 _linepos = listItems[no];

                Local_ImportExportFromFile fileAnalysis = new Local_ImportExportFromFile(this, GetString(Resource.String.dokumenty_exportUdostepnienieCC));
                fileAnalysis.DokumentCCUdostepnij(_linepos.DocId);
            }
            catch (System.Exception err)
            {
                localMessage.ShowMessage(err.Message, true);

            }
        }

        // Zmienia nazwę dokumentu
        public void DokumentZmienNazwe(int no)
        {
            // The row is read first so that the dialog can show the current name and type and
            // prefill the text box with the name.
            DocTable1 _linepos = listItems[no];

            LayoutInflater inflater = LayoutInflater.From(this);
            View docNameView = inflater.Inflate(Resource.Layout.popup_text, null);

            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);

            alert.SetTitle(GetString(Resource.String.dokumenty_lista));
            alert.SetMessage(GetString(Resource.String.dokumenty_rename) + ": " + _linepos.DocName + " " + GetString(Resource.String.dokumenty_doc_type).ToLower() + ": " + _linepos.DocType);
            alert.SetView(docNameView);

            Android.Widget.EditText userdata = docNameView.FindViewById<Android.Widget.EditText>(Resource.Id.editTextDialogUserInput);
            userdata.Text = _linepos.DocName;
            // The caret is placed at the end of the prefilled name so typing appends to it.
            userdata.SetSelection(userdata.Text.Length);
            userdata.RequestFocus();

            alert.SetCancelable(false)
                .SetPositiveButton(GetString(Resource.String.komunikaty_yes), (e, i) =>
                {
                    // The current box text is passed as typed; UpdateDocName rejects only the
                    // exact empty string.
                    var _errorMsg = UpdateDocName(no, userdata.Text);
                    if (_errorMsg != "")
                    {
                        localMessage.ShowMessage(_errorMsg, true);
                    }
                    Keyboard.HideKeyboard(userdata, Application);
                })
                .SetNeutralButton(GetString(Resource.String.komunikaty_no), (e, i) =>
                {
                    alert.Dispose();
                    Keyboard.HideKeyboard(userdata, Application);
                });

            Dialog dialog = alert.Create();

            dialog.Show();

            // Shown after dialog.Show, once the text box belongs to a visible window. Both buttons
            // hide the keyboard again.
            Keyboard.ShowKeyboard(userdata, Application);
        }

        // ZMIANA TYPU DOKUMENTU
        public string UpdateDocType(int no, string new_type)
        {
            // Two error paths: an empty type or a database error text is shown here and the method
            // still returns "". Only an exception's message is returned, for the caller to show.
            string _errorMsg = "";
            try
            {
                if (new_type != "")
                {

                    DocTable1 _linepos = listItems[no];
                    // Only DocId and the changed field are filled in, and UpdateDocType_Simple
                    // receives this partial row.
                    DocTable1 _updDok = new DocTable1();
                    _updDok.DocId = _linepos.DocId;
                    _updDok.DocType = new_type;

                    SQLiteHelper db = new SQLiteHelper(this);

                    string _retStr = db.UpdateDocType_Simple(_updDok);
                    if (_retStr != "")
                    {
                        localMessage.ShowMessage(_retStr, true);
                    }
                    else
                    {
                        // The name is stored before the reload on success.
                        Parametry.Par06_last_docname = _linepos.DocName;
                        LoadDocsList();
                    }

                }
                else
                {
                    localMessage.ShowMessage(GetString(Resource.String.dokumenty_doc_type_empty) + " !", true);
                }
            }
            catch (System.Exception ex)
            {
                _errorMsg = ex.Message.ToString();
            }

            return _errorMsg;
        }

        // ZMIANA NAZWY DOKUMENTU
        public string UpdateDocName(int no, string input)
        {
            // Same pattern as UpdateDocType. An empty input shows a message and writes nothing,
            // while whitespace-only input is written.
            string _errorMsg = "";
            try
            {
                if (input != "")
                {

                    DocTable1 _linepos = listItems[no];
                    DocTable1 _updDok = new DocTable1();
                    _updDok.DocId = _linepos.DocId;
                    _updDok.DocName = input;

                    SQLiteHelper db = new SQLiteHelper(this);

                    string _retStr = db.UpdateDocName_Simple(_updDok);
                    if (_retStr != "")
                    {
                        localMessage.ShowMessage(_retStr, true);
                    }
                    else
                    {
                        // Stores the new name, not the old one, before reloading.
                        Parametry.Par06_last_docname = input;
                        LoadDocsList();
                    }

                }
                else
                {
                    localMessage.ShowMessage(GetString(Resource.String.dokumenty_doc_name_empty) + " ! ", true);
                }
            }
            catch (System.Exception ex)
            {
                _errorMsg = ex.Message.ToString();
            }

            return _errorMsg;
        }

        // Ustawia znacznik eksportu dokumentu

        public string UpdateDocDoEksportu(int no, bool new_eksport)
        {
            // Writes the export flag for the row at the given position and reloads on success.
            // Database error text is shown here, and exception text is returned.
            string _errorMsg = "";
            try
            {

                DocTable1 _linepos = listItems[no];

                // DocTable1 - obiekt klasy do kopiowania
                DocTable1 _updDok = new DocTable1();
                _updDok.DocId = _linepos.DocId;
                // Only DocId and the flag are set on the partial row passed to the database
                // helper.
                _updDok.DocDoEksportu = new_eksport;

                SQLiteHelper db = new SQLiteHelper(this);

                string _retStr = db.UpdateDocDoEksportu_Simple(_updDok);
                if (_retStr != "")
                {
                    localMessage.ShowMessage(_retStr, true);
                }
                else
                {
                    Parametry.Par06_last_docname = _linepos.DocName;
                    LoadDocsList();
                }

            }
            catch (System.Exception ex)
            {
                _errorMsg = ex.Message.ToString();
            }

            return _errorMsg;
        }

        /// <summary>
        /// Same shape as UpdateDocDoEksportu, for the send status.
        /// </summary>
        public string UpdateDocSendStatus(int no, EnumDocSendStatus eSendStatus)
        {
            string _errorMsg = "";
            try
            {

                DocTable1 _linepos = listItems[no];

                // DocTable1 - obiekt klasy do kopiowania
                DocTable1 _updDok = new DocTable1();
                _updDok.DocId = _linepos.DocId;
                // The enum is stored as its int value, and lv_ItemClick and the long-press menu
                // treat 1 as sent.
                _updDok.DocSendStatus = (int)eSendStatus;

                SQLiteHelper db = new SQLiteHelper(this);

                string _retStr = db.UpdateDocSendStatus_Simple(_updDok);
                if (_retStr != "")
                {
                    localMessage.ShowMessage(_retStr, true);
                }
                else
                {
                    Parametry.Par06_last_docname = _linepos.DocName;
                    LoadDocsList();
                }

            }
            catch (System.Exception ex)
            {
                _errorMsg = ex.Message.ToString();
            }

            return _errorMsg;
        }

        // USUWA DOKUMENT

        public void UsunDokument(int no)
        {
            // The row object is captured before the dialog opens, so Delete removes that DocId
            // even if the list reloads while the dialog is open.
            DocTable1 _linepos = listItems[no];

            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
            alert.SetTitle(GetString(Resource.String.dokumenty_lista));
            alert.SetMessage(GetString(Resource.String.dokumenty_delete) + ": " + _linepos.DocName);

            alert.SetCancelable(false);
            alert.SetPositiveButton(GetString(Resource.String.komunikaty_delete), (sender, args) =>
            {
                SQLiteHelper db = new SQLiteHelper(this);
                db.DeleteDoc(_linepos.DocId);

                LoadDocsList();
            });
            alert.SetNeutralButton(GetString(Resource.String.komunikaty_cancel), (sender, args) =>
            {
            });

            Dialog dialog = alert.Create();
            dialog.Show();
        }

        //  Usuwa wszystkie dokumenty 
        public void UsunDokumenty()
        {
            // Cannot be dismissed by tapping outside. Delete is the only button that changes
            // anything.
            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
            alert.SetTitle(GetString(Resource.String.dokumenty_lista));
            alert.SetMessage(GetString(Resource.String.dokumenty_delete_all) ?? "");

            alert.SetCancelable(false);
            alert.SetPositiveButton(GetString(Resource.String.komunikaty_delete), (sender, args) =>
            {
                // listItems is read when Delete is pressed, not when the dialog opened. Each row
                // gets its own helper, and the list reloads once after the loop.
                foreach (DocTable1 singleItem in listItems)
                {
                    SQLiteHelper db = new SQLiteHelper(this);
                    db.DeleteDoc(singleItem.DocId); 
                }

                LoadDocsList();
            });
            alert.SetNeutralButton(GetString(Resource.String.komunikaty_cancel), (sender, args) =>
            {
            });

            Dialog dialog = alert.Create();
            dialog.Show();
        }

        // Pobiera ilość dokumentów do eksportu
        private int GetDocsToExportCount()
        {
            // Returns the number of export-flagged documents in the database, or 0 if the query
            // throws. Any count other than 1 also shows the restriction message, so the transfer
            // path in the long-press menu needs no message of its own.
            int _returnvalue = 0;
            try
            {
                SQLiteHelper db = new SQLiteHelper(this);

                _returnvalue = db.GetDocsToExportCount();

                if (_returnvalue != 1)
                {
                    localMessage.ShowMessage(GetString(Resource.String.ButtonTranfserDataToTerminalRestricted), true);
                }

            }
            catch (System.Exception err)
            {
                localMessage.ShowMessage(err.Message, true);

            }

            return _returnvalue;
        }
    }
}
