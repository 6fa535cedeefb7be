/*
 * Lists the locally stored documents, lets the user filter them by typed or scanned text and by
 * send status, and opens a chosen document in the scan, position-list, add or API screens. Every
 * refresh goes through LoadDocsList, which queries SQLiteHelper with the current text and status
 * filters, rebinds the adapter and resets several shared Parametry values. Menus and dialogs act
 * on a list position, which is used as an index into listItems, so that field must always match
 * what the ListView shows. The selected document is handed to the next screen through shared
 * static fields such as DocId and Par06_last_docname, set before that activity starts and this one
 * finishes.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Views.InputMethods;
using ZXing.Mobile;
using System.Threading.Tasks;
using BranoNo.Services.LocalDB;
using BranoNo.DataStructures;
using Java.Lang.Reflect;
using BranoNo.Utilities;
using JRetailCommon.Models.Enums;
using BranoNo.Services.OnLine;
using static BranoNo.Configuration.Parametry;
using Android.Text;
using Android.Runtime;

namespace BranoNo
{
    /// <summary>
    /// Portrait, full-screen activity; SingleTop reuses the instance when it is already at the top
    /// of the task instead of stacking a second copy.
    /// </summary>
    [Activity(Label = "Lista dokumentów", Theme = "@android:style/Theme.DeviceDefault.Light.NoActionBar.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class ActivityDokumentyLista : Activity
    {
        Button btnSearch;
        Button btnHome;
        ImageButton btnAdd;
        ImageButton btnSkaner;
        ImageButton btnBack;
        ImageButton btnMenu;
        EditText txtSearch;
        TextView txtFilter;
        ListView lv;

        TextView _lblHeader;

        private TextView _lr_docsType;

        /// <summary>
        /// Rows currently bound to the ListView; list positions from clicks index straight into it,
        /// and LoadDocsList replaces it on every reload.
        /// </summary>
        IList<DocTable1> listItems;
        /// <summary>
        /// Long-click popup, kept in a field so the previous one can be closed and disposed before
        /// a new one is built.
        /// </summary>
        PopupMenu menu;
        /// <summary>
        /// Type-change popup, kept for the same reason as the long-click menu.
        /// </summary>
        PopupMenu menu_doc_type_change;
        BranoNo.Utilities.Message localMessage;

        TableLayout searchLayout;
        ImageView iv_FilterClear;

        /// <summary>
        /// One-shot timer started in OnCreate that hides the soft keyboard shortly after the screen
        /// opens.
        /// </summary>
        Timer t;
        bool Par_local_pokazywac_imager;

        /// <summary>
        /// Text filter passed to GetDocsAll; empty means no text filter, and ShowFilter hides the
        /// filter label in that case.
        /// </summary>
        String filterDocOpis = String.Empty;
        /// <summary>
        /// Send-status filter, toggled between Only_Sended and this configured default by the
        /// "Tylko_wyslane" menu entry.
        /// </summary>
        SQLiteHelper.DocsOnListBySendStatusEnum filterDocsBySendStatus = BranoNo.Configuration.Parametry.Par510_DocsOnListBySendStatusDefault;

        /// <summary>
        /// Alternates on each Enter key event so that only every other Enter runs a search.
        /// </summary>
        bool IsFirstEnter = true;

        private static string SCAN = "com.google.zxing.client.android";

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The layout must be set before SetUpActivityElements looks up views, or every
            // FindViewById returns null.
            SetContentView(Resource.Layout.layoutDokumentyLista);
            SetUpActivityElements();

            // With input focus not forced onto the barcode field, the raw input type is cleared so
            // tapping the field does not bring up a text keyboard by itself; the Click handler
            // below shows one explicitly.
            if (!Par52_focus_OnBarcodeInput)
            {
                txtSearch.SetRawInputType(InputTypes.Null);
            }

            txtSearch.RequestFocus();
            txtSearch.KeyPress += TxtSearch_KeyPress;
            txtSearch.Click += (e, i) => ShowKeyboard(txtSearch);

            localMessage = new BranoNo.Utilities.Message(this);

            btnBack.Click += delegate
            {
                OnBackPressed();
            };

            btnAdd.Click += delegate
            {
                ShowNewDoc();
            };

            btnSkaner.Click += delegate { RunSkanerAsync(); };

            // Clearing the box and searching sets filterDocOpis to empty, which removes the text
            // filter and hides the filter label again.
            iv_FilterClear.Click += delegate
            {
                txtSearch.Text = "";
                SearchDoc();
            };

            btnMenu.Click += delegate { LoadDocTransferMenu(); };

            // In demo mode the header gets an extra note, replacing the text set in
            // SetUpActivityElements.
            if (Par0_demo1_dokumenty)
            {
                _lblHeader.Text = GetString(Resource.String.Dokumenty) + " - " + GetString(Resource.String.Lista_dokumentow) + " " + DistributionChangeDEMO(GetString(Resource.String.Ograniczone));
            }

            // The first load also resets the shared scan and sort parameters to their defaults.
            LoadDocsList();
            Par06_last_kod = "";

            Par_local_pokazywac_imager = Par0_pokazywac_scan_from_imager;
            // ZXing's camera scanner must be initialized with the Application before
            // RunSkanerAsync calls Scan; without the imager option the scan button is only made
            // invisible, so it still takes up its space in the layout.
            if (Par_local_pokazywac_imager)
            {
                MobileBarcodeScanner.Initialize(Application);

                btnSkaner.Visibility = ViewStates.Visible;
            }
            else
            {
                btnSkaner.Visibility = ViewStates.Invisible;
            }

            // Fires once after 500 ms, because the handler stops the timer, and is started only
            // when input focus is forced onto the barcode field.
            t = new Timer();
            t.Interval = 500;
            t.Elapsed += t_Elapsed;
            if (BranoNo.Configuration.Parametry.Par52_focus_OnBarcodeInput)
            {
                t.Start();
            }
        }

        /// <summary>
        /// Stops the timer first so the keyboard is hidden only once.
        /// </summary>
        protected void t_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            t.Stop();
            HideKeyboard(txtSearch);
        }


        void SetUpActivityElements()
        {

            btnAdd = FindViewById<ImageButton>(Resource.Id.buttonAdd);
            btnMenu = FindViewById<ImageButton>(Resource.Id.btnMenu);
            btnBack = FindViewById<ImageButton>(Resource.Id.btn_back);

            txtSearch = FindViewById<EditText>(Resource.Id.txtSearch);
            txtFilter = FindViewById<TextView>(Resource.Id.txtFilter);
            searchLayout = FindViewById<TableLayout>(Resource.Id.SearchLayout);
            btnSkaner = FindViewById<ImageButton>(Resource.Id.btnSkaner4);
            lv = FindViewById<ListView>(Resource.Id.lv);

            _lblHeader = FindViewById<TextView>(Resource.Id.txtMenuHeader);
            _lblHeader.Text = GetString(Resource.String.Dokumenty) + " - " + GetString(Resource.String.Lista_dokumentow);
            txtSearch.Hint = GetString(Resource.String.Filtr_na_lista_dokumentow);

            iv_FilterClear = FindViewById<ImageView>(Resource.Id.iv_FilterClear);

            // Runs while filterDocOpis is still empty, so the filter label and its clear icon
            // start hidden.
            ShowFilter();
        }


        /// <summary>
        /// Reached when ActivityDokumentyFromApiLista, started with StartActivityForResult,
        /// returns; the list is reloaded only on a successful result, since that screen may have
        /// changed the stored documents.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (resultCode == Result.Ok)
            {
                LoadDocsList();
            }
        }


        /// <summary>
        /// Clears the box, waits for the camera scan, and on a result puts the decoded text into
        /// the box, plays a sound and runs it as the text filter through SearchDoc. A null result
        /// leaves everything cleared, and any exception is shown as a toast.
        /// </summary>
        async void RunSkanerAsync()
        {
            txtSearch.Text = "";
            try
            {
                var scanner = new MobileBarcodeScanner();
                var sc = scanner.Scan();

                var result = await sc;

                if (result != null)
                {
                    txtSearch.Text = result.ToString();
                    SoundMy.soundPoolGlobal.Play(SoundMy.smGlobal[2], 1, 1, 1, 0, 1);
                    SearchDoc();
                }
            }
            catch (Exception e)
            {
                Toast.MakeText(ApplicationContext, e.Message.ToString(), ToastLength.Long).Show();
            }
        }



        /// <summary>
        /// Focuses the view and forces the soft keyboard open, then toggles it as well.
        /// </summary>
        public void ShowKeyboard(View pView)
        {
            pView.RequestFocus();
            InputMethodManager imm = Application.GetSystemService(Context.InputMethodService) as InputMethodManager;
            imm.ShowSoftInput(pView, ShowFlags.Forced);
            imm.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
        }

        public void HideKeyboard(View pView)
        {
            InputMethodManager imm = Application.GetSystemService(Context.InputMethodService) as InputMethodManager;
            imm.HideSoftInputFromWindow(pView.WindowToken, HideSoftInputFlags.None);
        }


        /// <summary>
        /// The label and the clear icon share one visibility: both are visible only when a text
        /// filter is set. For example, filterDocOpis "FV" shows "Filtr : FV" style text with the
        /// clear icon.
        /// </summary>
        void ShowFilter()
        {
            txtFilter.Text = GetString(Resource.String.Filtr) + " : " + filterDocOpis;
            iv_FilterClear.Visibility = string.IsNullOrEmpty(filterDocOpis) ? ViewStates.Gone : ViewStates.Visible;
            txtFilter.Visibility = iv_FilterClear.Visibility;
        }

        /// <summary>
        /// Order matters: the filter is read from the box before the box is cleared, so the typed
        /// or scanned text is kept as the active filter while the box is left empty for the next
        /// entry.
        /// </summary>
        void SearchDoc()
        {
            HideKeyboard(txtSearch);
            filterDocOpis = txtSearch.Text;
            ShowFilter();
            LoadDocsList();
            txtSearch.Text = "";
        }

        /// <summary>
        /// One physical Enter press reaches this listener as both a key-down and a key-up event, so
        /// toggling IsFirstEnter runs SearchDoc on the first event and skips the second. Keys other
        /// than Enter are left unhandled so the EditText still processes them.
        /// </summary>
        void TxtSearch_KeyPress(object sender, View.KeyEventArgs e)
        {
            if (e.KeyCode == Keycode.Enter)
            {
                if (IsFirstEnter)
                {
                    SearchDoc();
                    IsFirstEnter = false;

                    return;
                }
                else
                {
                    IsFirstEnter = true;

                    return;
                }
            }

            e.Handled = false;
        }

        /// <summary>
        /// Counts all stored documents, regardless of the list filters; used only for the demo
        /// limit.
        /// </summary>
        private int GetDocQty()
        {
            SQLiteHelper localDocSQL = new SQLiteHelper(this);
            return Convert.ToInt32(localDocSQL.GetDocCount());
        }

        // Internal Methods
        void ShowNewDoc()
        {
            String errMessage = "";

            // lv.Count reflects the filtered list, so this check depends on the current text and
            // status filters.
            if (Par51_OgraniczenieDoJednegoDokumentu && lv.Count > 0)
            {
                Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                alert.SetTitle(GetString(Resource.String.Dokumenty));
                alert.SetMessage(GetString(Resource.String.prohibited_several_open_documents));

                alert.SetPositiveButton(GetString(Resource.String.Ok), (sender, args) =>
                {
                });

                Dialog diag = alert.Create();
                diag.Show();
            }
            else
            {
                if (Par0_demo1_dokumenty && (GetDocQty() >= 3))
                {
                    Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                    alert.SetTitle(GetString(Resource.String.Dokumenty));
                    alert.SetMessage(DistributionChangeDEMO(GetString(Resource.String.Limit_dokumentow_osiagniety)));

                    alert.SetPositiveButton(GetString(Resource.String.Ok), (sender, args) =>
                    {
                    });

                    Dialog diag = alert.Create();
                    diag.Show();
                }
                else
                {
                    try
                    {
                        // Cleared so the add screen does not pick up the name of a previously
                        // opened document.
                        Par06_last_docname = "";

                        var tmp = new Intent(this, typeof(ActivityDokumentAdd));

                        this.StartActivity(tmp);
                        Finish();
                    }
                    catch (Exception exAll)
                    {
                        errMessage = exAll.Message.ToString();
                    }
                }
            }

            if (errMessage.Length > 0)
            {
                Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                alert.SetTitle(GetString(Resource.String.Dokumenty));
                alert.SetMessage(errMessage);

                alert.SetPositiveButton(GetString(Resource.String.Ok), (sender, args) =>
                {
                });

                Dialog diag = alert.Create();
                diag.Show();
            }
        }

        /// <summary>
        /// Loads the documents matching filterDocOpis and filterDocsBySendStatus, limited to
        /// Only_NoCC, and rebuilds the adapter over the new listItems so that positions keep
        /// matching.
        /// </summary>
        void LoadDocsList()
        {
            SQLiteHelper localDocSQL = new SQLiteHelper(this);

            try
            {
                listItems = localDocSQL.GetDocsAll(filterDocOpis, SQLiteHelper.DocsOnListEnum.Only_NoCC, filterDocsBySendStatus);
            }
            catch
            {
                listItems = localDocSQL.GetDocsAll(filterDocOpis, SQLiteHelper.DocsOnListEnum.Only_NoCC, filterDocsBySendStatus);
            }

            lv.Adapter = new SQLiteBaseAdapter_ReadDocs(this, listItems);

            // setting to default   Par02
            Par02_grupuj = false;
            // Every reload resets these shared scan, grouping and sort parameters, so the next
            // screen always starts from defaults.
            Par02_grupuj = false;
            Par03_tylkoniezgodne = false;
            Par04_trybszukania = false;
            Par07_sortujpoodczycie = Par07_sortujpoodczycie_default;
            Par05_filtr_tryb_szukania = "";
            Par06_last_kod = "";

            // Removing before adding keeps exactly one subscription of each handler, although this
            // method runs on every reload.
            lv.ItemClick -= lv_ItemClick;
            lv.ItemClick += lv_ItemClick;
            lv.ItemLongClick -= lv_ItemLongClick;
            lv.ItemLongClick += lv_ItemLongClick;

            // Tries to scroll to the value stored in Par06_last_docid; any error is ignored so the
            // reload itself still succeeds.
            try
            {
                int sel = Par06_last_docid;
                lv.SetSelection(sel);
            }
            catch (Exception exe) { }
        }

        /// <summary>
        /// A document whose send status is 1 cannot be opened. The message is shown only if none is
        /// already on screen, so repeated taps do not stack messages.
        /// </summary>
        void lv_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var itm = listItems[e.Position];

            if (itm != null)
            {
                if (itm.DocSendStatus.GetValueOrDefault() == 1)
                {
                    if (!localMessage.IsShow)
                    {
                        localMessage.ShowMessage(GetString(Resource.String.document_in_read_disabled), true);
                    }

                    return;
                }
            }

            // load DocId
            DocId = itm.DocId;
            Par06_last_docname = itm.DocName;
            SetParametersForDocType(itm.DocType);

            String errMessage = "";

            try
            {
                // These flags record that the scan screen was entered from the document list, so
                // it can navigate back correctly.
                Par01_lista_pozycji_ze_skanowania = Par01_lista_pozycji_ze_skanowania_Enum.FromScanPage;
                Par01_lista_pozycji_ze_skanowania2 = Par01_lista_pozycji_ze_skanowania_Enum2.FromDocsList;

                Par511_FromDocListTo = Par511_FromDocListTo_Enum.ScanPage;

                var tmp = new Intent(this, typeof(ActivityDokumentScanAddUniversal));

                this.StartActivity(tmp);
                Finish();
            }
            catch (Exception exAll)
            {
                errMessage = exAll.Message.ToString();
            }

            if (errMessage.Length > 0)
            {
                var tmp = new Intent(this, typeof(ActivityDokumentScanAddUniversal));

                this.StartActivity(tmp);
                Finish();
            }
        }

        /// <summary>
        /// Sends flagged documents through the shared static DocumentToApiTransmitter while a
        /// spinner is shown. The send runs only if the transmitter reports FreeToWork; otherwise
        /// the result stays Fail and the status text is whatever the last run left. idToUnExport is
        /// a list position: when it is 0 or greater and the send succeeded with a saved-document
        /// message, that row's export flag is cleared and it is marked sent.
        /// </summary>
        [Obsolete]
        public async Task<StatusEnum> TrySendDocumentsToAPIWriteProcess(int idToUnExport)
        {
            ProgressDialog progressDialog = Android.App.ProgressDialog.Show(this, GetString(Resource.String.Loading) ?? "", GetString(Resource.String.Sending_documents), true);
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);

            StatusEnum retVal = StatusEnum.Fail;
            bool wasDocumentSaved;


            if (DocumentToApiTransmitter.CurrentStatus == StatusEnum.FreeToWork)
            {
                // Defaults, context and an empty status text must be set before sending, because
                // the saved-document check below reads the status text this run produces.
                DocumentToApiTransmitter.SetDefaultsForDocumentTransmitter();

                DocumentToApiTransmitter.context = ApplicationContext;
                DocumentToApiTransmitter.StatusDisplayText = string.Empty;

                // The progress handler is attached only for this send and detached after the
                // result message, so repeated sends do not stack subscriptions.
                DocumentToApiTransmitter.DocumentUpdaterStatusChanged +=
                        DocumentToApiTransmitter.DocumentsOperationIndicator;
                retVal = await DocumentToApiTransmitter.TrySendDocumentsToApiAsync();

                // The operation status is returned to FreeToWork so that later sends pass the
                // check above.
                DocumentToApiTransmitter.OperationStatusObject.OperationStatus = StatusEnum.FreeToWork;
            }


            // Success is recognised by matching the English or Polish saved-document phrase in the
            // status text, not only by the returned status.
            wasDocumentSaved = DocumentToApiTransmitter.StatusDisplayText.Contains("Document saved") || DocumentToApiTransmitter.StatusDisplayText.Contains("Zapisano dokument");


            if (idToUnExport >= 0 && retVal == StatusEnum.Done && wasDocumentSaved)
            {
                UpdateDocDoEksportu(idToUnExport, false);
                UpdateDocSendStatus(idToUnExport, BranoNo.DataStructures.EnumDocSendStatus.Sended);
            }


            // A forced export is attempted only after a successful send that actually saved a
            // document, and its result replaces the returned status.
            if (BranoNo.Configuration.Parametry.ForceInventoryDocumentExport)
            {
                if (retVal == StatusEnum.Done)
                {
                    if (wasDocumentSaved)
                    {
                        retVal = await DocumentToApiTransmitter.TryToForceDocumentExport();
                    }
                }
            }

            localMessage.ShowMessage(DocumentToApiTransmitter.StatusDisplayText, true);
            DocumentToApiTransmitter.DocumentUpdaterStatusChanged -=
                DocumentToApiTransmitter.DocumentsOperationIndicator;

            progressDialog.Dismiss();

            return retVal;
        }

        /// <summary>
        /// Builds the toolbar popup in code: a send entry that opens the API document list, a
        /// checkable filter for sent documents only, and a delete-all entry. Clicks are matched by
        /// comparing titles, so the three titles must stay distinct.
        /// </summary>
        void LoadDocTransferMenu()
        {
            PopupMenu menu;
            try
            {
                // The three-argument constructor takes a gravity; if it throws, the popup is
                // created without one.
                menu = new PopupMenu(this, btnMenu, GravityFlags.Right);
            }
            catch
            {
                menu = new PopupMenu(this, btnMenu);
            }

            // Uses reflection to reach the popup's inner helper and call setForceShowIcon, because
            // icons are not shown in overflow popups by default.
            Field field = menu.Class.GetDeclaredField("mPopup");
            field.Accessible = true;
            Java.Lang.Object objo = field.Get(menu);
            Method _method = objo.Class.GetDeclaredMethod("setForceShowIcon", Java.Lang.Boolean.Type);
            _method.Invoke(objo, true);

            menu.Inflate(Resource.Menu.transfer_documents_menu);
            // The inflated resource is cleared at once, so only the items added below exist, at
            // indices 0, 1 and 2.
            menu.Menu.Clear();

            menu.Menu.Add("   " + GetString(Resource.String.Wyslij));
            menu.Menu.GetItem(0).SetIcon(Resource.Drawable.mm_sync);
            menu.Menu.GetItem(0).SetVisible(ApiSyncAllowed);

            menu.Menu.Add("   " + GetString(Resource.String.Tylko_wyslane));
            menu.Menu.GetItem(1).SetCheckable(true);
            menu.Menu.GetItem(1).SetIcon(Resource.Drawable.mm_sended);
            bool onlySended = filterDocsBySendStatus == SQLiteHelper.DocsOnListBySendStatusEnum.Only_Sended;
            // The check mark mirrors the current filter, so on click IsChecked still shows the
            // state before the click and decides which way to toggle.
            menu.Menu.GetItem(1).SetChecked(onlySended);

            menu.Menu.Add("   " + GetString(Resource.String.delete_all_documents));
            menu.Menu.GetItem(2).SetIcon(Resource.Drawable.mm_delete);
            // Delete-all is shown only while the list is non-empty under the sent-only filter, and
            // is enabled only for users with the Par0_kierownik flag.
            bool isButtonEnabled = lv.Count > 0 && onlySended;
            menu.Menu.GetItem(2).SetVisible(isButtonEnabled);
            menu.Menu.GetItem(2).SetEnabled(Par0_kierownik);

            menu.MenuItemClick += async (s1, arg1) =>
            {
                // The send entry opens the API list for a result, and OnActivityResult reloads
                // this list when it returns Ok.
                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(0).TitleFormatted.ToString())
                {
                    BranoNo.Configuration.Parametry.Par510_DocsFromAPI = DocsOnListEnum.Only_NoCC;
                    Intent myIntent = new Intent(this, typeof(ActivityDokumentyFromApiLista));
                    StartActivityForResult(myIntent, 0);
                }

                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(1).TitleFormatted.ToString())
                {
                    // Unchecked switches to sent-only; checked goes back to the configured default
                    // status filter. Either way the list is reloaded.
                    if (!arg1.Item.IsChecked)
                    {
                        filterDocsBySendStatus = SQLiteHelper.DocsOnListBySendStatusEnum.Only_Sended;
                    }
                    else
                    {
                        filterDocsBySendStatus = BranoNo.Configuration.Parametry.Par510_DocsOnListBySendStatusDefault;
                    }
                    LoadDocsList();
                }

                // Deletes whatever listItems holds at that moment, which is the current filtered
                // list.
                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(2).TitleFormatted.ToString())
                {
                    UsunDokumenty();
                }
            };

            menu.DismissEvent += (s2, arg2) =>
            {
            };

            menu.Show();
        }

        [Obsolete]
        void lv_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            try
            {
                // The previous popup is closed and disposed before a new one replaces it in the
                // field.
                if (menu != null)
                {
                    menu.Menu.Close();
                    menu.Dispose();
                    menu = null;
                }

                menu = new PopupMenu(this, txtSearch, GravityFlags.Right);
            }
            catch
            {
                // If creating the popup anchored on the search box fails, it falls back to the
                // first visible list row as anchor.
                menu = new PopupMenu(this, lv.GetChildAt(0));
            }

            bool czy_eksportowac = false;
            bool isDocSended = false;

            // The export flag and sent state come from the pressed row; if reading them fails,
            // both stay false and the menu is built as for an unsent, unexported document.
            try
            {
                DocTable1 itm = listItems[e.Position];

                czy_eksportowac = itm.DocDoEksportu;

                isDocSended = itm.DocSendStatus.GetValueOrDefault() == 1;
            }
            catch { }

            Field field = menu.Class.GetDeclaredField("mPopup");
            field.Accessible = true;
            Java.Lang.Object objo = field.Get(menu);
            Method _method = objo.Class.GetDeclaredMethod("setForceShowIcon", Java.Lang.Boolean.Type);
            _method.Invoke(objo, true);

            menu.Inflate(Resource.Menu.longclick_popup_docu_menu);
            menu.Menu.Clear();

            menu.Menu.Add("   " + GetString(Resource.String.Pozycje));
            menu.Menu.Add("   " + GetString(Resource.String.Usun));
            menu.Menu.Add("   " + GetString(Resource.String.Zmien_typ));
            menu.Menu.Add("   " + GetString(Resource.String.Zmien_nazwe));
            menu.Menu.GetItem(0).SetIcon(Resource.Drawable.mm_poz2);
            menu.Menu.GetItem(1).SetIcon(Resource.Drawable.mm_delete);
            menu.Menu.GetItem(2).SetIcon(Resource.Drawable.mm_rename);
            menu.Menu.GetItem(3).SetIcon(Resource.Drawable.mm_retype);
            menu.Menu.GetItem(2).SetEnabled(Par0_kierownik);
            menu.Menu.GetItem(3).SetEnabled(Par0_kierownik);

            // c tracks the index of the last added item. For example, with USB sync only the
            // export toggle lands at 4 and share at 5; with API sync as well, export is 4, send is
            // 5 and share is 6.
            int c = 3;

            if (UsbSyncAllowed || ApiSyncAllowed)
            {
                c += 1;
                menu.Menu.Add("   " + GetString(Resource.String.exportowac));
                menu.Menu.GetItem(c).SetCheckable(true);
                menu.Menu.GetItem(c).SetIcon(Resource.Drawable.mm_edit);
                menu.Menu.GetItem(c).SetChecked(czy_eksportowac);
            }

            if (ApiSyncAllowed)
            {
                c += 1;
                menu.Menu.Add("   " + GetString(Resource.String.Wyslij));
                menu.Menu.GetItem(c).SetIcon(Resource.Drawable.dataload);
            }

            c += 1;
            menu.Menu.Add("   " + GetString(Resource.String.share));
            menu.Menu.GetItem(c).SetIcon(Resource.Drawable.folder2);


            // A sent document keeps only index 1 visible, and the appended item becomes the only
            // other choice, enabled only with the Par0_kierownik flag.
            if (isDocSended)
            {
                for (int i = 0; i < menu.Menu.Size(); i++)
                {
                    if (i != 1)
                    {
                        menu.Menu.GetItem(i).SetVisible(false);
                    }
                }

                c += 1;
                menu.Menu.Add("   " + GetString(Resource.String.flag_as_not_sended));
                menu.Menu.GetItem(c).SetIcon(Resource.Drawable.mm_retype);
                menu.Menu.GetItem(c).SetEnabled(Par0_kierownik);
            }


            menu.MenuItemClick += (s1, arg1) =>
            {
                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(0).TitleFormatted.ToString())
                {
                    RunOnUiThread(() => { menu.Menu.Close(); });
                    ListaPozycji(e.Position);
                }

                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(1).TitleFormatted.ToString())
                {
                    RunOnUiThread(() => { menu.Menu.Close(); });
                    UsunDokument(e.Position);
                }

                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(2).TitleFormatted.ToString())
                {
                    RunOnUiThread(() => { menu.Menu.Close(); });
                    DokumentZmienTypLoadMenu(e.Position);
                }

                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(3).TitleFormatted.ToString())
                {
                    RunOnUiThread(() => { menu.Menu.Close(); });
                    DokumentZmienNazwe(e.Position);
                }

                // The optional items are matched by their expected title instead of by index,
                // because their indices change with the sync settings.
                if (arg1.Item.TitleFormatted.ToString() == "   " + GetString(Resource.String.exportowac))
                {
                    // The captured flag is flipped and written to the database for this row, which
                    // also reloads the list.
                    if (!czy_eksportowac)
                    {
                        czy_eksportowac = true;
                    }
                    else
                    {
                        czy_eksportowac = false;
                    }

                    RunOnUiThread(() => { menu.Menu.Close(); });
                    UpdateDocDoEksportu(e.Position, czy_eksportowac);
                }

                if (arg1.Item.TitleFormatted.ToString() == "   " + GetString(Resource.String.Wyslij))
                {
                    RunOnUiThread(() => { menu.Menu.Close(); });
                    // Send first flags this document for export, then sends only if it is the
                    // single flagged document; GetDocsToExportCount shows a warning when the count
                    // is anything other than 1.
                    UpdateDocDoEksportu(e.Position, true);

                    if (GetDocsToExportCount() == 1 && ApiSyncAllowed)
                    {
                        RunOnUiThread(async () => { await TrySendDocumentsToAPIWriteProcess(e.Position); });
                    }
                }

                if (arg1.Item.TitleFormatted.ToString() == "   " + GetString(Resource.String.share))
                {
                    RunOnUiThread(() => { menu.Menu.Close(); });
                    DokumentUdostepnij(e.Position);
                }

                if (arg1.Item.TitleFormatted.ToString() == "   " + GetString(Resource.String.flag_as_not_sended))
                {
                    RunOnUiThread(() => { menu.Menu.Close(); });
                    UpdateDocSendStatus(e.Position, BranoNo.DataStructures.EnumDocSendStatus.NoSend);
                }
            };

            menu.DismissEvent += (s2, arg2) =>
            {
            };

            menu.Show();
        }

        /// <summary>
        /// Opens the positions screen for the document at the given list position, passing it
        /// through the same shared fields as a normal tap. Unlike a tap, there is no check on the
        /// send status.
        /// </summary>
        public void ListaPozycji(int no)
        {
            var itm = listItems[no];

            // load DocId
            DocId = itm.DocId;
            Par06_last_docname = itm.DocName;
            SetParametersForDocType(itm.DocType);


            String errMessage = "";

            try
            {
                Par01_lista_pozycji_ze_skanowania = Par01_lista_pozycji_ze_skanowania_Enum.FromScanPage;
                Par01_lista_pozycji_ze_skanowania2 = Par01_lista_pozycji_ze_skanowania_Enum2.FromDocsList;

                // The shared destination flag tells the next screens that the position list, not
                // the scan page, was opened from the document list.
                Par511_FromDocListTo = Par511_FromDocListTo_Enum.DocPosList;

                var tmp = new Intent(this, typeof(ActivityDokumentPozycjeLista));

                this.StartActivity(tmp);
                Finish();
            }
            catch (Exception exAll)
            {
                errMessage = exAll.Message.ToString();
            }
        }

        /// <summary>
        /// Offers every configured document type except the current one. If no other type exists, a
        /// short message is shown instead of an empty popup.
        /// </summary>
        public void DokumentZmienTypLoadMenu(int no)
        {
            DocTable1 itm = listItems[no];
            String docType = itm.DocType;

            try
            {
                if (menu_doc_type_change != null)
                {
                    menu_doc_type_change.Menu.Close();
                    menu_doc_type_change.Dispose();
                    menu_doc_type_change = null;
                }

                // The popup is anchored on the first visible row, not on the pressed row.
                menu_doc_type_change = new PopupMenu(this, lv.GetChildAt(0), GravityFlags.Right);
            }
            catch
            {
                menu_doc_type_change = new PopupMenu(this, lv.GetChildAt(0));
            }

            menu_doc_type_change.Inflate(Resource.Menu.doc_types_menu);
            menu_doc_type_change.Menu.Clear();

            foreach (DocType ww in Par49_doc_type_list)
            {
                if (ww.DocType_Nazwa != docType)
                {
                    menu_doc_type_change.Menu.Add(ww.DocType_Nazwa);
                }
            }

            menu_doc_type_change.MenuItemClick += (s1, arg1) =>
            {
                RunOnUiThread(() => { menu_doc_type_change.Menu.Close(); });

                string docTypeSelected = arg1.Item.TitleFormatted.ToString();

                // The selected title is the new type name, because each item was added with
                // DocType_Nazwa as its title.
                DokumentZmienTyp(no, docTypeSelected);
            };

            menu_doc_type_change.DismissEvent += (s2, arg2) =>
            {
            };

            if (menu_doc_type_change.Menu.Size() > 0)
            {
                menu_doc_type_change.Show();
            }
            else
            {
                localMessage.ShowMessage(GetString(Resource.String.Dokumenty) + " !", false);
            }
        }

        /// <summary>
        /// Asks for confirmation showing the old and new type; only the save button calls
        /// UpdateDocType, which writes the change and reloads the list.
        /// </summary>
        public void DokumentZmienTyp(int no, String new_type)
        {
            var itm = listItems[no];

            AlertDialog.Builder alert = new AlertDialog.Builder(this);
            alert.SetTitle(GetString(Resource.String.Dokumenty));
            alert.SetMessage(GetString(Resource.String.Zmien_typ) + ": " 
                + itm.DocName + " " + GetString(Resource.String.z) + " " + itm.DocType 
                + " " + GetString(Resource.String.na) + " " + new_type + " ?");

            alert.SetCancelable(false)
                .SetPositiveButton(GetString(Resource.String.Zapisz),
                delegate
                {
                    string errMessage = UpdateDocType(no, new_type);
                })
                .SetNeutralButton(GetString(Resource.String.Anuluj),
                delegate
                {
                    alert.Dispose();

                });

            Dialog diag = alert.Create();
            diag.Show();
        }

        [Obsolete]
        public void DokumentUdostepnij(int no)
        {
            try
            {
                DocTable1 itm = listItems[no];

                Local_ImportExportFromFile sharePath = new Local_ImportExportFromFile(this, GetString(Resource.String.share));
                sharePath.DokumentUdostepnij(itm.DocId);
            }
            catch (Exception exz)
            {
                localMessage.ShowMessage(exz.Message, true);
            }
        }


        /// <summary>
        /// Shows a dialog with a text box pre-filled with the current name, with the cursor at its
        /// end, and opens the keyboard. Saving passes the text to UpdateDocName, and both buttons
        /// hide the keyboard again.
        /// </summary>
        public void DokumentZmienNazwe(int no)
        {
            var itm = listItems[no];

            LayoutInflater factory = LayoutInflater.From(this);
            View docNameView = factory.Inflate(Resource.Layout.text_input_box_data, null);

            AlertDialog.Builder alert = new AlertDialog.Builder(this);
            alert.SetTitle(GetString(Resource.String.Dokumenty));
            alert.SetMessage(GetString(Resource.String.Zmien_nazwe) + ": " + itm.DocName + " " + GetString(Resource.String.LcaseTyp).ToLower() + ": " + itm.DocType);
            alert.SetView(docNameView);

            EditText userdata = docNameView.FindViewById<EditText>(Resource.Id.txtDocName);
            userdata.Text = itm.DocName;
            userdata.SetSelection(userdata.Text.Length);
            userdata.RequestFocus();

            alert.SetCancelable(false)
                .SetPositiveButton(GetString(Resource.String.Zapisz),
                delegate
                {
                    string errMessage = UpdateDocName(no, userdata.Text);
                    Keyboard.HideKeyboard(userdata, Application);
                })
                .SetNeutralButton(GetString(Resource.String.Anuluj),
                delegate
                {
                    alert.Dispose();
                    Keyboard.HideKeyboard(userdata, Application);
                });

            Dialog diag = alert.Create();
            diag.Show();
            Keyboard.ShowKeyboard(userdata, Application);
        }

        /// <summary>
        /// Writes only the type: the DocTable1 sent to the helper carries just DocId and DocType.
        /// An empty type shows a message, a helper error string is shown as is, and on success the
        /// list reloads with the document's name remembered. Exceptions are returned as text, not
        /// thrown.
        /// </summary>
        public string UpdateDocType(int no, string new_type)
        {
            string errMessage = "";

            try
            {

                // Empty input is rejected before anything is written.
                if (new_type != "")
                {
                    DocTable1 itm = listItems[no];

                    DocTable1 aDocTable1 = new DocTable1();
                    aDocTable1.DocId = itm.DocId;
                    aDocTable1.DocType = new_type;

                    SQLiteHelper localUpdate_DocType = new SQLiteHelper(this);

                    String localErrMessage = localUpdate_DocType.UpdateDocType_Simple(aDocTable1);

                    if (localErrMessage != "")
                    {
                        localMessage.ShowMessage(localErrMessage, true);
                    }
                    else
                    {
                        BranoNo.Configuration.Parametry.Par06_last_docname = itm.DocName;

                        LoadDocsList();
                    }
                }
                else
                {
                    localMessage.ShowMessage(GetString(Resource.String.Typ_dokumentu) + " !", true);
                }
            }
            catch (Exception exAll)
            {
                errMessage = exAll.Message.ToString();
            }

            return errMessage;
        }

        /// <summary>
        /// Same pattern as UpdateDocType, carrying only DocId and DocName. The new name is stored
        /// as Par06_last_docname before the reload.
        /// </summary>
        public string UpdateDocName(int no, string input)
        {
            string errMessage = "";

            try
            {

                if (input != "")
                {
                    DocTable1 itm = listItems[no];

                    DocTable1 aDocTable1 = new DocTable1();
                    aDocTable1.DocId = itm.DocId;
                    aDocTable1.DocName = input;

                    SQLiteHelper localUpdate_DocName = new SQLiteHelper(this);

                    String localErrMessage = localUpdate_DocName.UpdateDocName_Simple(aDocTable1);

                    if (localErrMessage != "")
                    {
                        localMessage.ShowMessage(localErrMessage, true);
                    }
                    else
                    {
                        BranoNo.Configuration.Parametry.Par06_last_docname = input;

                        LoadDocsList();
                    }
                }
                else
                {
                    localMessage.ShowMessage(GetString(Resource.String.Nazwa_dokumentu) + " ! ", true);
                }
            }
            catch (Exception exAll)
            {
                errMessage = exAll.Message.ToString();
            }

            return errMessage;
        }

        /// <summary>
        /// Sets or clears the export flag of the row at the given position, sending only DocId and
        /// DocDoEksportu to the helper. An empty return string means success, which reloads the
        /// list.
        /// </summary>
        public string UpdateDocDoEksportu(int no, bool new_eksport)
        {
            string errMessage = "";

            try
            {
                DocTable1 itm = listItems[no];

                DocTable1 aDocTable1 = new DocTable1();
                aDocTable1.DocId = itm.DocId;
                aDocTable1.DocDoEksportu = new_eksport;

                SQLiteHelper localUpdate_DocDoEksportu = new SQLiteHelper(this);

                String localErrMessage = localUpdate_DocDoEksportu.UpdateDocDoEksportu_Simple(aDocTable1);

                if (localErrMessage != "")
                {
                    localMessage.ShowMessage(localErrMessage, true);
                }
                else
                {
                    BranoNo.Configuration.Parametry.Par06_last_docname = itm.DocName;
                    LoadDocsList();
                }

                // Closed after either outcome of the update; an exception skips this call and goes
                // to the catch.
                localUpdate_DocDoEksportu.Close();
            }
            catch (Exception exAll)
            {
                errMessage = exAll.Message.ToString();
            }

            return errMessage;
        }

        /// <summary>
        /// Stores the given send status as its int value for the row at the given position. On
        /// success the list reloads, so the sent-only filter and the item-click lock see the new
        /// status.
        /// </summary>
        public string UpdateDocSendStatus(int no, BranoNo.DataStructures.EnumDocSendStatus eSendStatus)
        {
            string errMessage = string.Empty;

            try
            {
                DocTable1 itm = listItems[no];

                DocTable1 aDocTable1 = new DocTable1();
                aDocTable1.DocId = itm.DocId;
                aDocTable1.DocSendStatus = (int)eSendStatus;

                SQLiteHelper localUpdate_DocSendStatus = new SQLiteHelper(this);

                String localErrMessage = localUpdate_DocSendStatus.UpdateDocSendStatus_Simple(aDocTable1);

                if (localErrMessage != "")
                {
                    localMessage.ShowMessage(localErrMessage, true);
                }
                else
                {
                    BranoNo.Configuration.Parametry.Par06_last_docname = itm.DocName;
                    LoadDocsList();
                }
            }
            catch (Exception exAll)
            {
                errMessage = exAll.Message.ToString();
            }

            return errMessage;
        }

        /// <summary>
        /// Asks for confirmation, then deletes the document by id and reloads. The row is read
        /// before the dialog opens, so the id stays fixed even if the list changes while the dialog
        /// is up.
        /// </summary>
        public void UsunDokument(int no)
        {
            var itm = listItems[no];

            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
            alert.SetTitle(GetString(Resource.String.Dokumenty));
            alert.SetMessage(GetString(Resource.String.Usun) + ": " + itm.DocName);

            alert.SetCancelable(false);

            alert.SetPositiveButton(GetString(Resource.String.Tak), (sender, args) =>
            {
                SQLiteHelper localDocSQL = new SQLiteHelper(this);
                localDocSQL.DeleteDoc(itm.DocId);

                LoadDocsList();
            });

            alert.SetNeutralButton(GetString(Resource.String.Nie), (sender, args) => { });

            Dialog diag = alert.Create();
            diag.Show();
        }

        /// <summary>
        /// Deletes every document in listItems, meaning only those matching the current text and
        /// status filters, then reloads the list.
        /// </summary>
        public void UsunDokumenty()
        {
            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
            alert.SetTitle(GetString(Resource.String.Dokumenty));
            alert.SetMessage(GetString(Resource.String.delete_all_documents) ?? "");

            alert.SetCancelable(false);

            alert.SetPositiveButton(GetString(Resource.String.Tak), (sender, args) =>
            {

                foreach (var item in listItems)
                {
                    SQLiteHelper localDocSQL = new SQLiteHelper(this);
                    localDocSQL.DeleteDoc(item.DocId);
                }

                LoadDocsList();
            });

            alert.SetNeutralButton(GetString(Resource.String.Nie), (sender, args) => { });

            Dialog diag = alert.Create();
            diag.Show();
        }

        /// <summary>
        /// Returns the number of documents flagged for export and warns unless it is exactly 1,
        /// since only one document can be sent at a time. On an exception it shows the message and
        /// returns 0.
        /// </summary>
        int GetDocsToExportCount()
        {
            int localRetVal = 0;

            try
            {
                SQLiteHelper localDocSQL = new SQLiteHelper(this);

                localRetVal = localDocSQL.GetDocsToExportCount();

                if (localRetVal != 1)
                {
                    localMessage.ShowMessage(GetString(Resource.String.only_one_document_could_be_send_at_time), true);
                }
            }
            catch (Exception exAll)
            {
                localMessage.ShowMessage(exAll.Message, true);
            }

            return localRetVal;
        }

    }
}
