/*
 * Builds and drives the settings screen. OnCreate inflates the layout in the saved language and
 * loads the stored configuration into the static Configuration.Parametry. It then binds every
 * view, copies the values onto the widgets and only after that subscribes the change handlers.
 * From then on most checkbox and text edits call SaveParameters, which copies every widget back
 * into Parametry and writes the whole set to storage; the FTP/SFTP fields are kept apart and are
 * written only when the back button is used. License buttons feed BasicLicenseVault from the
 * network, a QR code or a picked file, then rebuild the module checkboxes and validity labels from
 * the vault, while the update path downloads an APK and uses the update button's text as the state
 * between the check and install steps.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using BranoNo.Configuration;
using BranoNo.Services.LocalDB;
using BranoNo.Services.OnLine;
using BranoNo.Utilities;
using MelviNex;
using MelviNex.Interface;
using MelviNex.Models;
using MelviNex.Services;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Essentials;
using ZXing.Mobile;

namespace BranoNo
    {
    /// <summary>
    /// SingleTop makes a launch of this activity while it is already on top reuse the running
    /// instance instead of stacking a new one; orientation is fixed to portrait and the theme has
    /// no action bar.
    /// </summary>
    [Activity(Label = "Parametry", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop, Theme = "@android:style/Theme.DeviceDefault.Light.NoActionBar.Fullscreen")]
    public class ActivityParametry : Activity
        {

        #region fields
        /// <summary>
        /// Every view reference below stays null until SetUpActivityElements assigns it from the
        /// layout, so nothing that touches a view may run before that call in OnCreate.
        /// </summary>
        Button btnPrzerwij;
        Button btnUpdateJMI;        
        ImageButton btnBack, btnMenu, btn_info;
        Button _btnSaveLicense;

        TextView txtUpdateKomentarz, txtMiniKeyboard;
        /// <summary>
        /// The three chkbUnknownBarcode boxes act as one radio group through
        /// Param_checkbox_3Option_Click and map to the values 0, 1 and 2 of
        /// Par54_pozwalac_na_pozycje_nie_bedaca_w_bazie.
        /// </summary>
        CheckBox
            par1_image_button, par2_sortowanie, par3_extend_info, par513_checkbox_show_chain_after_qty, 
            par4_printer_bluetooth, par6_printer_tcpip, par0_demo_dokumenty, par0_demo_weryfikacja, par0_demo_drukowanie, 
            par0_demo_drukowanieWyprzedazy, par0_demo_zdjecia, chkbMiniKeyboard, chkbOnlyOneDocument,
        chkbAutoFocusFieldBarcodeInput, chkbHideVirtualKeyboard,
        chkbUnknownBarcode_Yes, chkbUnknownBarcode_No, chkbUnknownBarcode_Ask,
        chkbshowQtyFirstMenuOnScanPage, chkbhideNotUsedObjectOnScanPage,
        rfid_Enable_checkbox, rfid_tags_addtestButton_checkbox,
        noMergeDocPositionWithSameBarcode_checkbox,
        noMergeDocCCPositionWithSameBarcode_checkbox,
        txt_SufixInDocNameEnable_checkbox,
        rfid_identification_epc_checkbox,
        txt_parCaption_UseGS1128_checkbox;

        /// <summary>
        /// par0_serial shows the device serial and is also the source SetParametersFromActivity
        /// reads Par0_serial back from, so the label doubles as storage for that value.
        /// </summary>
        TextView
            par0_serial, _lblHeader, _lblAppUpdate, _lblLicencjaNaglowek, _lblLicencjaDokumenty,
            _lblLicencjaDrukowanie, _lblLicencjaDrukowanieWyprzedazy, _lblLicencjaZdjecia, _lblLicencjaWeryfikacjaProduktow,
            _lblAppKey, _lblSerialNumber, _lblPar1TxtView, _lblPar2TxtView, _lblPar3TxtView, _lblPar4TxtView, _lblPar5TxtView, _lblPar6TxtView, _lblPar7TxtView, _lblPar8TxtView, _lblPar9TxtView,
            _lblOnlyOneDocument, _lblAutoFocusFieldBarcodeInput, _lblHideVirtualKeyboard,
            _lblUsbsync_txtView,
            txt_SufixInDocNameFormatValue_txtView;

        EditText
            par0_LicenseApiKey, par5_printer_bluetooth_name, par7_printer_tcpip_ipadres, par8_printer_tcpip_port,
            txt_SufixInDocNameFormatValue, rfidPrefixes_editText, txt_ParCap_ExpiryDayAlert_GS1128_EditText;

        /// <summary>
        /// Re-entry guard for Par46_CheckedChange: setting the other printer checkbox from inside
        /// that handler raises CheckedChange again, and this flag makes the nested call return at
        /// once.
        /// </summary>
        bool par46_busy = false;

        /// <summary>
        /// Filled once an APK download finishes; par0_update_file_string is the path later handed
        /// to OpenApk when the update button shows the install text.
        /// </summary>
        Android.Net.Uri par0_update_file;
        string par0_update_file_string;

        /// <summary>
        /// Message helper bound to this activity in OnCreate; used for update results and FTP QR
        /// errors.
        /// </summary>
        BranoNo.Utilities.Message localMessage;
        Button _btnLicenseFromFile, _btnLicenseFromQR, _btnLicenseEraseAll;
        /// <summary>
        /// Validity labels per license module, written by LicenseValidityInfoLabelUpdate and set
        /// back to "-" by LicenseValidityInfoLabelReset.
        /// </summary>
        TextView
            _lblTypLicencjaDokumenty, _lblTypLicencjaDrukowanie, _lblTypLicencjaDrukowanieWyprzedazy,
            _lblTypLicencjaWeryfikacjaProduktow, _lblTypLicencjaZdjecia;
        /// <summary>
        /// Rows shown only when Par0_kierownik is set; OnCreate decides their visibility.
        /// </summary>
        TableRow updateControlTableRow, updateInfoTableRow, apiKeyRow;

        TableLayout onlineFtp_tablelayout;
        Button _btnFtpFromQR, _btnFtpEraseAll, _btnFtpTest;
        /// <summary>
        /// ftpUseNo, ftpUseFtp and ftpUseSftp act as a radio group through
        /// Param_FtpSftp_checkbox_3Option_Click and map to FtpSftpUseEnum 0, 1 and 2.
        /// </summary>
        CheckBox ftpUseNo_checkbox, ftpUseFtp_checkbox, ftpUseSftp_checkbox, ftp_automaticSync_checkbox;
        EditText ftpUrl_editText, ftpUser_editText, ftpPass_editText,
                ftpFileName_editText, ftpDirectory_editText;

        /// <summary>
        /// Synchronization rows that OnCreate hides for everyone and shows again only when
        /// Par0_kierownik is true.
        /// </summary>
        TableRow
            synchronizationHeadRow, usbSynchronizationRow, fileSynchronizationRow,
            onlineSynchronisationHeadRow, onlineFTPSynchronisationHeadRow, onlineSynchronisationRow,
            onlineStockSynchronisationRow, onlineStockAcceleratedDownloadRow, onlineSyncApiRootRowHead,
            onlineSyncApiRootRow, onlineStockNotificationsRow, onlineSyncPackSizeRow, onlineExportForceRow,
            onlineImportProductsOnServerRow, onlineSortingDocPosLastScanOnTopInExportApiOrFileRow;
        TextView
            apisync_txtView, apisyncStock_txtView, apisyncStockAcceleratedDownload_txtView,
            apisyncImportProductsOnServer_txtView, apiroot_txtView, apisyncNotify_txtView,
            apipackSize_txtView, apiExportForce_txtView;
        CheckBox
            apisync_checkbox, usbsync_checkbox, filesync_checkbox, apisyncStock_checkbox,
            apisyncNotify_checkbox, apiExportForce_checkbox, apiSortingDocPosLastScanOnTopInExportApiOrFile_checkbox,
            apisyncStockAcceleratedDownload_checkbox, apisyncImportProductsOnServer_checkbox;
        ImageView filesync_imageView;
        EditText apiroot_adress, apipackSize_editText;
        #endregion

        #region run on activity life cycle
        /// <summary>
        /// Each step below depends on the ones before it: locale, layout, configuration, serial,
        /// view binding, handlers, widget values, then visibility by access level.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
            {
            base.OnCreate(bundle);

            // The language must be applied before SetContentView so the inflated layout and every
            // GetString call that follows use the saved locale.
            LanguageTools.SetLanguageFromSettings(this, BranoNo.Configuration.Parametry.currentLanguageSymbol);
            SetContentView(Resource.Layout.jmi_act_parametry);
            localMessage = new BranoNo.Utilities.Message(this);
            // Loading the stored configuration first lets RefreshSerialNumber then replace the
            // loaded serial with the one read from the device, so the screen shows the current
            // device value rather than a stored one.
            LoadConfigurationParametersFromFile();
            RefreshSerialNumber();

            // Binds every view field; all handler hookups and LoadParametersOnActivity below
            // depend on it having run.
            SetUpActivityElements();

            // wychodzenie
            this.btnBack.Click += delegate
            {
                // Only the back button persists the FTP/SFTP fields, and OnBackPressed routes
                // through this button, so both ways out save them before the activity finishes.
                SaveFtpOrSftpParametersOnExitActivity();
                Finish();
            };

            // update
            this.btnUpdateJMI.Click += delegate
            {
                // UpdateCheck chooses between checking for a new version and installing an already
                // downloaded one by looking at this button's current text.
                UpdateCheck();
            };

            // language
            this.btnMenu.Click += delegate
            {
                // Picking a language saves the parameters and recreates the activity.
                LoadLanguageMenu();
            };

            // info
            this.btn_info.Click += delegate
            {
                // Shows local database statistics, with a button leading to ActivityAbout.
                ShowDataStatisticsAndAbout();
            };

            // Opens the file-sync settings screen; the icon itself is set to Gone in
            // SetUpActivityElements, so it cannot be tapped unless something makes it visible.
            filesync_imageView.Click += (s, a) =>
            {
                Android.Content.Intent i = new Android.Content.Intent(this, typeof(ActivityParametryFileSync));
                StartActivity(i);
            };

            // All three license sources end by rebuilding the module checkboxes and validity
            // labels from the local vault.
            _btnLicenseFromFile.Click += ReadlicenseFromDownloadedFile;
            _btnLicenseFromQR.Click += ReadLicenseFromQrCode;
            _btnLicenseEraseAll.Click += EraseLocalLicenses;

            // The QR path fills the FTP form only; clearing deletes the encrypted FTP file after
            // confirmation.
            _btnFtpFromQR.Click += ReadFtpParametersFromQrCode;
            _btnFtpEraseAll.Click += _btnFtpEraseAll_Click;

            // Widgets are filled before any CheckedChange or TextChanged handler is attached; with
            // the order reversed, each assignment here would call SaveParameters and write a
            // half-loaded widget set back into the configuration.
            LoadParametersOnActivity();
            // false means read from the encrypted settings file rather than from a QR string.
            LoadFtpOrSftpParametersOnActivity(false, string.Empty);

            // The printer boxes go only to Par46_CheckedChange, which enforces at most one printer
            // type and saves by itself.
            par4_printer_bluetooth.CheckedChange += Par46_CheckedChange;
            par6_printer_tcpip.CheckedChange += Par46_CheckedChange;

            // Each ordinary checkbox below saves the full parameter set on every change, not just
            // the toggled value.
            par1_image_button.CheckedChange += Param_checkbox_CheckedChange;
            par2_sortowanie.CheckedChange += Param_checkbox_CheckedChange;
            par3_extend_info.CheckedChange += Param_checkbox_CheckedChange;
            par513_checkbox_show_chain_after_qty.CheckedChange += Param_checkbox_CheckedChange;
            chkbMiniKeyboard.CheckedChange += Param_checkbox_CheckedChange;
            chkbOnlyOneDocument.CheckedChange += Param_checkbox_CheckedChange;
            chkbAutoFocusFieldBarcodeInput.CheckedChange += Param_checkbox_CheckedChange;
            chkbHideVirtualKeyboard.CheckedChange += Param_checkbox_CheckedChange;
            // The unknown-barcode boxes use Click rather than CheckedChange, so the handler's own
            // programmatic Checked assignments do not call it again.
            chkbUnknownBarcode_Yes.Click += Param_checkbox_3Option_Click;
            chkbUnknownBarcode_No.Click += Param_checkbox_3Option_Click;
            chkbUnknownBarcode_Ask.Click += Param_checkbox_3Option_Click;
            chkbshowQtyFirstMenuOnScanPage.CheckedChange += Param_checkbox_CheckedChange;
            chkbhideNotUsedObjectOnScanPage.CheckedChange += Param_checkbox_CheckedChange;


            // Text fields save on every text change, which means one full write and a short toast
            // per keystroke.
            par5_printer_bluetooth_name.TextChanged += Param_EditText_TextChanged;
            par7_printer_tcpip_ipadres.TextChanged += Param_EditText_TextChanged;
            par8_printer_tcpip_port.TextChanged += Param_EditText_TextChanged;
            par0_LicenseApiKey.TextChanged += Param_EditText_TextChanged;

            // API synchronization widgets follow the same save-on-change rule as the parameters
            // above.
            apiroot_adress.TextChanged += Param_EditText_TextChanged;
            apisync_checkbox.CheckedChange += Param_checkbox_CheckedChange;
            usbsync_checkbox.CheckedChange += Param_checkbox_CheckedChange;
            filesync_checkbox.CheckedChange += Param_checkbox_CheckedChange;
            apisyncStock_checkbox.CheckedChange += Param_checkbox_CheckedChange;
            apisyncStockAcceleratedDownload_checkbox.CheckedChange += Param_checkbox_CheckedChange;
            apisyncImportProductsOnServer_checkbox.CheckedChange += Param_checkbox_CheckedChange;
            apisyncNotify_checkbox.CheckedChange += Param_checkbox_CheckedChange;
            apipackSize_editText.TextChanged += Param_EditText_TextChanged;
            apiExportForce_checkbox.CheckedChange += Param_checkbox_CheckedChange;

            apiSortingDocPosLastScanOnTopInExportApiOrFile_checkbox.CheckedChange += Param_checkbox_CheckedChange;

            rfid_Enable_checkbox.CheckedChange += Param_checkbox_CheckedChange;
            rfid_tags_addtestButton_checkbox.CheckedChange += Param_checkbox_CheckedChange;

            noMergeDocPositionWithSameBarcode_checkbox.CheckedChange += Param_checkbox_CheckedChange;
            noMergeDocCCPositionWithSameBarcode_checkbox.CheckedChange += Param_checkbox_CheckedChange;

            txt_SufixInDocNameEnable_checkbox.CheckedChange += Param_checkbox_CheckedChange;
            txt_SufixInDocNameFormatValue.TextChanged += Param_EditText_TextChanged;

            rfidPrefixes_editText.TextChanged += Param_EditText_TextChanged;

            rfid_identification_epc_checkbox.CheckedChange += Param_checkbox_CheckedChange;

            txt_parCaption_UseGS1128_checkbox.CheckedChange += Param_checkbox_CheckedChange;
            txt_ParCap_ExpiryDayAlert_GS1128_EditText.TextChanged += Param_EditText_TextChanged;

            // Downloads licenses from the server into the vault; the button is only shown to
            // kierownik users.
            _btnSaveLicense.Click += _btnSaveLicense_Click;

            // Admin-only rows start hidden; the block below shows them again when Par0_kierownik
            // is set, so other users never see synchronization, update or license-key controls.
            synchronizationHeadRow.Visibility = ViewStates.Gone;
            usbSynchronizationRow.Visibility = ViewStates.Gone;
            fileSynchronizationRow.Visibility = ViewStates.Gone;

            onlineSynchronisationHeadRow.Visibility = ViewStates.Gone;
            onlineSynchronisationRow.Visibility = ViewStates.Gone;
            onlineStockSynchronisationRow.Visibility = ViewStates.Gone;
            onlineSyncApiRootRowHead.Visibility = ViewStates.Gone;
            onlineSyncApiRootRow.Visibility = ViewStates.Gone;
            onlineStockAcceleratedDownloadRow.Visibility = ViewStates.Gone;
            onlineImportProductsOnServerRow.Visibility = ViewStates.Gone;

            onlineSyncPackSizeRow.Visibility = ViewStates.Gone;
            onlineExportForceRow.Visibility = ViewStates.Gone;
            onlineSortingDocPosLastScanOnTopInExportApiOrFileRow.Visibility = ViewStates.Gone;

            // FTP mode boxes use Click for radio behaviour and do not save; the choice is written
            // only on exit through the back button.
            ftpUseFtp_checkbox.Click += Param_FtpSftp_checkbox_3Option_Click;
            ftpUseNo_checkbox.Click += Param_FtpSftp_checkbox_3Option_Click;
            ftpUseSftp_checkbox.Click += Param_FtpSftp_checkbox_3Option_Click;

            // The FTP table starts hidden and is shown below only for kierownik users outside the
            // ByGooglePlay distribution.
            onlineFtp_tablelayout.Visibility = ViewStates.Gone;

            // akt poziomu dostepu
            if (BranoNo.Configuration.Parametry.Par0_kierownik)
                {
                // Par0_kierownik unlocks the update rows, the API key row, all three license
                // buttons, the save-license button and every synchronization row.
                updateControlTableRow.Visibility = ViewStates.Visible;
                updateInfoTableRow.Visibility = ViewStates.Visible;
                _btnSaveLicense.Visibility = ViewStates.Visible;
                apiKeyRow.Visibility = ViewStates.Visible;
                //
                _btnLicenseFromQR.Visibility = ViewStates.Visible;
                _btnLicenseEraseAll.Visibility = ViewStates.Visible;
                _btnLicenseFromFile.Visibility = ViewStates.Visible;
                //
                synchronizationHeadRow.Visibility = ViewStates.Visible;
                usbSynchronizationRow.Visibility = ViewStates.Visible;
                fileSynchronizationRow.Visibility = ViewStates.Visible;

                onlineSynchronisationHeadRow.Visibility = ViewStates.Visible;
                onlineSynchronisationRow.Visibility = ViewStates.Visible;
                onlineStockSynchronisationRow.Visibility = ViewStates.Visible;
                onlineSyncApiRootRowHead.Visibility = ViewStates.Visible;
                onlineSyncApiRootRow.Visibility = ViewStates.Visible;
                onlineStockAcceleratedDownloadRow.Visibility = ViewStates.Visible;
                onlineImportProductsOnServerRow.Visibility = ViewStates.Visible;

                onlineSyncPackSizeRow.Visibility = ViewStates.Visible;
                onlineExportForceRow.Visibility = ViewStates.Visible;
                onlineSortingDocPosLastScanOnTopInExportApiOrFileRow.Visibility = ViewStates.Visible;

                // The FTP/SFTP block needs both the kierownik flag and a DistributionBy other than
                // ByGooglePlay.
                if (BranoNo.Configuration.ParametryGlobal.DistributionBy != Configuration.Parametry.Par512_DistributionBy_Enum.ByGooglePlay)
                    {
                    onlineFtp_tablelayout.Visibility = ViewStates.Visible;
                    }
                }

            }
        #endregion

        #region ftp and sftp
        /// <summary>
        /// Asks for confirmation, then deletes the encrypted FTP settings file and reloads the
        /// form. Choosing No or dismissing the dialog leaves both the file and the fields
        /// untouched.
        /// </summary>
        private void _btnFtpEraseAll_Click(object sender, EventArgs e)
            {
            AlertDialog.Builder alert = new AlertDialog.Builder(this);
            alert.SetTitle(GetString(Resource.String.strAlert));
            alert.SetMessage("Czy chesz wyczyścić ustawienia FTP/SFTP ?");
            alert.SetCancelable(true);

            alert.SetPositiveButton(GetString(Resource.String.strYes), async (o, args) =>
            {
                // Deletes the same file that SaveFtpOrSftpParametersOnExitActivity writes and
                // LoadFtpOrSftpParametersOnActivity reads.
                FtpOrSftpParametersService<TorteRel>.DeleteConfigFile(BranoNo.Configuration.Parametry.FtpSettingsEncryptedFileName);
                // Reloading from the deleted file clears every field and selects the "no FTP"
                // option when the read yields null; if the read throws instead, its message is
                // shown and the fields keep their text.
                LoadFtpOrSftpParametersOnActivity(false, string.Empty);
            });

            alert.SetNeutralButton(GetString(Resource.String.strNo), (s, args) =>
            {
                return;
            });

            Dialog x = alert.Create();
            x.Show();
            }
        #endregion

        #region info and menu
        /// <summary>
        /// Builds a multi-line text from four SQLiteHelper queries: product count, document count,
        /// last product-database timestamp and weight barcode formats, each after its localized
        /// label; the values are used as the helper returns them.
        /// </summary>
        private string ShowDataStatistics()
            {
            SQLiteHelper sqlite_helper = new SQLiteHelper(this);
            string productCount = sqlite_helper.GetTowaryCount();
            string docCount = sqlite_helper.GetDocCount();
            string lastProductsUpdate= sqlite_helper.GetLastProductsUpdateTimeStamp();
            string weightBarcodeFormats= sqlite_helper.GetWeightBarcodeFormats();

            string result =
                GetString(Resource.String.strLiczbaTowarow) + ": " + productCount + " " + System.Environment.NewLine +
                GetString(Resource.String.strLiczbaDokumentow) + ": " + docCount + System.Environment.NewLine +
                GetString(Resource.String.strProduktyBazaDanychWersja) + ":" + System.Environment.NewLine + lastProductsUpdate + System.Environment.NewLine +
                GetString(Resource.String.strProduktyWagiFormaty) + ":" + System.Environment.NewLine + weightBarcodeFormats;

            return result;
            }

        private void ShowDataStatisticsAndAbout()
            {
            // The dialog is not cancelable, so it closes only through OK or the Info button, and
            // Info also opens ActivityAbout.
            string msg = ShowDataStatistics();
            AlertDialog.Builder alert = new AlertDialog.Builder(this);
            alert.SetTitle(Resource.String.strAlert);
            alert.SetMessage(msg);
            alert.SetCancelable(false);

            alert.SetPositiveButton(Resource.String.strOk, (sender, args) =>
            {
                return;
            });

            alert.SetNeutralButton(Resource.String.strInfo, (sender, args) =>
            {
                Intent intent_items_parameters = new Intent(this, typeof(ActivityAbout));
                StartActivity(intent_items_parameters);
            });

            Dialog x = alert.Create();
            x.Show();
            }


        /// <summary>
        /// Back is handled only through the visible, enabled back button so the FTP settings get
        /// saved; when that button is hidden or disabled the press is swallowed and the activity
        /// stays open.
        /// </summary>
        public override void OnBackPressed()
            {
            if (btnBack.Enabled && btnBack.Visibility == ViewStates.Visible)
                btnBack.CallOnClick();
            else
                return;
            }

        /// <summary>
        /// Must run after SetContentView: it resolves each view by id, hides the file-sync icon and
        /// the FTP test button, and fills the labels with localized strings, some with
        /// configuration values appended.
        /// </summary>
        private void SetUpActivityElements()
            {
            // #1 #2
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnMenu = FindViewById<ImageButton>(Resource.Id.btnMenu);
            btn_info = FindViewById<ImageButton>(Resource.Id.btn_info);
            par1_image_button = FindViewById<CheckBox>(Resource.Id.par1_image_button);
            par0_demo_dokumenty = FindViewById<CheckBox>(Resource.Id.par0_demo_dokumenty);
            par0_demo_weryfikacja = FindViewById<CheckBox>(Resource.Id.par0_demo_weryfikacja);
            par0_demo_drukowanie = FindViewById<CheckBox>(Resource.Id.par0_demo_drukowanie);
            par0_demo_drukowanieWyprzedazy = FindViewById<CheckBox>(Resource.Id.par0_demo_drukowanie_wyprzedazy);
            par0_demo_zdjecia = FindViewById<CheckBox>(Resource.Id.par0_demo_zdjecia);
            par0_serial = FindViewById<TextView>(Resource.Id.par0_serial);
            par0_LicenseApiKey = FindViewById<EditText>(Resource.Id.par0_api_key);
            par2_sortowanie = FindViewById<CheckBox>(Resource.Id.par2_sortowanie);
            par3_extend_info = FindViewById<CheckBox>(Resource.Id.par3_extend_info);

            par513_checkbox_show_chain_after_qty = FindViewById<CheckBox>(Resource.Id.par513_checkbox_show_chain_after_qty);

            par4_printer_bluetooth = FindViewById<CheckBox>(Resource.Id.par4_printer_bluetooth);
            par5_printer_bluetooth_name = FindViewById<EditText>(Resource.Id.par5_printer_bluetooth_name);
            par6_printer_tcpip = FindViewById<CheckBox>(Resource.Id.par6_printer_tcpip);
            par7_printer_tcpip_ipadres = FindViewById<EditText>(Resource.Id.par7_printer_tcpip_ipadres);
            par8_printer_tcpip_port = FindViewById<EditText>(Resource.Id.par8_printer_tcpip_port);

            // #3
            btnUpdateJMI = FindViewById<Button>(Resource.Id.btnUpdateJMI);
            txtUpdateKomentarz = FindViewById<TextView>(Resource.Id.txtUpdateKomentarz);
            _lblLicencjaDokumenty = FindViewById<TextView>(Resource.Id.lblLicencjaDokumenty);
            _lblLicencjaDrukowanie = FindViewById<TextView>(Resource.Id.lblLicencjaDrukowanie);
            _lblLicencjaDrukowanieWyprzedazy = FindViewById<TextView>(Resource.Id.lblLicencjaDrukowanieWyprzedazy);
            _lblLicencjaWeryfikacjaProduktow = FindViewById<TextView>(Resource.Id.lblLicencjaWeryfikacjaProduktow);
            _lblLicencjaZdjecia = FindViewById<TextView>(Resource.Id.lblLicencjaZdjecia);
            _lblLicencjaNaglowek = FindViewById<TextView>(Resource.Id.lblLicencjaNaglowek);

            txtMiniKeyboard = FindViewById<TextView>(Resource.Id.textLabelMiniKeyboard);
            chkbMiniKeyboard = FindViewById<CheckBox>(Resource.Id.chkb_show_mini_keyboard);
            chkbOnlyOneDocument = FindViewById<CheckBox>(Resource.Id.chkb_show_only_one_document);
            chkbAutoFocusFieldBarcodeInput = FindViewById<CheckBox>(Resource.Id.chkb_auto_focus_field_barcode_input);
            chkbHideVirtualKeyboard = FindViewById<CheckBox>(Resource.Id.chkb_auto_hide_virtual_keyboard);
            chkbUnknownBarcode_Yes = FindViewById<CheckBox>(Resource.Id.chkbUnknownBarcode_Yes);
            chkbUnknownBarcode_No = FindViewById<CheckBox>(Resource.Id.chkbUnknownBarcode_No);
            chkbUnknownBarcode_Ask = FindViewById<CheckBox>(Resource.Id.chkbUnknownBarcode_Ask);
            chkbshowQtyFirstMenuOnScanPage = FindViewById<CheckBox>(Resource.Id.chkb_showQtyFirstMenuOnScanPage);
            chkbhideNotUsedObjectOnScanPage = FindViewById<CheckBox>(Resource.Id.chkb_hideNotUsedObjectOnScanPage);


            _lblTypLicencjaDokumenty = FindViewById<TextView>(Resource.Id.lblTypLicencjaDokumenty);
            _lblTypLicencjaDrukowanie = FindViewById<TextView>(Resource.Id.lblTypLicencjaDrukowanie);
            _lblTypLicencjaDrukowanieWyprzedazy = FindViewById<TextView>(Resource.Id.lblTypLicencjaDrukowanieWyprzedazy);
            _lblTypLicencjaWeryfikacjaProduktow = FindViewById<TextView>(Resource.Id.lblTypLicencjaWeryfikacjaProduktow);
            _lblTypLicencjaZdjecia = FindViewById<TextView>(Resource.Id.lblTypLicencjaZdjecia);



            // #5
            _lblHeader = FindViewById<TextView>(Resource.Id.lblHeader);
            _lblAppUpdate = FindViewById<TextView>(Resource.Id.lblAppUpdate);
            _lblAppKey = FindViewById<TextView>(Resource.Id.lblAppKey);
            _lblSerialNumber = FindViewById<TextView>(Resource.Id.lblSerialNumber);
            _lblPar1TxtView = FindViewById<TextView>(Resource.Id.par1TxtView);
            _lblPar2TxtView = FindViewById<TextView>(Resource.Id.par2TxtView);
            _lblPar3TxtView = FindViewById<TextView>(Resource.Id.par3TxtView);
            _lblPar4TxtView = FindViewById<TextView>(Resource.Id.par4TxtView);
            _lblPar5TxtView = FindViewById<TextView>(Resource.Id.par5TxtView);
            _lblPar6TxtView = FindViewById<TextView>(Resource.Id.par6TxtView);
            _lblPar7TxtView = FindViewById<TextView>(Resource.Id.par7TxtView);
            _lblPar8TxtView = FindViewById<TextView>(Resource.Id.par8TxtView);
            _lblPar9TxtView = FindViewById<TextView>(Resource.Id.par9TxtView);
            _lblOnlyOneDocument = FindViewById<TextView>(Resource.Id.lbl_show_only_one_document);
            _lblAutoFocusFieldBarcodeInput = FindViewById<TextView>(Resource.Id.lbl_auto_focus_field_barcode_input);
            _lblHideVirtualKeyboard = FindViewById<TextView>(Resource.Id.lbl_auto_hide_virtual_keyboard);

            _btnSaveLicense = FindViewById<Button>(Resource.Id.btnBezcenny);

            _btnLicenseFromFile = FindViewById<Button>(Resource.Id.btnLicenseFromFile);
            _btnLicenseFromQR = FindViewById<Button>(Resource.Id.btnLicenseFromQR);
            _btnLicenseEraseAll = FindViewById<Button>(Resource.Id.btnLicenseEraseAll);

            updateControlTableRow = FindViewById<TableRow>(Resource.Id.updateControlTableRow);
            updateInfoTableRow = FindViewById<TableRow>(Resource.Id.updateInfoTableRow);
            apiKeyRow = FindViewById<TableRow>(Resource.Id.apiKeyRow);





            synchronizationHeadRow = FindViewById<TableRow>(Resource.Id.synchronizationHeadRow);
            usbSynchronizationRow = FindViewById<TableRow>(Resource.Id.usbSynchronizationRow);
            fileSynchronizationRow= FindViewById<TableRow>(Resource.Id.fileSynchronizationRow);
            onlineSynchronisationHeadRow = FindViewById<TableRow>(Resource.Id.onlineSynchronisationHeadRow);
            onlineSynchronisationRow = FindViewById<TableRow>(Resource.Id.onlineSynchronisationRow);
            onlineStockSynchronisationRow = FindViewById<TableRow>(Resource.Id.onlineStockSynchronisationRow);
            onlineSyncApiRootRowHead = FindViewById<TableRow>(Resource.Id.onlineSyncApiRootHeadRow);
            onlineSyncApiRootRow = FindViewById<TableRow>(Resource.Id.onlineSyncApiRootRow);
            onlineStockAcceleratedDownloadRow = FindViewById<TableRow>(Resource.Id.onlineStockAcceleratedDownloadRow);
            onlineImportProductsOnServerRow = FindViewById<TableRow>(Resource.Id.onlineImportProductsOnServerRow);
            onlineExportForceRow = FindViewById<TableRow>(Resource.Id.onlineExportForceRow);
            onlineSortingDocPosLastScanOnTopInExportApiOrFileRow = FindViewById<TableRow>(Resource.Id.onlineSortingDocPosLastScanOnTopInExportApiOrFileRow);
            onlineSyncPackSizeRow = FindViewById<TableRow>(Resource.Id.onlineSyncPackSizeRow);

            apisync_txtView = FindViewById<TextView>(Resource.Id.api_sync_txtView);
            apisyncStock_txtView = FindViewById<TextView>(Resource.Id.api_sync_syncStock_txtView);
            apisyncStockAcceleratedDownload_txtView = FindViewById<TextView>(Resource.Id.api_sync_syncStockAcceleratedDownload_txtView);
            apisyncImportProductsOnServer_txtView = FindViewById<TextView>(Resource.Id.api_sync_ImportProductsOnServer_txtView);
            apiroot_txtView = FindViewById<TextView>(Resource.Id.api_sync_apiRoot_txtView);
            apisync_checkbox = FindViewById<CheckBox>(Resource.Id.api_sync_checkbox);

            usbsync_checkbox = FindViewById<CheckBox>(Resource.Id.usbsync_checkbox);
            _lblUsbsync_txtView = FindViewById<TextView>(Resource.Id.usbsync_txtView);

            filesync_checkbox = FindViewById<CheckBox>(Resource.Id.filesync_checkbox);
            filesync_imageView = FindViewById<ImageView>(Resource.Id.filesync_imageView);
            // Hidden here although its click handler is attached in OnCreate; while Gone the icon
            // takes no taps.
            filesync_imageView.Visibility = ViewStates.Gone;

            apisyncStock_checkbox = FindViewById<CheckBox>(Resource.Id.api_sync_syncStock_checkbox);
            apisyncStockAcceleratedDownload_checkbox = FindViewById<CheckBox>(Resource.Id.api_sync_syncStockAcceleratedDownload_checkbox);
            apisyncImportProductsOnServer_checkbox = FindViewById<CheckBox>(Resource.Id.api_sync_ImportProductsOnServer_checkbox);
            apiroot_adress = FindViewById<EditText>(Resource.Id.api_sync_apiRoot_editText);
            apisyncNotify_txtView = FindViewById<TextView>(Resource.Id.api_sync_syncNotify_txtView);
            apipackSize_txtView = FindViewById<TextView>(Resource.Id.api_sync_packSize_txtView);
            apisyncNotify_checkbox = FindViewById<CheckBox>(Resource.Id.api_sync_syncNotify_checkbox);
            apipackSize_editText = FindViewById<EditText>(Resource.Id.api_sync_packSize_editText);
            apiExportForce_txtView = FindViewById<TextView>(Resource.Id.api_sync_exportForce_txtView);
            apiExportForce_checkbox = FindViewById<CheckBox>(Resource.Id.api_sync_exportForce_checkbox);
            apiSortingDocPosLastScanOnTopInExportApiOrFile_checkbox = FindViewById<CheckBox>(Resource.Id.api_sortingDocPosLastScanOnTopInExportApiOrFile_checkbox);

            rfid_Enable_checkbox= FindViewById<CheckBox>(Resource.Id.par57_rfid_enable_checkbox);
            rfid_tags_addtestButton_checkbox = FindViewById<CheckBox>(Resource.Id.par57_rfid_tags_addtestButton_checkbox);

            noMergeDocPositionWithSameBarcode_checkbox = FindViewById<CheckBox>(Resource.Id.par59_noMergeDocPositionWithSameBarcode_checkbox);
            noMergeDocCCPositionWithSameBarcode_checkbox= FindViewById<CheckBox>(Resource.Id.par511_noMergeDocCCPositionWithSameBarcode_checkbox);

            txt_SufixInDocNameEnable_checkbox = FindViewById<CheckBox>(Resource.Id.par512_sufixInNewDocName_checkbox);
            txt_SufixInDocNameFormatValue_txtView = FindViewById<TextView>(Resource.Id.par512_sufixValueInNewDocName_txtView);
            txt_SufixInDocNameFormatValue = FindViewById<EditText>(Resource.Id.par512_sufixValueInNewDocName_EditText);
            // The caption shows the localized label and, on a second line,
            // Par512_SufixValueDefaultInNewDocName as a hint for the suffix field below.
            txt_SufixInDocNameFormatValue_txtView.Text = GetString(Resource.String.strParametrySufiksNaNazwieDokumentu) + System.Environment.NewLine + BranoNo.Configuration.Parametry.Par512_SufixValueDefaultInNewDocName;

            rfid_identification_epc_checkbox=FindViewById<CheckBox>(Resource.Id.par513_rfid_identification_epc_checkbox);
            rfidPrefixes_editText = FindViewById<EditText>(Resource.Id.par513_rfidPrefixes_editText);
            txt_parCaption_UseGS1128_checkbox = FindViewById<CheckBox>(Resource.Id.par514_txtViewCaption_UseGS1128_checkbox);
            txt_ParCap_ExpiryDayAlert_GS1128_EditText = FindViewById<EditText>(Resource.Id.par514_ExpiryDayAlert_GS128_EditText);

            onlineFtp_tablelayout= FindViewById<TableLayout>(Resource.Id.onlinetablelayout_Ftp);
            _btnFtpFromQR =FindViewById<Button>(Resource.Id.btnFTPSfromQR);
            _btnFtpEraseAll = FindViewById<Button>(Resource.Id.btnEraseFTPS);
            _btnFtpTest =FindViewById<Button>(Resource.Id.btnTestFTPPath);
            // Invisible keeps the button's space in the layout, unlike Gone, which is used for the
            // file-sync icon above.
            _btnFtpTest.Visibility = ViewStates.Invisible;

            ftpUseNo_checkbox=FindViewById<CheckBox>(Resource.Id.checkbox_ftp_useNo);
            ftpUseFtp_checkbox = FindViewById<CheckBox>(Resource.Id.checkbox_ftp_useFtp);
            ftpUseSftp_checkbox = FindViewById<CheckBox>(Resource.Id.checkbox_ftp_useSftp);
            ftp_automaticSync_checkbox= FindViewById<CheckBox>(Resource.Id.checkbox_ftp_automaticSync);
            ftpUrl_editText= FindViewById<EditText>(Resource.Id.editTextFtpUrl);
            ftpUser_editText = FindViewById<EditText>(Resource.Id.editTextFtpUserName);
            ftpPass_editText = FindViewById<EditText>(Resource.Id.editTextFtpUserPass);
            ftpFileName_editText = FindViewById<EditText>(Resource.Id.editTextFtpFileName);
            ftpDirectory_editText = FindViewById<EditText>(Resource.Id.editTextFtpDirectory);

            // teksty
            _lblHeader.Text = GetString(Resource.String.strAlert) + " " + BranoNo.Configuration.Parametry.Par0_JMI_wersja_programu + " - " + GetString(Resource.String.strParametry);
            _lblAppUpdate.Text = GetString(Resource.String.strAppUpdate) ?? "";
            btnUpdateJMI.Text = GetString(Resource.String.strAppUpdateSprawdz);
            txtUpdateKomentarz.Text = GetString(Resource.String.strAppUpdateOstatniaWersja);
            _lblLicencjaZdjecia.Text = GetString(Resource.String.strZdjecia);
            _lblLicencjaDokumenty.Text = GetString(Resource.String.strDokumenty);
            _lblLicencjaDrukowanie.Text = GetString(Resource.String.strDrukowanie);
            _lblLicencjaDrukowanieWyprzedazy.Text = GetString(Resource.String.strDrukowanieWyprzedazy);
            _lblLicencjaWeryfikacjaProduktow.Text = GetString(Resource.String.strWeryfikacja);
            _lblAppKey.Text = GetString(Resource.String.strAppKey);
            _lblSerialNumber.Text = GetString(Resource.String.strMachineSerial);
            _lblPar1TxtView.Text = GetString(Resource.String.strParametryPokazywacZdjecie);
            _lblPar2TxtView.Text = GetString(Resource.String.strParametryTrybDodawania);
            _lblPar3TxtView.Text = GetString(Resource.String.strParametryWidokRozszerzony);
            _lblPar4TxtView.Text = GetString(Resource.String.strParametryDrukarkaBluetooth);
            _lblPar5TxtView.Text = GetString(Resource.String.strAdres);
            _lblPar6TxtView.Text = GetString(Resource.String.strParametryDrukarkaTcpip);
            _lblPar7TxtView.Text = GetString(Resource.String.strIpAdres);
            _lblPar8TxtView.Text = GetString(Resource.String.strPort);
            _lblPar9TxtView.Text = GetString(Resource.String.strParametryPokazujMiniKlawiature);
            // The save-license button reuses the update-check caption; UpdateCheck compares only
            // btnUpdateJMI's text, so the shared wording does not affect it.
            _btnSaveLicense.Text = GetString(Resource.String.strAppUpdateSprawdz);
            txtMiniKeyboard.Text = GetString(Resource.String.strParametryPokazujMiniKlawiature);
            _lblOnlyOneDocument.Text = GetString(Resource.String.strParametryPokazujDokumentOgraniczonyDoJednego);

            _lblAutoFocusFieldBarcodeInput.Text = GetString(Resource.String.strParametry_autoFocusOnEanInput);
            _lblHideVirtualKeyboard.Text = GetString(Resource.String.strParametry_autoHideVirtualKeyboard);
            _lblLicencjaNaglowek.Text = GetString(Resource.String.strResetLicencjiText);
            apiroot_txtView.Text = GetString(Resource.String.strSynchronizacja_apiRootText);

            // The API sync label appends the configured app name in parentheses, as "label( name
            // )".
            apisync_txtView.Text = GetString(Resource.String.strSynchronizacja_UseApiStore) + "( " + BranoNo.Configuration.ParametryGlobal.AppNameForApiSynch + " )";
            apisyncStock_txtView.Text = GetString(Resource.String.strSynchronizacja_syncStockText);
            apisyncStockAcceleratedDownload_txtView.Text = GetString(Resource.String.strSynchronizacja_syncStockAcceleratedDownloadText);
            apisyncImportProductsOnServer_txtView.Text = GetString(Resource.String.strParametry_syncImportProductsOnServerText);
            apisyncNotify_txtView.Text = GetString(Resource.String.strSynchronizacja_syncNotifyText);
            apipackSize_txtView.Text = GetString(Resource.String.strSynchronizacja_syncPackSizeText);
            apiExportForce_txtView.Text = GetString(Resource.String.strSynchronizacja_syncExportForceText);

            // The USB sync label carries its own configured app name in the same parenthesized
            // form.
            _lblUsbsync_txtView.Text = GetString(Resource.String.strUsbSync) + "( " + BranoNo.Configuration.ParametryGlobal.AppNameForUsbSynch + " )";
            }
        #endregion

        #region save/load from files
        /// <summary>
        /// Fills the FTP/SFTP form either from the encrypted settings file (isQR false) or from a
        /// scanned QR string (isQR true); it does nothing unless Par0_kierownik is set, matching
        /// the visibility of the FTP table.
        /// </summary>
        private void LoadFtpOrSftpParametersOnActivity(bool isQR, string str_QR)
            {
            if (Configuration.Parametry.Par0_kierownik)
                {
                try
                    {
                    TorteRel qr_parameters;

                    if (!isQR)
                        qr_parameters = FtpOrSftpParametersService<TorteRel>.ReadFromFile(Configuration.Parametry.FtpSettingsEncryptedFileName);
                    else
                        qr_parameters = FtpOrSftpParametersService<TorteRel>.ReadFromQRCodeString(str_QR);

                    // A result is applied only when it carries a URL. A null object read from the
                    // file clears the form, while a null or URL-less QR result, or a file object
                    // without a URL, leaves the current fields unchanged.
                    if (qr_parameters != null && qr_parameters.FtpSftpUrl != null)
                        {
                        ftpUrl_editText.Text = qr_parameters.FtpSftpUrl;
                        ftpUser_editText.Text = qr_parameters.FtpSftpUserName;
                        ftpPass_editText.Text = qr_parameters.FtpSftpUserPassword;
                        ftpFileName_editText.Text = qr_parameters.FtpSftpProductsFileName;
                        ftpDirectory_editText.Text = qr_parameters.FtpSftpDirectory;

                        // FtpSftpUseEnum 0, 1 and 2 select No, FTP and SFTP; any other value
                        // leaves all three boxes unchecked. Setting Checked here does not raise
                        // the Click handlers that enforce the radio behaviour.
                        ftpUseNo_checkbox.Checked = (qr_parameters.FtpSftpUseEnum == 0);
                        ftpUseFtp_checkbox.Checked = (qr_parameters.FtpSftpUseEnum == 1);
                        ftpUseSftp_checkbox.Checked = (qr_parameters.FtpSftpUseEnum == 2);

                        ftp_automaticSync_checkbox.Checked = qr_parameters.FtpSftpAutomaticSync;
                        }
                    else if (qr_parameters == null && !isQR)
                        {
                        // Defaults for a missing file: empty fields, automatic sync off and the
                        // "no FTP" option selected.
                        ftpUrl_editText.Text = "";
                        ftpUser_editText.Text = "";
                        ftpPass_editText.Text = "";
                        ftpFileName_editText.Text = "";
                        ftpDirectory_editText.Text = "";

                        ftp_automaticSync_checkbox.Checked = false;

                        ftpUseNo_checkbox.Checked = true;
                        ftpUseFtp_checkbox.Checked = false;
                        ftpUseSftp_checkbox.Checked = false;
                        }
                    }
                catch (Exception ex)
                    {
                    // Read or decryption failures are reported as a long toast and the form keeps
                    // whatever it held before the call.
                    Toast.MakeText(ApplicationContext, ex.Message, ToastLength.Long).Show();
                    }
                }
            }

        /// <summary>
        /// Copies the FTP form into a new TorteRel and writes it to the encrypted settings file; it
        /// is called only from the back button, so FTP edits are not stored on each change the way
        /// other settings are.
        /// </summary>
        private void SaveFtpOrSftpParametersOnExitActivity()
            {
            if (Configuration.Parametry.Par0_kierownik)
                {
                try
                    {
                    // A fresh object is built from the widgets each time, so every field in the
                    // file is replaced by what the form shows, including empty strings.
                    TorteRel qr_parameters = new TorteRel();

                    qr_parameters.FtpSftpUrl = ftpUrl_editText.Text;
                    qr_parameters.FtpSftpUserName = ftpUser_editText.Text;
                    qr_parameters.FtpSftpUserPassword = ftpPass_editText.Text;
                    qr_parameters.FtpSftpProductsFileName = ftpFileName_editText.Text;
                    qr_parameters.FtpSftpDirectory = ftpDirectory_editText.Text;
                    qr_parameters.FtpSftpAutomaticSync = ftp_automaticSync_checkbox.Checked;
                    // Later checks win if more than one box is set; with none set, FtpSftpUseEnum
                    // keeps the value the new TorteRel started with.
                    if (ftpUseNo_checkbox.Checked) qr_parameters.FtpSftpUseEnum = 0;
                    if (ftpUseFtp_checkbox.Checked) qr_parameters.FtpSftpUseEnum = 1;
                    if (ftpUseSftp_checkbox.Checked) qr_parameters.FtpSftpUseEnum = 2;

                    FtpOrSftpParametersService<TorteRel>.SaveToFile(qr_parameters, Configuration.Parametry.FtpSettingsEncryptedFileName);
                    }
                catch (Exception ex)
                    {
                    Toast.MakeText(ApplicationContext, ex.Message, ToastLength.Long).Show();
                    }
                }
            }

        /// <summary>
        /// ładuje parametry pliku configuracji i przenosi na ekran aplikacji
        /// </summary>
        private void LoadParametersOnActivity()
            {

            // #1 #2
            par1_image_button.Checked = BranoNo.Configuration.Parametry.Par0_pokazywac_scan_from_imager;
            par0_serial.Text = BranoNo.Configuration.Parametry.Par0_serial;
            par0_LicenseApiKey.Text = BranoNo.Configuration.Parametry.Par0_key;
            // Besides filling the demo checkboxes and validity labels, this also applies the
            // vault's active modules to the configuration before the remaining widgets are set.
            LicenseReadLocalFileAndShowOnActivity();
            par2_sortowanie.Checked = BranoNo.Configuration.Parametry.Par07_sortujpoodczycie_default;
            par3_extend_info.Checked = BranoNo.Configuration.Parametry.Par0_widok_rozszerzonych_informacji_o_kodzie;
            par513_checkbox_show_chain_after_qty.Checked = BranoNo.Configuration.Parametry.Par513_ShowChainAfterQty;

            chkbMiniKeyboard.Checked = BranoNo.Configuration.Parametry.Par0_mala_klawiatura_numeryczna;
            chkbOnlyOneDocument.Checked = BranoNo.Configuration.Parametry.Par51_OgraniczenieDoJednegoDokumentu;
            chkbAutoFocusFieldBarcodeInput.Checked = BranoNo.Configuration.Parametry.Par52_focus_OnBarcodeInput;
            chkbHideVirtualKeyboard.Checked = BranoNo.Configuration.Parametry.Par54_hide_virtual_keyboard;
            // Exactly one of the three boxes is checked for a stored 0, 1 or 2; any other stored
            // value leaves all three unchecked, and SetParametersFromActivity would then save 0.
            chkbUnknownBarcode_Yes.Checked = (BranoNo.Configuration.Parametry.Par54_pozwalac_na_pozycje_nie_bedaca_w_bazie == 0);
            chkbUnknownBarcode_No.Checked = (BranoNo.Configuration.Parametry.Par54_pozwalac_na_pozycje_nie_bedaca_w_bazie == 1);
            chkbUnknownBarcode_Ask.Checked = (BranoNo.Configuration.Parametry.Par54_pozwalac_na_pozycje_nie_bedaca_w_bazie == 2);
            chkbshowQtyFirstMenuOnScanPage.Checked = BranoNo.Configuration.Parametry.Par54_show_enable_qty_first;
            chkbhideNotUsedObjectOnScanPage.Checked = BranoNo.Configuration.Parametry.Par54_niepokazuj_zbednych;


            // #5
            par4_printer_bluetooth.Checked = BranoNo.Configuration.Parametry.Par461_printer_bluetooth;
            par5_printer_bluetooth_name.Text = BranoNo.Configuration.Parametry.Par461_printer_bluetooth_name;
            par6_printer_tcpip.Checked = BranoNo.Configuration.Parametry.Par461_printer_tcpip;
            par7_printer_tcpip_ipadres.Text = BranoNo.Configuration.Parametry.Par461_printer_tcpip_name;
            par8_printer_tcpip_port.Text = BranoNo.Configuration.Parametry.Par461_printer_tcpip_port;

            apiroot_adress.Text = BranoNo.Configuration.Parametry.ApiRootFullPath;
            apisync_checkbox.Checked = BranoNo.Configuration.Parametry.ApiSyncAllowed;
            usbsync_checkbox.Checked = BranoNo.Configuration.Parametry.UsbSyncAllowed;
            filesync_checkbox.Checked = BranoNo.Configuration.Parametry.FileSyncAllowed;
            apisyncStock_checkbox.Checked = BranoNo.Configuration.Parametry.UseApiForStockItems;
            apisyncStockAcceleratedDownload_checkbox.Checked = BranoNo.Configuration.Parametry.UseAcceleratedDownloadStockItems;
            apisyncImportProductsOnServer_checkbox.Checked = BranoNo.Configuration.Parametry.UseImportProductsOnServerBeforeDownloadStockItems;

            apisyncNotify_checkbox.Checked = BranoNo.Configuration.Parametry.NotificationsAllowed;

            // The stored integer is shown as text; SetParametersFromActivity range-checks it when
            // it is parsed back.
            apipackSize_editText.Text = BranoNo.Configuration.Parametry.AmountOfStockToDownloadAtRequest.ToString();
            apiExportForce_checkbox.Checked = BranoNo.Configuration.Parametry.ForceInventoryDocumentExport;
            apiSortingDocPosLastScanOnTopInExportApiOrFile_checkbox.Checked = BranoNo.Configuration.Parametry.SortingDocPosLastScanOnTopInExportApiOrFile;

            // #7
            noMergeDocPositionWithSameBarcode_checkbox.Checked = BranoNo.Configuration.Parametry.Par59_NoMergeDocPositionWithSameBarcode;
            noMergeDocCCPositionWithSameBarcode_checkbox.Checked = BranoNo.Configuration.Parametry.Par511_NoMergeDocCCPositionWithSameBarcode;

            // #8
            rfid_Enable_checkbox.Checked = BranoNo.Configuration.Parametry.Par57_RFID_Enable;
            rfid_tags_addtestButton_checkbox.Checked = BranoNo.Configuration.Parametry.Par57_RFID_ShowAddTagTestButton;

            txt_SufixInDocNameEnable_checkbox.Checked = BranoNo.Configuration.Parametry.Par512_SufixInNewDocName;
            txt_SufixInDocNameFormatValue.Text = BranoNo.Configuration.Parametry.Par512_SufixValueInNewDocName;

            rfid_identification_epc_checkbox.Checked = BranoNo.Configuration.Parametry.Par513_RfidIdentyficationEPC;
            rfidPrefixes_editText.Text = BranoNo.Configuration.Parametry.Par513_RfidEPCPrefixes;

            txt_parCaption_UseGS1128_checkbox.Checked = BranoNo.Configuration.Parametry.Par514_Analyze_GS128_In_Veryfication;
            // The stored integer is shown as plain text, so 30 appears as "30".
            txt_ParCap_ExpiryDayAlert_GS1128_EditText.Text = String.Format("{0}", BranoNo.Configuration.Parametry.Par514_ExpiryDayAlert_GS128);
            }

        /// <summary>
        /// przenosi parametry z ekranu aplikacji do wewnetrznego objektu klasy parametry
        /// </summary>
        private void SetParametersFromActivity()
            {
            // #1 #2
            Configuration.Parametry.Par0_pokazywac_scan_from_imager = par1_image_button.Checked;
            // The serial comes from the label, which LoadParametersOnActivity filled after
            // RefreshSerialNumber, so the device value is what gets saved.
            BranoNo.Configuration.Parametry.Par0_serial = par0_serial.Text;
            BranoNo.Configuration.Parametry.Par0_key = par0_LicenseApiKey.Text;

            Configuration.Parametry.Par07_sortujpoodczycie_default = par2_sortowanie.Checked;
            Configuration.Parametry.Par0_widok_rozszerzonych_informacji_o_kodzie = par3_extend_info.Checked;
            Configuration.Parametry.Par513_ShowChainAfterQty = par513_checkbox_show_chain_after_qty.Checked;

            Configuration.Parametry.Par0_mala_klawiatura_numeryczna = chkbMiniKeyboard.Checked;
            BranoNo.Configuration.Parametry.Par51_OgraniczenieDoJednegoDokumentu = chkbOnlyOneDocument.Checked;
            BranoNo.Configuration.Parametry.Par52_focus_OnBarcodeInput = chkbAutoFocusFieldBarcodeInput.Checked;
            BranoNo.Configuration.Parametry.Par54_hide_virtual_keyboard = chkbHideVirtualKeyboard.Checked;
            // Maps the radio group to 0 for Yes, 1 for No and 2 for Ask, tested in that order;
            // when no box is checked the value falls back to 0.
            BranoNo.Configuration.Parametry.Par54_pozwalac_na_pozycje_nie_bedaca_w_bazie =
                chkbUnknownBarcode_Yes.Checked ?
                0 : chkbUnknownBarcode_No.Checked ?
                1 : chkbUnknownBarcode_Ask.Checked ?
                2 : 0;
            BranoNo.Configuration.Parametry.Par54_show_enable_qty_first = chkbshowQtyFirstMenuOnScanPage.Checked;
            BranoNo.Configuration.Parametry.Par54_niepokazuj_zbednych = chkbhideNotUsedObjectOnScanPage.Checked;

            // #5
            Configuration.Parametry.Par461_printer_bluetooth = par4_printer_bluetooth.Checked;
            Configuration.Parametry.Par461_printer_bluetooth_name = par5_printer_bluetooth_name.Text;
            Configuration.Parametry.Par461_printer_tcpip = par6_printer_tcpip.Checked;
            Configuration.Parametry.Par461_printer_tcpip_name = par7_printer_tcpip_ipadres.Text;
            Configuration.Parametry.Par461_printer_tcpip_port = par8_printer_tcpip_port.Text;

            Configuration.Parametry.ApiRootFullPath = apiroot_adress.Text;
            Configuration.Parametry.ApiSyncAllowed = apisync_checkbox.Checked;
            Configuration.Parametry.UsbSyncAllowed = usbsync_checkbox.Checked;
            Configuration.Parametry.FileSyncAllowed = filesync_checkbox.Checked;
            Configuration.Parametry.UseApiForStockItems = apisyncStock_checkbox.Checked;
            Configuration.Parametry.UseAcceleratedDownloadStockItems = apisyncStockAcceleratedDownload_checkbox.Checked;
            Configuration.Parametry.UseImportProductsOnServerBeforeDownloadStockItems = apisyncImportProductsOnServer_checkbox.Checked;

            Configuration.Parametry.NotificationsAllowed = apisyncNotify_checkbox.Checked;

            // A failed parse leaves size at 0, and any value outside the inclusive
            // Minimum..Maximum range, that 0 included when it is below the minimum, is replaced by
            // the fallback. Because this runs on every keystroke, typing 150 saves after "1", "15"
            // and "150", each checked on its own; the text box itself is not corrected.
            int size = 0;
            int.TryParse(apipackSize_editText.Text, out size);
            Configuration.Parametry.AmountOfStockToDownloadAtRequest = (size >= BranoNo.Configuration.Parametry.AmountOfStockToDownloadMinimum && size <= BranoNo.Configuration.Parametry.AmountOfStockToDownloadMaximum) ? size : BranoNo.Configuration.Parametry.AmountOfStockToDownloadFallback;

            Configuration.Parametry.ForceInventoryDocumentExport = apiExportForce_checkbox.Checked;
            Configuration.Parametry.SortingDocPosLastScanOnTopInExportApiOrFile = apiSortingDocPosLastScanOnTopInExportApiOrFile_checkbox.Checked;

            // #7
            Configuration.Parametry.Par57_RFID_Enable = rfid_Enable_checkbox.Checked;
            Configuration.Parametry.Par57_RFID_ShowAddTagTestButton = rfid_tags_addtestButton_checkbox.Checked;

            // #8
            Configuration.Parametry.Par59_NoMergeDocPositionWithSameBarcode = noMergeDocPositionWithSameBarcode_checkbox.Checked;
            Configuration.Parametry.Par511_NoMergeDocCCPositionWithSameBarcode = noMergeDocCCPositionWithSameBarcode_checkbox.Checked;

            Configuration.Parametry.Par512_SufixInNewDocName = txt_SufixInDocNameEnable_checkbox.Checked;
            Configuration.Parametry.Par512_SufixValueInNewDocName = txt_SufixInDocNameFormatValue.Text;

            Configuration.Parametry.Par513_RfidIdentyficationEPC = rfid_identification_epc_checkbox.Checked;
            Configuration.Parametry.Par513_RfidEPCPrefixes = rfidPrefixes_editText.Text;

            Configuration.Parametry.Par514_Analyze_GS128_In_Veryfication = txt_parCaption_UseGS1128_checkbox.Checked;
            // An empty box is stored as 0; any other text goes to Convert.ToInt32, so "14" becomes
            // 14.
            string txtParCap_ExpiryDayAlert_GS1128 = (String.IsNullOrEmpty(txt_ParCap_ExpiryDayAlert_GS1128_EditText.Text)) ? "0" : txt_ParCap_ExpiryDayAlert_GS1128_EditText.Text;
            Configuration.Parametry.Par514_ExpiryDayAlert_GS128 = Convert.ToInt32(txtParCap_ExpiryDayAlert_GS1128);
            }

        /// <summary>
        /// zapisuje parameters do pliku
        /// </summary>
        private void SaveParameters()
            {
            // The widgets are copied into Parametry first because Parametry.SaveParameters writes
            // the in-memory values, not the screen; the text it returns is shown as a short toast
            // after every save.
            SetParametersFromActivity();
            string saveMessage = BranoNo.Configuration.Parametry.SaveParameters();
            Toast.MakeText(this, saveMessage, ToastLength.Short).Show();
            }

        /// <summary>
        /// skanuje w poszukiwaniu numeru urzadzenia
        /// </summary>
        public void RefreshSerialNumber()
            {
            // Reads the device id through the content resolver and stores it in Par0_serial, which
            // LoadParametersOnActivity later shows and SetParametersFromActivity saves back.
            MachineNumberProvider jrp = new MachineNumberProvider(this.ContentResolver);
            Configuration.Parametry.Par0_serial = jrp.DevID();
            }
        #endregion

        #region reakcje na dotkniecia
        private void LoadLanguageMenu()
            {
            // The popup is anchored to the menu button and filled from the language_menu resource.
            Android.Widget.PopupMenu popupMenu = new Android.Widget.PopupMenu(this, btnMenu);
            popupMenu.Inflate(Resource.Menu.language_menu);

            popupMenu.MenuItemClick += (s1, arg1) =>
            {
                // The language code is the first two characters of the item title, lower-cased, so
                // a title starting with "En" yields "en"; every title must have at least two
                // characters or Substring throws.
                string language_symbol = arg1.Item.TitleFormatted.ToString().Substring(0, 2).ToLower();

                BranoNo.Configuration.Parametry.currentLanguageSymbol = language_symbol;
                LanguageTools.CurrentLocale = new Java.Util.Locale(language_symbol);
                // Saving before Recreate keeps the new symbol, since Recreate runs OnCreate again,
                // which reloads parameters from file and applies currentLanguageSymbol before
                // inflating the layout.
                SaveParameters();
                Recreate();
            };

            popupMenu.DismissEvent += (s2, arg2) =>
            {
            };

            popupMenu.Show();
            }
        #endregion

        #region new licences
        /// <summary>
        /// Reads the stored configuration into the static Parametry; on failure the message is
        /// shown as a toast and the screen continues with whatever Parametry then holds.
        /// </summary>
        private void LoadConfigurationParametersFromFile()
            {
            try
                {
                BranoNo.Configuration.Parametry.LoadParameters();
                }
            catch (Exception ex)
                {
                Toast.MakeText(this.ApplicationContext, ex.Message, ToastLength.Long).Show();
                }
            }

        #region check ckeckbox 
        /// <summary>
        /// pozwala na zaznaczenie tylko jednego checkboxa
        /// </summary>
        private void Par46_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
            {
            // Keeps at most one printer type enabled: checking Bluetooth clears TCP/IP and the
            // reverse, while unchecking either leaves both off. Example: TCP/IP on, user checks
            // Bluetooth; Par461_printer_bluetooth becomes true and the TCP/IP box is set false,
            // which raises this handler again, but par46_busy makes that nested call return, so
            // the configuration is updated and saved once.
            if (!par46_busy)
                {
                par46_busy = true;

                CheckBox tmp_cb = sender as CheckBox;

                if (tmp_cb != null && tmp_cb == par4_printer_bluetooth)
                    {
                    BranoNo.Configuration.Parametry.Par461_printer_bluetooth = par4_printer_bluetooth.Checked;

                    // The configuration flag, not the other box, decides whether the opposite
                    // printer must be cleared.
                    if (BranoNo.Configuration.Parametry.Par461_printer_tcpip)
                        {
                        par6_printer_tcpip.Checked = false;
                        BranoNo.Configuration.Parametry.Par461_printer_tcpip = par6_printer_tcpip.Checked;
                        }
                    }
                if (tmp_cb != null && tmp_cb == par6_printer_tcpip)
                    {
                    BranoNo.Configuration.Parametry.Par461_printer_tcpip = par6_printer_tcpip.Checked;

                    if (BranoNo.Configuration.Parametry.Par461_printer_bluetooth)
                        {
                        par4_printer_bluetooth.Checked = false;
                        BranoNo.Configuration.Parametry.Par461_printer_bluetooth = par4_printer_bluetooth.Checked;
                        }
                    }

                // Saves on every outer call, including a plain uncheck where no other box changed.
                SaveParameters();
                par46_busy = false;
                }
            }

        /// <summary>
        /// Makes the three unknown-barcode boxes act as a radio group. Click arrives after the box
        /// has toggled: a newly checked box unchecks the other two and saves, while tapping the box
        /// that was already checked unchecks it, so it is set back to checked without saving and
        /// the stored choice stays the same.
        /// </summary>
        private void Param_checkbox_3Option_Click(object sender, EventArgs e)
            {
            var tmp_cb = (CheckBox)sender;
            CheckBox[] cb_lst = new CheckBox[] { chkbUnknownBarcode_Yes, chkbUnknownBarcode_No, chkbUnknownBarcode_Ask };
            if (tmp_cb != null && tmp_cb.Checked)
                {
                if (tmp_cb == cb_lst[0])
                    {
                    cb_lst[1].Checked = false;
                    cb_lst[2].Checked = false;
                    }
                else if (tmp_cb == cb_lst[1])
                    {
                    cb_lst[0].Checked = false;
                    cb_lst[2].Checked = false;
                    }
                else if (tmp_cb == cb_lst[2])
                    {
                    cb_lst[0].Checked = false;
                    cb_lst[1].Checked = false;
                    }
                SaveParameters();
                }
            else if (tmp_cb != null && !tmp_cb.Checked)
                {
                // Re-checking here does not raise Click, so the handler is not entered again.
                tmp_cb.Checked = true;
                }
            }

        /// <summary>
        /// Same radio behaviour for the FTP mode boxes but without saving; the choice reaches the
        /// file only through SaveFtpOrSftpParametersOnExitActivity.
        /// </summary>
        private void Param_FtpSftp_checkbox_3Option_Click(object sender, EventArgs e)
            {
            var tmp_cb = (CheckBox)sender;
            CheckBox[] cb_lst = new CheckBox[] { ftpUseNo_checkbox, ftpUseFtp_checkbox, ftpUseSftp_checkbox };
            if (tmp_cb != null && tmp_cb.Checked)
                {
                if (tmp_cb == cb_lst[0])
                    {
                    cb_lst[1].Checked = false;
                    cb_lst[2].Checked = false;
                    }
                else if (tmp_cb == cb_lst[1])
                    {
                    cb_lst[0].Checked = false;
                    cb_lst[2].Checked = false;
                    }
                else if (tmp_cb == cb_lst[2])
                    {
                    cb_lst[0].Checked = false;
                    cb_lst[1].Checked = false;
                    }
                }
            else if (tmp_cb != null && !tmp_cb.Checked)
                {
                tmp_cb.Checked = true;
                }
            }

        #endregion


        /// <summary>
        /// Shared by all plain checkboxes: any change writes the whole parameter set rather than
        /// just the toggled value.
        /// </summary>
        private void Param_checkbox_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
            {
            SaveParameters();
            }

        /// <summary>
        /// Shared by all text fields; each character typed or deleted rewrites the configuration
        /// and shows a toast.
        /// </summary>
        private void Param_EditText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
            {
            SaveParameters();
            }

        #region nowa procedura
        /// <summary>
        /// Reloads configuration from file so Par0_key is the stored key and hands that key to the
        /// vault. With internet access it pulls the default license set, then extra module codes
        /// chosen by DistributionBy; each await overwrites message, so the toast reports only the
        /// last call's result. Without internet only an error toast appears, and in both cases the
        /// labels are rebuilt from the local vault.
        /// </summary>
        private async void _btnSaveLicense_Click(object sender, EventArgs e)
            {
            Toast.MakeText(this, GetString(Resource.String.strLicencjeDownload), ToastLength.Short).Show();

            LoadConfigurationParametersFromFile();
            BasicLicenseVault.UpdateCustomerApiKey(Configuration.Parametry.Par0_key);
            InternalMessageEnum message = InternalMessageEnum.UnKnown;

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {

                message = await BasicLicenseVault.ReadRemoteLicensesToVault();

                // ByPridatro adds drukwyp and druk, ByDranovio adds wer, druk, zdj and drukwyp,
                // and any other distribution uses only the default call above; these codes match
                // the JmiModuleDictionary member names used for the validity labels.
                switch (BranoNo.Configuration.ParametryGlobal.DistributionBy)
                    {
                    case Configuration.Parametry.Par512_DistributionBy_Enum.ByPridatro:
                        {
                        message = await BasicLicenseVault.ReadRemoteLicensesToVault("drukwyp");
                        message = await BasicLicenseVault.ReadRemoteLicensesToVault("druk");
                        break;
                        }
                    case Configuration.Parametry.Par512_DistributionBy_Enum.ByDranovio:
                        {
                        message = await BasicLicenseVault.ReadRemoteLicensesToVault("wer");
                        message = await BasicLicenseVault.ReadRemoteLicensesToVault("druk");
                        message = await BasicLicenseVault.ReadRemoteLicensesToVault("zdj");
                        message = await BasicLicenseVault.ReadRemoteLicensesToVault("drukwyp");
                        break;
                        }
                    default:
                        {
                        break;
                        }
                    };

                Toast.MakeText(this, LicenseIntegratorForJRetail.MessageConverter(message, this), ToastLength.Long).Show();
                }
            else
                {
                Toast.MakeText(this, GetString(Resource.String.err_msg_NetworkConnectionErr), ToastLength.Long).Show();
                }

            // Runs whether or not the download happened, so the screen always reflects the vault
            // after the button is pressed.
            LicenseReadLocalFileAndShowOnActivity();
            }
        #endregion
        #region license erase
        /// <summary>
        /// Asks for confirmation before removing every license from the local vault; No or
        /// dismissing the dialog changes nothing.
        /// </summary>
        private void EraseLocalLicenses(object sender, EventArgs e)
            {
            AlertDialog.Builder alert = new AlertDialog.Builder(this);
            alert.SetTitle(GetString(Resource.String.strAlert));
            alert.SetMessage(GetString(Resource.String.strUsunLicenceWarrning));
            alert.SetCancelable(true);

            alert.SetPositiveButton(GetString(Resource.String.strYes), async (o, args) =>
            {
                // After clearing the vault, SetFullDemoMode switches the configuration to demo
                // before the screen is refreshed from the cleared vault.
                BasicLicenseVault.ClearVault();
                BranoNo.Configuration.Parametry.SetFullDemoMode();
                LicenseReadLocalFileAndShowOnActivity();
                // The reset is needed because LicenseValidityInfoLabelUpdate writes only the
                // labels of modules the vault still lists, so removed modules would otherwise keep
                // their old text.
                LicenseValidityInfoLabelReset();
            });

            alert.SetNeutralButton(GetString(Resource.String.strNo), (s, args) =>
            {
                return;
            });

            Dialog x = alert.Create();
            x.Show();
            }

        /// <summary>
        /// Scans a license QR code and adds its text to the vault through
        /// LicenseIntegratorForJRetail, then refreshes the license widgets.
        /// </summary>
        private async void ReadLicenseFromQrCode(object sender, EventArgs e)
            {
            string licence_from_qr = string.Empty;
            try
                {
#pragma warning disable 
                // The ZXing scanner is initialized with the application before a scanner instance
                // is created and awaited.
                MobileBarcodeScanner.Initialize(Application);
                var scanner = new MobileBarcodeScanner();
                var result = await scanner.Scan();

                // When no result comes back nothing is added, but the labels are still refreshed
                // below.
                if (result != null)
                    {
                    licence_from_qr = result.ToString();
                    // TryAddLicense reports problems through its message, which is shown only when
                    // it is not blank.
                    IResult<bool> add_result = LicenseIntegratorForJRetail.TryAddLicense(licence_from_qr, this);
                    if (!string.IsNullOrWhiteSpace(add_result.Message))
                        {
                        Toast.MakeText(this.ApplicationContext, add_result.Message, ToastLength.Long).Show();
                        }
                    }
                LicenseReadLocalFileAndShowOnActivity();
                }
            catch (Exception ex)
                {

                // Any failure while scanning or adding shows the generic "license not added"
                // toast; the exception details are not displayed.
                MakeToastLicenseNotAdded(ex);
                }
            }

        /// <summary>
        /// Shows one fixed localized message for failures in both the QR and the file license
        /// paths.
        /// </summary>
        private void MakeToastLicenseNotAdded(Exception ex)
            {
            Toast.MakeText(this.ApplicationContext, GetString(Resource.String.errLicenseNotAdded), ToastLength.Long).Show();
            }

        /// <summary>
        /// Reads a picked file as UTF-8 text and tries every line that looks like a license,
        /// collecting the resulting messages into one toast.
        /// </summary>
        private async void ReadlicenseFromDownloadedFile(object sender, EventArgs e)
            {
            try
                {
                // Any exception from the picker or while reading its data ends in
                // MakeToastLicenseNotAdded.
                var fileData = await CrossFilePicker.Current.PickFile();
                var license = Encoding.UTF8.GetString(fileData.DataArray);
                // Splits on the platform newline; blank lines are skipped in the loop below.
                List<string> lines = license.Split(System.Environment.NewLine).ToList();
                string mess = string.Empty;

                // A license line starts with // and ends with ==, tested after trimming. Example:
                // "  //abc==  " matches, while "abc==" and "//abc=" do not.
                Regex stringPattern = new Regex(@"^//.*==$");

                // Stays true until at least one line matches, and when still true after the loop
                // the not-found message is appended. Each matching line is passed to TryAddLicense
                // as read, without the trim used for matching.
                bool any_license = true;
                foreach (var item in lines.Where(x => !string.IsNullOrWhiteSpace(x)))
                    {
                    if (stringPattern.IsMatch(item.Trim()))
                        {
                        IResult<bool> add_result = LicenseIntegratorForJRetail.TryAddLicense(item, this);
                        if (!string.IsNullOrWhiteSpace(add_result.Message))
                            {
                            mess = mess + add_result.Message + System.Environment.NewLine;
                            }

                        any_license = false;
                        }
                    }

                if (any_license)
                    {
                    mess += GetString(Resource.String.err_msg_licence_not_found_in_file);
                    }

                // One toast carries every TryAddLicense message, one per line, plus the not-found
                // text when no line matched.
                Toast.MakeText(this.ApplicationContext, mess, ToastLength.Long).Show();

                LicenseReadLocalFileAndShowOnActivity();
                }
            catch (Exception ex)
                {

                MakeToastLicenseNotAdded(ex);
                }
            }




        /// <summary>
        /// Central refresh after any license change: lists active modules from the vault, lets
        /// LicenseIntegratorForJRetail turn them into configuration flags, then mirrors those flags
        /// onto the demo checkboxes and the validity labels. When any step throws, its message is
        /// shown, the later steps are skipped and false is returned.
        /// </summary>
        private bool LicenseReadLocalFileAndShowOnActivity()
            {
            try
                {

                var DbLicences = BasicLicenseVault.ListActiveModules();
                LicenseIntegratorForJRetail.SetParametersInApplicationConfig(DbLicences);
                LicenseCheckboxStateSet();
                LicenseValidityInfoLabelUpdate();
                }
            catch (Exception e)
                {
                Toast.MakeText(this, e.Message.ToString(), ToastLength.Short).Show();
                return false;
                }




            return true;

            }

        /// <summary>
        /// Writes one validity label per active module whose ModuleCode equals a
        /// JmiModuleDictionary member name; modules with other codes are ignored, and labels of
        /// modules not listed keep their current text.
        /// </summary>
        private void LicenseValidityInfoLabelUpdate()
            {
            foreach (var module in BasicLicenseVault.ListActiveModules())
                {

                if (module.ModuleCode == LicenseIntegratorForJRetail.JmiModuleDictionary.dok.ToString())
                    _lblTypLicencjaDokumenty.Text = licenseOptionsSwitch();

                if (module.ModuleCode == LicenseIntegratorForJRetail.JmiModuleDictionary.wer.ToString())
                    _lblTypLicencjaWeryfikacjaProduktow.Text = licenseOptionsSwitch();

                if (module.ModuleCode == LicenseIntegratorForJRetail.JmiModuleDictionary.druk.ToString())
                    _lblTypLicencjaDrukowanie.Text = licenseOptionsSwitch();

                if (module.ModuleCode == LicenseIntegratorForJRetail.JmiModuleDictionary.drukwyp.ToString())
                    _lblTypLicencjaDrukowanieWyprzedazy.Text = licenseOptionsSwitch();

                if (module.ModuleCode == LicenseIntegratorForJRetail.JmiModuleDictionary.zdj.ToString())
                    _lblTypLicencjaZdjecia.Text = licenseOptionsSwitch();

                // Local function that reads the current loop module. Continuous and Automatic add
                // "!" once ValidUntil is no longer after now and show "-" when there is no date;
                // Demo, Subscription and Lifetime show the date without checking it. Example:
                // Continuous ending on a past date gives "CON ! " plus that date as dd-MM-yyyy,
                // while Demo with a null ValidUntil gives "DMO " with nothing after it.
                string licenseOptionsSwitch()
                    {
                    string zwracany_text = "-";
                    switch (module.EnumeratedLicenseType)
                        {
                        case LicenseType.Continuous:
                            {
                            if (module.ValidUntil != null)
                                {
                                // Compared with local time; a ValidUntil equal to now already
                                // counts as expired.
                                if (module.ValidUntil > DateTime.Now)
                                    zwracany_text = "CON " + module.ValidUntil?.ToString("dd-MM-yyyy");
                                else
                                    zwracany_text = "CON ! " + module.ValidUntil?.ToString("dd-MM-yyyy");
                                }
                            else
                                zwracany_text = "CON -";
                            break;
                            }

                        case LicenseType.Demo:
                            {
                            zwracany_text = "DMO " + module.ValidUntil?.ToString("dd-MM-yyyy");
                            break;
                            }
                        case LicenseType.Subscription:
                            {
                            zwracany_text = "SUB " + module.ValidUntil?.ToString("dd-MM-yyyy");
                            break;
                            }
                        case LicenseType.Lifetime:
                            {
                            zwracany_text = "LTS " + module.ValidUntil?.ToString("dd-MM-yyyy");
                            break;
                            }
                        case LicenseType.Automatic:
                            {
                            if (module.ValidUntil != null)
                                {
                                if (module.ValidUntil > DateTime.Now)
                                    zwracany_text = "AUT " + module.ValidUntil?.ToString("dd-MM-yyyy");
                                else
                                    zwracany_text = "AUT ! " + module.ValidUntil?.ToString("dd-MM-yyyy");
                                }
                            else
                                zwracany_text = "AUT -";
                            break;
                            }
                        default:
                            {
                            // Any license type not listed above shows "-", the same as the
                            // starting value.
                            zwracany_text = "-";
                            break;
                            }
                        }

                    return zwracany_text;
                    }
                }
            }

        /// <summary>
        /// Sets every validity label back to "-", used after the vault is cleared.
        /// </summary>
        private void LicenseValidityInfoLabelReset()
            {
            _lblTypLicencjaDokumenty.Text = "-";
            _lblTypLicencjaWeryfikacjaProduktow.Text = "-";
            _lblTypLicencjaDrukowanie.Text = "-";
            _lblTypLicencjaDrukowanieWyprzedazy.Text = "-";
            _lblTypLicencjaZdjecia.Text = "-";
            }

        /// <summary>
        /// Each checkbox shows the inverse of its demo flag: checked means the module is not in
        /// demo mode.
        /// </summary>
        private void LicenseCheckboxStateSet()
            {
            par0_demo_dokumenty.Checked = !BranoNo.Configuration.Parametry.Par0_demo1_dokumenty;
            par0_demo_weryfikacja.Checked = !BranoNo.Configuration.Parametry.Par0_demo1_weryfikacja;
            par0_demo_drukowanie.Checked = !BranoNo.Configuration.Parametry.Par0_demo1_drukowanie;
            par0_demo_drukowanieWyprzedazy.Checked = !BranoNo.Configuration.Parametry.Par0_demo1_drukowanie_wyprzedazy;
            par0_demo_zdjecia.Checked = !BranoNo.Configuration.Parametry.Par0_demo1_zdjecia;
            }
        #endregion

        #region update
        /// <summary>
        /// Fetches the version text at my_website with a 10 second timeout and compares it,
        /// trimmed, with the installed version string; equal strings end with an informational
        /// message. Any other value, higher or lower, opens a dialog offering the download, and the
        /// Yes handler reuses the same HttpClient for the APK.
        /// </summary>
        private async void HTTP_Update(string my_website)
            {
            try
                {
                var handler = new HttpClientHandler();

                HttpClient webClient = new HttpClient(handler);
                webClient.Timeout = TimeSpan.FromSeconds(10);

                var request = new HttpRequestMessage(HttpMethod.Get, my_website);
                HttpResponseMessage response = await webClient.SendAsync(request);
                // A non-success status code throws here and ends in the outer catch, which shows
                // only the exception message.
                response.EnsureSuccessStatusCode();

                // Trimming drops a trailing newline from the server file so an equal version
                // compares as equal.
                string result = (await response.Content.ReadAsStringAsync()).Trim(); // pobieram zawartość wersja.txt z serwera
                
                if (result == BranoNo.Configuration.Parametry.Par0_JMI_wersja_programu)
                    {
                    localMessage.ShowMessage(GetString(Resource.String.strBrakAktualizacjiZainstalowanaAktualnaWersja) + ": " + result, false);
                    return;
                    }

                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                alert.SetTitle(GetString(Resource.String.strAlert));
                alert.SetMessage(GetString(Resource.String.strAplikacjaWersja) + ": " + BranoNo.Configuration.Parametry.Par0_JMI_wersja_programu + "\r\n" + GetString(Resource.String.strDostepnaWersja) + ": " + result + " ?");
                // Not cancelable, so the user must answer Yes or No.
                alert.SetCancelable(false);

                alert.SetPositiveButton(GetString(Resource.String.strYes), async (sender, args) =>
                {
                    txtUpdateKomentarz.Text = GetString(Resource.String.strPobieraniePliku);
                    string new_file = "";

                    try
                        {
                        // The file name is AppName with spaces turned into underscores, then "_",
                        // the fetched version and ".apk"; for AppName "My App" and version "2.1"
                        // it becomes My_App_2.1.apk.
                        string apk_file_name = BranoNo.Configuration.ParametryGlobal.AppName.Replace(" ", "_") + "_" + result + ".apk";
                        new_file = "/storage/emulated/0/Download/" + apk_file_name; // ostateczny plik instalacyjny
                        // Rejects a name that would not stay a plain file name, such as a version
                        // text carrying a path separator or an invalid character, before anything
                        // is deleted or written.
                        if (System.IO.Path.GetFileName(new_file) != apk_file_name || apk_file_name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
                            throw new InvalidOperationException("Invalid file name: " + apk_file_name);

                        par0_update_file = Android.Net.Uri.Parse(new_file);
                        // An existing file with that name is deleted first because
                        // FileMode.CreateNew below throws when the file exists.
                        if (System.IO.File.Exists(new_file)) System.IO.File.Delete(new_file);
                        RunOnUiThread(() => { txtUpdateKomentarz.Text = GetString(Resource.String.strPobieranieWykonywane); });

                        // The APK URL replaces "wersja.txt" in the check URL with the app name and
                        // ".apk", without the version; only the local file name carries the
                        // version.
                        string my_apk = my_website.Replace("wersja.txt", BranoNo.Configuration.ParametryGlobal.AppName.Replace(" ", "_") + ".apk");

                        // The using declarations dispose the network stream and the file when this
                        // try block ends, after the status texts have been posted.
                        using var stream = await webClient.GetStreamAsync(my_apk);
                        using var fs = new System.IO.FileStream(new_file, System.IO.FileMode.CreateNew);
                        await stream.CopyToAsync(fs);

                        RunOnUiThread(() => { txtUpdateKomentarz.Text = GetString(Resource.String.strPobieranieGotowe) + ". " + new_file.Replace("/storage/emulated/0/Download/", ""); });
                        // Changing the button text switches UpdateCheck to its install branch on
                        // the next tap.
                        RunOnUiThread(() => { btnUpdateJMI.Text = GetString(Resource.String.strAplikacjaInstalacja); });

                        par0_update_file = Android.Net.Uri.Parse(new_file);
                        // This path is what OpenApk receives when the install text is tapped.
                        par0_update_file_string = new_file;
                        }
                    catch (Exception exx)
                        {
                        // The error is shown with the package name, exception type, message and
                        // stack trace, both as a message and in the status label.
                        String err_cod = Configuration.ParametryGlobal.PackageName + "-HTTP_Update-" + exx.GetType().FullName + ":" + exx.Message + "::" + exx.StackTrace; localMessage.ShowMessage(err_cod, false);

                        txtUpdateKomentarz.Text = "Update erreo :" + err_cod;
                        }
                });

                alert.SetNeutralButton(GetString(Resource.String.strNo), (sender, args) =>
                {
                    return;
                });

                Dialog x = alert.Create();
                x.Show();

                }
            catch (Exception ex)
                {
                // Failures before the dialog, such as a timeout or a bad status, end here with
                // only the exception message.
                localMessage.ShowMessage(ex.Message, false);
                }

            }

        /// <summary>
        /// The button text is the state: the check text starts HTTP_Update when internet is
        /// available, the install text set after a download opens the saved APK, and any other text
        /// does nothing. A Recreate, for example after a language change, resets the text to the
        /// check caption, so installing then needs a fresh download.
        /// </summary>
        private void UpdateCheck()
            {
            string my_website = BranoNo.Configuration.ParametryGlobal.WebSiteToCheckVersion;
            if (btnUpdateJMI.Text == GetString(Resource.String.strAppUpdateSprawdz))
                {

                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                    HTTP_Update(my_website);
                    }
                else
                    {
                    Toast.MakeText(this, GetString(Resource.String.err_msg_NetworkConnectionErr), ToastLength.Long).Show();
                    }

                }
            else
            if (btnUpdateJMI.Text == GetString(Resource.String.strAplikacjaInstalacja))
                {
                OpenApk(par0_update_file_string);
                }

            }
        [Obsolete]
        public void OpenApk(string filepath)
            {
            // Hands the downloaded APK to the system installer. From Android N a content URI from
            // FileProvider with the UpdateProvider authority is used, with read permission granted
            // through the intent; older versions receive a plain file URI. NewTask is set because
            // the intent is started from the application context rather than from this activity.
            var extra = new Java.IO.File(filepath);

            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.N)
                {
                Android.Net.Uri photoURI = FileProvider.GetUriForFile(ApplicationContext,
                                                       BranoNo.Configuration.ParametryGlobal.UpdateProvider,
                                                        extra);

                Intent intent = new Intent(Intent.ActionInstallPackage);

                intent.SetDataAndType(photoURI, "application/vnd.android.package-archive");

                intent.AddFlags(ActivityFlags.NewTask);
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);

                ApplicationContext.StartActivity(intent);
                }
            else
                {
                var intent = new Intent(Intent.ActionView);
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission);
                intent.SetDataAndType(Android.Net.Uri.FromFile(extra), "application/vnd.android.package-archive");
                ApplicationContext.StartActivity(intent);
                }
            }

        /// <summary>
        /// ftp
        /// </summary>
        private async void ReadFtpParametersFromQrCode(object sender, EventArgs e)
            {
            // Scans a QR code and loads its text into the FTP form through
            // LoadFtpOrSftpParametersOnActivity in QR mode; nothing is written to the file until
            // the back button is used, and when no result comes back the form is left as it was.
            try
                {
#pragma warning disable 
                MobileBarcodeScanner.Initialize(Application);
                var scanner = new MobileBarcodeScanner();
                var result = await scanner.Scan();

                if (result != null)
                    {
                    try
                        {
                        LoadFtpOrSftpParametersOnActivity(true, result.ToString());
                        }
                    catch (Exception ex)
                        {
                        // Shows the error together with the scanned text.
                        localMessage.ShowMessage(ex.Message + "\r\n" + result.ToString(), true);
                        }
                    }
                }
            catch (Exception ex)
                {
                // Scanner failures are shown through the activity's message helper, with an empty
                // text when the exception has no message.
                localMessage.ShowMessage(ex.Message ?? "", true);
                }
            }
        #endregion

        #endregion
        }
    }
