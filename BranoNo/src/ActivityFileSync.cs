/*
 * Imports products and CC documents from CSV files into the local database and reports each
 * outcome in a message dialog with an expandable details part. Each import creates a new
 * Local_ImportExportFromFile, chooses or sets the source file, and runs ProcessRead under a
 * spinner whose text a timer refreshes. It then runs ProcessInsert and builds summary and
 * error-detail text. The fields local_ImportExportFromFile, progressDialog and
 * progressDialog_timer are replaced on every import and are read by the timer callback and by the
 * catch blocks, so imports that overlap overwrite each other's dialog and timer. When the intent
 * carries both FTP extras, OnCreate starts the product import at once in FTP dialog mode: the
 * stamp is stored, and acknowledging the message closes the screen.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Environment = System.Environment;
using Android.Widget;
using Android.Views;
using System;
using System.Linq;
using System.Threading;
using System.Timers;
using Android.Runtime;
using BranoNo.Configuration;
using System.Threading.Tasks;

namespace BranoNo
{
    /// <summary>
    /// SingleTop means an intent aimed at an instance already on top of the task does not create a
    /// new instance, so OnCreate, and with it the automatic FTP import, does not run again for that
    /// instance.
    /// </summary>
    [Activity(Label = "Wymiana danych z PC", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@android:style/Theme.DeviceDefault.Light.NoActionBar.Fullscreen", LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class ActivityFileSync : Activity
    {
        // Elementy Activity 10
        ImageButton btnBack;
        Button btnPrzerwij, btnImpProdFromCSV, btnImpDocCCFromCSV, btnImpSaleByPridatroFromCSV;
        TextView txtKomentarz, _lblHeader, _lblTextViewNo;
        /// <summary>
        /// progressDialog_timer is created anew by Timer2Create on each ProcessRead call. It is
        /// stopped after the read completes, or in an import's catch block if the read throws.
        /// </summary>
        System.Timers.Timer t, progressDialog_timer;
        ImageButton btnMenu;

        // Zmienne globalne 10
        Utilities.Message localMessage;
        /// <summary>
        /// The read and insert phases share this field, so the catch blocks dismiss whichever
        /// dialog was shown last.
        /// </summary>
        ProgressDialog progressDialog;
        /// <summary>
        /// Assigned at the start of each import, before ProcessRead starts the timer; t_Elapsed2
        /// reads its importResult on every tick.
        /// </summary>
        Services.LocalDB.Local_ImportExportFromFile local_ImportExportFromFile;
        /// <summary>
        /// Set to true only in OnCreate when both FTP extras are present. It switches both the
        /// success and error paths to the dialog whose button closes the screen and clears
        /// Parametry.FtpSynchIsWorkNow.
        /// </summary>
        bool isDialogModeForCysatixFtp = false;
        String cmdFtpPublicStamp = null;
        String cmdFtpFileName = null;

        // ******************************** METODY StartActivity ******************************** 
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The layout must be inflated before SetUpActivityElements, because FindViewById only
            // finds views in the current content view.
            SetContentView(Resource.Layout.layoutActivityFileSync);

            SetUpActivityElements();

            // Every import reports through this helper, so it is created before any button can
            // start one.
            localMessage = new Utilities.Message(this);

            btnMenu.Click += delegate
            {
                LoadMenu();
            };

            btnBack.Click += delegate
            {
                Finish();
            };

            btnImpProdFromCSV.Click += delegate
            {
                ImportProductsFromFile();
            };

            btnImpDocCCFromCSV.Click += delegate
            {
                ImportDocumentCCFromFile();
            };

            btnImpSaleByPridatroFromCSV.Click += delegate
            {
                // Runs the same product flow as btnImpProdFromCSV with a user-chosen file, but the
                // read uses the ImpProdCsvByPridatro settings.
                ImportProductsFromFile(true);
            };                                

            btnPrzerwij.Click += delegate
            {
            };

            // Loads the ImpProdCsv settings once when the screen opens. A failure is only shown as
            // a toast, and the screen stays usable.
            LoadConfigurationParametersFromFile();

            String cmdProdPublicStamp = Intent.GetStringExtra("CmdFtpPublicStamp");
            String cmdProdFileName = Intent.GetStringExtra("CmdFtpFileName");

            // Both extras must be non-null. GetStringExtra returns null for a missing key, so an
            // intent with only one extra leaves the screen waiting for button taps.
            if (cmdProdPublicStamp!=null && cmdProdFileName!=null)
            {
                cmdFtpPublicStamp = cmdProdPublicStamp;
                cmdFtpFileName = cmdProdFileName;
                isDialogModeForCysatixFtp = true;
                // Started automatically with both flags set, so the read uses the
                // ImpProdCsvByPridatro settings and the result is handled in FTP dialog mode.
                ImportProductsFromFile(true, true, cmdFtpPublicStamp, cmdFtpFileName);
            }
        }

        private void LoadConfigurationParametersFromFile()
        {

            try
            {
                // Wczytanie konfiguracji w trakcie ładowania okna
                Parametry.LoadParameters_ForFileSynch(Parametry.EnumDynamicSettings.ImpProdCsv);
            }
            catch (Exception ex)
            {
                // The exception text is shown through the application context and the exception is
                // not rethrown.
                Toast.MakeText(this.ApplicationContext, ex.Message, ToastLength.Long).Show();
            }
        }

        private void SetUpActivityElements()
        {
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnPrzerwij = FindViewById<Button>(Resource.Id.btnPrzerwij);

            btnMenu = FindViewById<ImageButton>(Resource.Id.btnMenu);
            btnMenu.Visibility = (Parametry.Par0_kierownik) ? ViewStates.Gone : ViewStates.Gone;


            btnImpProdFromCSV = FindViewById<Button>(Resource.Id.btnImpProdFromCSV);
            btnImpDocCCFromCSV = FindViewById<Button>(Resource.Id.btnImpDocCCFromCSV);
            btnImpSaleByPridatroFromCSV = FindViewById<Button>(Resource.Id.btnImpSaleByPridatroFromCSV);

            txtKomentarz = FindViewById<TextView>(Resource.Id.txtKomentarz);
            _lblHeader = FindViewById<TextView>(Resource.Id.lblHeader);
            _lblTextViewNo = FindViewById<TextView>(Resource.Id.lblTextViewNo);

            // All texts come from string resources. The header is the receipt form name and the
            // parameter-synchronisation title joined by a dash.
            btnPrzerwij.Text = GetString(Resource.String.Przerwij);
            _lblHeader.Text = GetString(Resource.String.FormsHeaderReceipt) + " - " + GetString(Resource.String.SynchronizacjaParametrow);
            _lblTextViewNo.Text = GetString(Resource.String.Importuj);
            txtKomentarz.Text = GetString(Resource.String.InfoKomentarzWyslijZPC);

        }


        #region Menu
        [Obsolete]
        private void LoadMenu()
        {
            PopupMenu menu;
            try
            {
                // If the constructor that takes a gravity throws, the catch falls back to the
                // two-argument constructor, and the menu then uses default alignment.
                menu = new PopupMenu(this, btnMenu, GravityFlags.Right);
            }
            catch (Exception ex)
            {
                menu = new PopupMenu(this, btnMenu);
            }

            //force show Menu item icons
            Java.Lang.Reflect.Field field = menu.Class.GetDeclaredField("mPopup");
            field.Accessible = true;
            Java.Lang.Object _menuPopupHelper = field.Get(menu);
            Java.Lang.Reflect.Method method = _menuPopupHelper.Class.GetDeclaredMethod("setForceShowIcon", Java.Lang.Boolean.Type);
            method.Invoke(_menuPopupHelper, true);


            menu.Inflate(Resource.Menu.menu_opcje);
            // The inflated menu resource is cleared at once, so the single item added below is the
            // only entry.
            menu.Menu.Clear();

            // The leading spaces pad the title away from the icon. The item is enabled only when
            // Parametry.Par0_kierownik is true.
            menu.Menu.Add("   " + GetString(Resource.String.ImportConfiguration));
            menu.Menu.GetItem(0).SetIcon(Resource.Drawable.file_import_icon);
            menu.Menu.GetItem(0).SetEnabled(Parametry.Par0_kierownik);
            menu.MenuItemClick += (s1, arg1) =>
            {
                // The clicked item is matched by comparing its title text with item 0's title;
                // with one item, any enabled click matches.
                if (arg1.Item.TitleFormatted.ToString().Equals(menu.Menu.GetItem(0).TitleFormatted.ToString()))
                {
                    // The menu close is posted to the UI thread, then ActivityParametryFileSync is
                    // started.
                    RunOnUiThread(() => menu.Menu.Close());
                    ShowActivityParametryFileSync();
                }

            };
            menu.DismissEvent += (s2, arg2) =>
            {

            };
            menu.Show();
        }
        #endregion

        public void ShowActivityParametryFileSync()
        {
            Intent ActivityMenu = new Intent(this, typeof(ActivityParametryFileSync));
            this.StartActivity(ActivityMenu);
        }


        [Obsolete]
        protected void t_Elapsed2(object sender, ElapsedEventArgs e)
        {
            // The status is read from the import service of the current local_ImportExportFromFile
            // on every tick, while the read is still running.
            var processReadStatus = local_ImportExportFromFile.importResult.importService.GetReadProcessStatus();

            // System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread, so the
            // message is set on the UI thread. The three values are the counters from the import
            // service's read status, separated by slashes.
            RunOnUiThread(() => progressDialog.SetMessage($"{processReadStatus.Item1} / {processReadStatus.Item2} / {processReadStatus.Item3}"));

        }

        //https://docs.microsoft.com/en-us/xamarin/android/app-fundamentals/timers 
        [Obsolete]
        private void Timer2Create(int timer_time)
        {
            progressDialog_timer = new System.Timers.Timer();
            // The interval is in milliseconds; ProcessRead passes 2000, so the dialog text
            // refreshes every two seconds.
            progressDialog_timer.Interval = timer_time;
            progressDialog_timer.Elapsed += t_Elapsed2;
            progressDialog_timer.Start();
        }


        [Obsolete]
        public async Task<Services.LocalDB.ImportResult> ProcessRead(Services.LocalDB.ImportResult importResult, Parametry.EnumDynamicSettings enumDS)
        {
            // The first tick comes 2000 ms after Start, by which time the dialog below has been
            // assigned, because Show runs synchronously here.
            Timer2Create(2000);

            // The last argument makes the dialog indeterminate, so it shows a spinner and no
            // percentage.
            progressDialog = ProgressDialog.Show(this, GetString(Resource.String.ProductsFile) + " " + GetString(Resource.String.readCaption), GetString(Resource.String.PleaseWait), true);
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);


            // The await resumes on the UI thread's synchronization context, so Dismiss below runs
            // on the UI thread.
            importResult = await local_ImportExportFromFile.ReadFromFile(enumDS);

            // The dialog is dismissed and the timer stopped only when the read returns normally.
            // If the read throws, the callers' catch blocks do both.
            progressDialog.Dismiss();
            progressDialog_timer.Stop();
            return importResult;
        }

        [Obsolete]
        public async Task<Services.LocalDB.ImportResult> ProcessInsert(Services.LocalDB.ImportResult importResult, Parametry.EnumDynamicSettings enumDS)
        {
            // No timer runs in this phase. The dialog and the wait text are passed to the insert
            // methods instead.
            progressDialog = ProgressDialog.Show(this, GetString(Resource.String.ProductsFile) + " " + GetString(Resource.String.readMoreCaption), GetString(Resource.String.PleaseWait), true);
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);

            // Only ImpProdCsv and ImpDocCCCsv trigger an insert. Any other value just shows and
            // dismisses the dialog and returns importResult unchanged.
            if (enumDS == Parametry.EnumDynamicSettings.ImpProdCsv)
            {
                importResult = await local_ImportExportFromFile.InsertListToBase(progressDialog, GetString(Resource.String.PleaseWait));
            }
            else if (enumDS == Parametry.EnumDynamicSettings.ImpDocCCCsv)
            {
                importResult = await local_ImportExportFromFile.InsertDocCCToBase(progressDialog, GetString(Resource.String.PleaseWait));
            }

            progressDialog.Dismiss();
            return importResult;
        }

        #region importProducts
        [Obsolete]
        public async void ImportProductsFromFile(bool isSaleByPridatro = false, bool isSalePridatroByFtp = false, String ftpProductsPublicStamp = null, String ftpProductsFileName =null )
        {
            String msgSFTPorFTPtimeStamp = string.Empty;
            if (!string.IsNullOrEmpty(ftpProductsPublicStamp))
            {
                // Removes the configured FTP file name from the stamp before it is shown. The next
                // step then removes the FTP directory, so only the remaining stamp text appears
                // after the info label.
                msgSFTPorFTPtimeStamp = msgSFTPorFTPtimeStamp + Environment.NewLine + Environment.NewLine + GetString(Resource.String.ImportFtpStampInfo) + " " + ftpProductsPublicStamp.Replace(Parametry.FtpProductsFileName, "");
                // Example: with FtpProductsFileName "p.csv", FtpDirectory "/in/" and a stamp
                // "/in/p.csv 5", the first Replace gives "/in/ 5", and this Replace leaves " 5"
                // after the info label.
                if (!string.IsNullOrEmpty(Parametry.FtpDirectory))
                {
                    msgSFTPorFTPtimeStamp = msgSFTPorFTPtimeStamp.Replace(Parametry.FtpDirectory, "");
                }
            }

            string msgImport = string.Empty;
            string msgInsert = string.Empty;
            string msgImportErrors = string.Empty;
            string msgInsertErrors = string.Empty;

            try
            {
                // A new service instance per import means read counts, errors and insert results
                // from earlier runs are not carried over.
                local_ImportExportFromFile = new Services.LocalDB.Local_ImportExportFromFile(this, GetString(Resource.String.Menu_Import_Products));

                Services.LocalDB.ImportResult importResult;
                // In manual mode the user picks the file. In FTP mode the file name from the
                // intent is looked up in the fixed Download/Jretail folder on shared storage.
                if (!isSalePridatroByFtp)
                {
                    importResult = await local_ImportExportFromFile.GetFileToImportProducts();
                }
                else
                {
                    importResult = await local_ImportExportFromFile.SetFileToImportProducts($"/storage/emulated/0/Download/Jretail/{ftpProductsFileName}");
                }


                // Example: the Pridatro button passes isSaleByPridatro = true, so the read uses
                // ImpProdCsvByPridatro; the other product button gets ImpProdCsv.
                Parametry.EnumDynamicSettings e = isSaleByPridatro ? Parametry.EnumDynamicSettings.ImpProdCsvByPridatro : Parametry.EnumDynamicSettings.ImpProdCsv;

                var tmp_importResult = await ProcessRead(importResult, e);


                if (Parametry.Par0_demo1_dokumenty)
                {
                    msgImport = Parametry.DistributionChangeDEMO(GetString(Resource.String.MaxSprzedazBaza)) + Environment.NewLine;

                    // In demo mode the read list keeps only its first Par512_MaxProductsQtyDemo
                    // rows; for example, 1200 rows with a limit of 500 keeps rows 0 to 499. If the
                    // result or the list is null, the lifted comparison is false and nothing is
                    // cut.
                    if (tmp_importResult?.positionsRead?.Count > Parametry.Par512_MaxProductsQtyDemo)
                    {
                        tmp_importResult.positionsRead = tmp_importResult.positionsRead.GetRange(0, Parametry.Par512_MaxProductsQtyDemo);
                    }
                }

                // The read counts shown here come from importResult, the object passed into
                // ProcessRead, not from tmp_importResult.
                msgImport = msgImport + Environment.NewLine + GetString(Resource.String.ProductsFile) + " " + GetString(Resource.String.readCaption) + Environment.NewLine +
                            $"{GetString(Resource.String.Lines)}: {importResult.positionsRead.Count}{Environment.NewLine}{GetString(Resource.String.Errors)}: {importResult.importService.Errors.Count}";

                msgImportErrors = Environment.NewLine + GetString(Resource.String.ErrorsDetails) + " " + GetString(Resource.String.readCaption) + Environment.NewLine +
                                                        String.Join(Environment.NewLine, importResult.importService.Errors?.ToArray()) + Environment.NewLine;

                // The insert always uses ImpProdCsv, even when the read used ImpProdCsvByPridatro.
                await ProcessInsert(importResult, Parametry.EnumDynamicSettings.ImpProdCsv);

                // positionsInsert carries the inserted line count in Item1 and the error count in
                // Item2. The details in Item4 are joined with commas, while read errors are joined
                // with new lines.
                msgInsert = Environment.NewLine + GetString(Resource.String.ProductsFile) + " " + GetString(Resource.String.readMoreCaption) + Environment.NewLine +
                           $"{GetString(Resource.String.Lines)}: {importResult.positionsInsert.Item1}{Environment.NewLine}{GetString(Resource.String.Errors)}: {importResult.positionsInsert.Item2}";

                msgInsertErrors = Environment.NewLine + GetString(Resource.String.ErrorsDetails) + " " + GetString(Resource.String.readMoreCaption) + Environment.NewLine +
                                                       string.Join(",", importResult.positionsInsert.Item4?.ToArray()) + Environment.NewLine;


                // Manual mode shows a plain message. FTP mode first stores the stamp in the
                // database and then shows a message whose button handler runs the code below.
                if (isDialogModeForCysatixFtp == false)
                {
                    localMessage.ShowMessageWithMore(msgImport + msgInsert, msgImportErrors + msgInsertErrors, true);
                }
                else
                {
                    // metoda anonimiwa dla CYSATIX FTP
                    SetAfterUpdateFromFtp_PublicStamp(ftpProductsPublicStamp);
                    localMessage.ShowMessageWithMoreAndAction(msgImport + msgInsert + msgSFTPorFTPtimeStamp, msgImportErrors + msgInsertErrors,
                                                              new EventHandler<Android.Content.DialogClickEventArgs>(
                                                                async (sender,args) => 
                                                                {
                                                                    // Acknowledging the message closes the screen, and
                                                                    // the FTP synchronisation flag is then cleared so
                                                                    // another run can start.
                                                                    Finish();
                                                                    Parametry.FtpSynchIsWorkNow = false;
                                                                }),
                                                               true);
                }
            }
            catch (System.Exception ex)
            {
                // Cleanup for a failure in either phase. The timer is still null if the failure
                // happened before the first ProcessRead, hence the null-conditional.
                if (progressDialog != null)
                    progressDialog.Dismiss();
                progressDialog_timer?.Stop();

                if (isDialogModeForCysatixFtp == false)
                {
                    // The message shows the exception text followed by whatever summaries were
                    // built before the failure; parts not reached are empty strings.
                    localMessage.ShowMessageWithMore(ex.Message + Environment.NewLine + msgInsert + msgImport, msgImportErrors + msgInsertErrors, true);
                }
                else
                {
                    // In FTP mode a failure still closes the screen and clears the flag when
                    // acknowledged, but SetAfterUpdateFromFtp_PublicStamp is not called, so the
                    // stamp is not stored.
                    localMessage.ShowMessageWithMoreAndAction(ex.Message + Environment.NewLine + msgImport + msgInsert + msgSFTPorFTPtimeStamp, msgImportErrors + msgInsertErrors,
                                                                new EventHandler<Android.Content.DialogClickEventArgs>( // metoda anonimiwa dla CYSATIX FTP
                                                                async (sender, args) =>
                                                                {
                                                                    Finish();
                                                                    Parametry.FtpSynchIsWorkNow = false;
                                                                }),
                                                               true);
                }
            }
        }


        private int GetDocQty()
        {
            Services.LocalDB.SQLiteHelper sqliteHelper = new Services.LocalDB.SQLiteHelper(this);
            // The count returned by the helper is converted with Convert.ToInt32 before it is
            // compared with the demo limit.
            int docQty = Convert.ToInt32(sqliteHelper.GetDocCount());
            return docQty;
        }

        private void SetAfterUpdateFromFtp_PublicStamp(String ftpProductsPublicStamp)
        {
            Services.LocalDB.SQLiteHelper sqliteHelper = new Services.LocalDB.SQLiteHelper(this);
            // The stamp is saved under the key "info_ftp_prodstamp". It is reached only from the
            // FTP success path, after the insert has completed.
            sqliteHelper.SetTable1Info(ftpProductsPublicStamp,"info_ftp_prodstamp");
            sqliteHelper.Close();
        }

        [Obsolete]
        public async void ImportDocumentCCFromFile()
        {

            // In demo mode the CC import is refused once more than two documents exist; for
            // example, 3 documents shows the demo message and returns, while 2 lets the import
            // proceed.
            if (Parametry.Par0_demo1_dokumenty && GetDocQty() > 2)
            {
                localMessage.ShowMessage(Parametry.DistributionChangeDEMO(GetString(Resource.String.MaxSprzedazBaza)), true);
                return;
            }

            string msgImport = string.Empty;
            string msgImportDemo = string.Empty;
            string msgInsert = string.Empty;
            string msgImportErrors = string.Empty;
            string msgInsertErrors = string.Empty;

            try
            {
                local_ImportExportFromFile = new Services.LocalDB.Local_ImportExportFromFile(this, GetString(Resource.String.Menu_Import_Products));

                // The CC document file is chosen through the same picker as the product import.
                Services.LocalDB.ImportResult importResult = await local_ImportExportFromFile.GetFileToImportProducts();

                var tmp_importResult = await ProcessRead(importResult, Parametry.EnumDynamicSettings.ImpDocCCCsv);

                if (Parametry.Par0_demo1_dokumenty)
                {
                    msgImportDemo = Parametry.DistributionChangeDEMO(GetString(Resource.String.MaxSprzedazBaza)) + Environment.NewLine;

                    // Demo truncation here uses the document-position limit
                    // Par512_MaxDocPosQtyDemo rather than the product limit.
                    if (tmp_importResult?.positionsRead?.Count > Parametry.Par512_MaxDocPosQtyDemo)
                    {
                        tmp_importResult.positionsRead = tmp_importResult.positionsRead.GetRange(0, Parametry.Par512_MaxDocPosQtyDemo);
                    }
                }

                msgImport = Environment.NewLine + GetString(Resource.String.DocumentFile) + " " +  GetString(Resource.String.readCaption) + Environment.NewLine +
                                             $"{GetString(Resource.String.Lines)}: {importResult.positionsRead.Count}{Environment.NewLine}{GetString(Resource.String.Errors)}: {importResult.importService.Errors.Count}";

                msgImportErrors = Environment.NewLine + GetString(Resource.String.ErrorsDetails) + " " + GetString(Resource.String.readCaption) + Environment.NewLine +
                                                        String.Join(Environment.NewLine, importResult.importService.Errors?.ToArray()) + Environment.NewLine;

                // The insert runs only when the read produced zero errors. Otherwise only the read
                // summary and its errors are shown, and msgInsert stays empty.
                if (importResult.importService.Errors.Count == 0)
                {
                    await ProcessInsert(importResult, Parametry.EnumDynamicSettings.ImpDocCCCsv);

                    msgInsert = Environment.NewLine + GetString(Resource.String.DocumentFile) + " " + GetString(Resource.String.readMoreCaption) + Environment.NewLine +
                                               $"{GetString(Resource.String.Lines)}: {importResult.positionsInsert.Item1}{Environment.NewLine}{GetString(Resource.String.Errors)}: {importResult.positionsInsert.Item2}";

                    msgInsertErrors = Environment.NewLine + GetString(Resource.String.ErrorsDetails) + " " + GetString(Resource.String.readMoreCaption) + Environment.NewLine +
                                                           string.Join(",", importResult.positionsInsert.Item4?.ToArray()) + Environment.NewLine;

                    // On success the main text is the short completion notice, and the counts and
                    // both error lists go into the expandable details part.
                    localMessage.ShowMessageWithMore( msgImportDemo + GetString(Resource.String.Import_DocumentCC_Completed) + Environment.NewLine, msgImport + msgInsert + msgImportErrors + msgInsertErrors, true);
                }


                else
                    localMessage.ShowMessageWithMore(msgImportDemo + msgImport + msgInsert, msgImportErrors + msgInsertErrors, true);
            }
            catch (System.Exception ex)
            {
                if (progressDialog != null)
                    progressDialog.Dismiss();
                progressDialog_timer?.Stop();

                // Any demo notice is placed before the exception text, followed by the summaries
                // that were built before the failure.
                localMessage.ShowMessageWithMore(msgImportDemo + ex.Message + Environment.NewLine + msgInsert + msgImport, msgImportErrors + msgInsertErrors, true);
            }
        }


        [Obsolete]
        public async void ImportDocumentFromFile()
        {
            try
            {
                // This local instance hides the field, so t_Elapsed2 never sees it, and no
                // progress dialog is shown. The result's text is displayed as returned.
                Services.LocalDB.Local_ImportExportFromFile local_ImportExportFromFile = new Services.LocalDB.Local_ImportExportFromFile(this, GetString(Resource.String.Menu_Import_Products));

                Services.LocalDB.ImportResult ImportResults = await local_ImportExportFromFile.ImportDocumentFromFile();

                localMessage.ShowMessage(ImportResults.text, true);
            }
            catch (System.Exception ex)
            {
                localMessage.ShowMessage(ex.Message, true);
            }
        }

        #endregion

        public override void OnBackPressed()
        {
            // The back key acts only when btnBack is enabled and visible, and it goes through its
            // click handler, which calls Finish. base.OnBackPressed is never called, so otherwise
            // the key does nothing.
            if (btnBack.Enabled && btnBack.Visibility == ViewStates.Visible)
                btnBack.CallOnClick();
        }


    }
}
