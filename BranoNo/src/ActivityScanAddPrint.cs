/*
 * Runs a barcode-to-label printing screen. A code is typed, sent with Enter by a hardware scanner,
 * or read by the ZXing camera scanner, and is then looked up in the local SQLite data for the
 * current document. The user confirms a quantity, and Print fills the @...@ placeholders of a ZPL
 * template with the product's fields and sends the result to a Bluetooth or TCP/IP printer.
 * Templates are Table1Info rows imported from .prn files in the device's Download/Jretail folder,
 * which the menu or a timed FTP/SFTP sync can refresh. Czytaj_label loads the active template into
 * Par_local_zpl. LoadKodInfo fills listItems, which Print reads back, and uses kod_szukany and
 * kod_zapisany to choose between opening the quantity step and returning to scanning.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Text;
using BranoNo.Configuration;
using BranoNo.Services.LocalDB;
using BranoNo.Utilities;
using System;
using System.Threading.Tasks;
using ZXing.Mobile;
using ZXing;
using System.Collections.Generic;
using JWeightBarcode;
using System.Linq;
using Android.Graphics;
using Android.Text;
using BranoNo.DataStructures;
using Android.Content.Res;
using System.Net.Sockets;
using Android.Bluetooth;
using Android.Views.InputMethods;
using BranoNo.Services.OnLine;
using System.IO;
using System.Globalization;
using Android.Content.PM;

namespace BranoNo
{

    [Activity(Label = "Wydruki", LaunchMode = Android.Content.PM.LaunchMode.SingleTop,
        ScreenOrientation = ScreenOrientation.Portrait, Theme = "@android:style/Theme.DeviceDefault.Light.NoActionBar.Fullscreen")]
    public class ActivityScanAddPrint : Activity
    {
        /// <summary>
        /// Tag string built from the class name; nothing in this class reads it.
        /// </summary>
        private readonly string LOGTAG = typeof(ActivityScanAddPrint).Name;
        private ScrollView activityScrollView;
        /// <summary>
        /// Created by JWeightBarcode_SetFormats, which also fills weighterCodeDefintionList from
        /// the format lines stored in the database; CodeBuilder uses that list whenever a weight
        /// code is parsed.
        /// </summary>
        private IWeighterCodeDefintionService weighterCodeDefintionService;
        private static string SCAN = "com.google.zxing.client.android";
        private List<IWeighterCodeDefintion> weighterCodeDefintionList;
        /// <summary>
        /// Stays false until JWeightBarcode_SetFormats loads the weight-code formats without an
        /// exception; LoadMenu enables the weight-label menu entry from this value.
        /// </summary>
        protected bool weighterCodeIsEnabled = false;
        /// <summary>
        /// Result of the last weight-code parse, written by JWeightBarcode_SetBarcodeInUse and
        /// JWeightBarcode_SetBarcodeInUseWeight. LoadKodInfo reads it to decide whether to open the
        /// weight/price dialog, and Print and ObliczCeneZaJednostkeZwykleDrukowanie read it to fill
        /// weight and price fields.
        /// </summary>
        private BarcodeInUse barcodeInUse;
        protected ProductSale productSale;
        protected LabelsService labelsService;
        /// <summary>
        /// Streams of the Bluetooth socket, assigned for the duration of one PrintProduct_Bluetooth
        /// call: the label is written to the output stream and a short reply is awaited on the
        /// input stream.
        /// </summary>
        Stream Par_46_outputstream;
        Stream Par_46_inputstream;
        /// <summary>
        /// Code currently shown and waiting for print or cancel. LoadKodInfo sets it at the end of
        /// every successful run, and the print and cancel paths move it into kod_zapisany and empty
        /// it.
        /// </summary>
        private string kod_szukany = "";
        /// <summary>
        /// While this is non-empty, LoadKodInfo shows the product list but resets the screen to
        /// scanning instead of opening the quantity step, and that reset branch empties it again.
        /// Print, cancel and the demo limit use it to return to scanning while still listing the
        /// last code.
        /// </summary>
        private string kod_zapisany = "";
        // controls
        Android.Widget.Button btnSearch;
        ImageButton btnBack, btnSkaner, btnMenu, btnDocPos, btnAfterRead, btnPrint, btnCancel;
        private TextView txtLabelInfo;
        Button btnKey1, btnKey2, btnKey3, btnKey4, btnKey5, btnKey6, btnKey7, btnKey8, btnKey9, btnKey0, btnKeyprzecinek, btnKeyminus, btnKeycofnij;
        /// <summary>
        /// Set by an Enter in the code field; TxtIlosc_KeyPress then ignores the next Enter in the
        /// quantity field once and clears the flag, so that Enter does not also trigger a print.
        /// </summary>
        bool enter_po_odczycie = false;
        bool jest_massage = false;
        bool inputDialogIsShow;//czy okno do wprowodzenia masy jest wyswietlane
        System.Timers.Timer t, t_print;
        /// <summary>
        /// The four counters are zeroed by every LoadKodInfo call. iloscSpisano and
        /// iloscSpisanoGrupa are the bases that the quantity preview adds the typed amount to.
        /// </summary>
        float iloscSpisano = 0;
        float iloscZadano = 0;
        float iloscSpisanoGrupa = 0;
        int iloscPozNaDokumencie = 0;
        Button btnSavePos;
        TableRow tblrowIlosc, tblrowBedzie;
        TableLayout tblrowsKeyboard;
        EditText txtIlosc;
        TextView txtBedzie, txtBedzieGrupa, _lblPozIloscOpis, _lblPozIloscOpis2, _lblPrintModeDescription, txtKomunikat, txtapp_info;
        RelativeLayout relativeLayout_menu;
        TextView txtView_txt_FileDateValue;
        /// <summary>
        /// Printer connection settings copied from Parametry in OnCreate. Par_local_zpl and its two
        /// alternatives are set by Czytaj_label and read by Print.
        /// </summary>
        private string Par_local_461_printer_bluetooth_name = "", Par_local_461_printer_tcpip_name = "", Par_local_461_printer_tcpip_port = "",
            Par_local_zpl = "", Par_local_zpl_alternative = "", Par_local_zpl_alternativeSecond = "", Par_local_status_wydruku = "";
        /// <summary>
        /// Decimal separator of the current culture (ok) and the other one (nook); SprawdzPrzecinek
        /// sets both. Input is parsed after replacing nook with ok.
        /// </summary>
        private string Par_przecinek_ok_char = ".", Par_przecinek_nook_char = ",";
        System.Timers.Timer timer_ftp_synch;
        /// <summary>
        /// Suffix such as ",PRN(2)" set after a label sync and appended to the up-to-date message
        /// of the product-file sync.
        /// </summary>
        string txtView_txt_FileDateValue_LabelsInfo = "";
        /// <summary>
        /// Written from GetFtpCanCheckNow at the start of each sync method; the methods check the
        /// returned value right away.
        /// </summary>
        bool ftpNowCanCheck = true;
        bool cameraSkanerInUse = false; // określa czy kod czytany jest ze skanera bezpośrednio czy z aparatu
        /// <summary>
        /// FTP/SFTP settings read by LoadFtpOrSftpSettings; null when no settings file could be
        /// read, which leaves the sync timer stopped and the FTP menu entries hidden.
        /// </summary>
        private TorteRel? ftpOrSftp_Settings_local = null;

        ListView lv;
        ListView lv_docinfo;
        /// <summary>
        /// Rows of the last LoadKodInfo lookup. Print takes the product code and unit-price inputs
        /// from the first row.
        /// </summary>
        protected IList<Table_ReadCodeInfoSimple> listItems;
        IList<DocTable1> listDocInfoItems;
        bool Par_local_pokazywac_imager, Par_local_demo, Par_local_461_printer_bluetooth, Par_local_461_printer_tcpip;

        EditText txtOdczytanyKod;
        BranoNo.Utilities.Message localMessage;

        // The sale screen (ActivityScanAddPrintSale) sets its own licence, templates and list row.
        protected virtual bool DemoLicence => Parametry.Par0_demo1_drukowanie;
        protected virtual int LabelInUse { get => Parametry.Par55_LabelInUse; set => Parametry.Par55_LabelInUse = value; }
        protected virtual string LabelBaseName => Parametry.Par461_base_par_label1;
        protected virtual List<(string, string)> LabelsInBase() => labelsService.GetLabelsInBase();
        protected virtual BaseAdapter NewAdapter(IList<Table_ReadCodeInfoSimple> items) => new SQLiteBaseAdapter_ReadCodeInfoSimple(this, items, false);
        /// <summary>
        /// The default implementation returns the built-in template unchanged.
        /// </summary>
        protected virtual string DefaultLabel(string shelfDefault) => shelfDefault;

        protected override void OnCreate(Bundle bundle)
        {
            // SetContentView must run before SetUpActivityElements, whose FindViewById calls need
            // the inflated layout.
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.ScanAddPrint);

            // create our objects
            localMessage = new BranoNo.Utilities.Message(this);
            // set controls
            SetUpActivityElements();

            // Enter in the code field acts as the read button (see TxtOdczytanyKod_KeyPress); a
            // tap forces the soft keyboard open.
            txtOdczytanyKod.KeyPress += TxtOdczytanyKod_KeyPress;
            txtOdczytanyKod.Click += (e, i) => { ShowKeyboard(txtOdczytanyKod); };

            txtIlosc.KeyPress += TxtIlosc_KeyPress;

            // Live preview of the total after this entry: the typed quantity is added to
            // iloscSpisano and iloscSpisanoGrupa. For example, with iloscSpisano 2 and "3" typed,
            // txtBedzie shows 5. Text that does not parse, such as "" or "-", shows "?".
            // LoadKodInfo zeroes both bases, so on this screen the preview normally equals the
            // typed quantity.
            txtIlosc.TextChanged += new EventHandler<Android.Text.TextChangedEventArgs>(delegate (object sender, Android.Text.TextChangedEventArgs e)
            {

                float bedzie = 0;
                float bedzie_grupa = 0;
                try
                {
                    // The other separator is swapped for the culture's one first, so float.Parse
                    // accepts both "1.5" and "1,5" in any culture.
                    float ilosc = float.Parse(txtIlosc.Text.Replace(Par_przecinek_nook_char, Par_przecinek_ok_char));
                    bedzie = iloscSpisano + ilosc;
                    txtBedzie.Text = bedzie.ToString();

                }
                catch
                {
                    txtBedzie.Text = "?";
                }

                // grupowanie
                try
                {
                    float ilosc = float.Parse(txtIlosc.Text.Replace(Par_przecinek_nook_char, Par_przecinek_ok_char));
                    bedzie_grupa = iloscSpisanoGrupa + ilosc;
                    txtBedzieGrupa.Text = bedzie_grupa.ToString();

                }
                catch
                {
                    txtBedzieGrupa.Text = "?";
                }

            });
            // rob co trzeba na page
            Par_local_pokazywac_imager = Parametry.Par0_pokazywac_scan_from_imager;
            // Read through the virtual DemoLicence, so a subclass can use a different licence
            // flag; DemoPrzekroczonaIlosc counts reads only while this flag is set.
            Par_local_demo = DemoLicence;
            Par_local_461_printer_bluetooth = Parametry.Par461_printer_bluetooth;
            Par_local_461_printer_bluetooth_name = Parametry.Par461_printer_bluetooth_name;
            Par_local_461_printer_tcpip = Parametry.Par461_printer_tcpip;
            Par_local_461_printer_tcpip_name = Parametry.Par461_printer_tcpip_name;
            Par_local_461_printer_tcpip_port = Parametry.Par461_printer_tcpip_port;
            Par_local_pokazywac_imager = Parametry.Par0_pokazywac_scan_from_imager;

            // screen parameters
            if (Par_local_demo)
            {
                // In demo mode the title gets the demo version text and a demo message is shown at
                // start.
                txtapp_info.Text = GetString(Resource.String.app_tytul) + " - " + GetString(Resource.String.app_name) + " " + Parametry.DistributionChangeDEMO(GetString(Resource.String.app_info_version));
                localMessage.ShowMessage(Parametry.DistributionChangeDEMO(GetString(Resource.String.app_info_demo)));
            }
            if (Par_local_pokazywac_imager)
            {
                // The ZXing scanner is initialised only when the camera-scan button is enabled;
                // RunSkanerAsync needs this before it can scan.
                ZXing.Mobile.MobileBarcodeScanner.Initialize(this.Application);
                btnSkaner.Visibility = ViewStates.Visible;
            }
            else
            {
                btnSkaner.Visibility = ViewStates.Invisible;
            }
            // Applies the same visibility rule again through the shared helper that LoadKodInfo
            // also uses.
            ShowImagerButtonReader(true);
            btnBack.Click += delegate
            {
                // Stops the FTP timer so it no longer fires after the screen closes.
                this.timer_ftp_synch.Stop();
                Finish();
            };

            // Handles a read: the code in the field is looked up and, if found, the quantity step
            // opens. Hardware-scanner Enter and OnBackPressed reach this through CallOnClick.
            btnAfterRead.Click += delegate
            {
                // 2. odczyt etykiety

                //Ukrywam klawiaturę dotykową
                HideKeyboard(txtOdczytanyKod);

                // ignorowanie pustego kodu
                if (txtOdczytanyKod.Text != "" && !DemoPrzekroczonaIlosc())
                {
                    LoadKodInfo(txtOdczytanyKod.Text, GetString(Resource.String.app_info_odczytanykod), false, -1);
                    View item = lv.Adapter.GetView(0, null, null);
                    item.SetBackgroundColor(Color.Red);

                }
                else if (txtOdczytanyKod.Text != "")
                {
                    // Over the demo limit, the code is kept in kod_zapisany and LoadKodInfo runs
                    // with an empty code, so the screen resets to scanning and only shows the demo
                    // message.
                    kod_zapisany = txtOdczytanyKod.Text;
                    kod_szukany = "";
                    localMessage.ShowMessage(Parametry.DistributionChangeDEMO(GetString(Resource.String.app_info_demo)) + "\n" + GetString(Resource.String.app_info_odczytkodu) + ": " + kod_zapisany);
                    LoadKodInfo("", Parametry.DistributionChangeDEMO(GetString(Resource.String.app_info_demo)), false, -1);
                }

            };

            // Cancel during the quantity step: moving the code into kod_zapisany makes LoadKodInfo
            // list the product again but reset the screen to scanning. With no pending code,
            // nothing happens.
            btnCancel.Click += delegate
            {
                if (kod_szukany != "")
                {
                    kod_zapisany = kod_szukany;
                    kod_szukany = "";
                    LoadKodInfo(kod_zapisany, GetString(Resource.String.app_info_przywrocodcz), false, -1);
                }

            };

            // The menu is rebuilt on every tap, so label lists and check marks reflect the current
            // database and parameters.
            btnMenu.Click += delegate
            {
                LoadMenu();
            };

            btnSkaner.Click += delegate
            {
                RunSkanerAsync();
            };

            btnPrint.Click += delegate
            {
                Print();
            };
            // keyboard

            btnKey0.Click += BtnKeyNumeric_Click;
            btnKey1.Click += BtnKeyNumeric_Click;
            btnKey2.Click += BtnKeyNumeric_Click;
            btnKey3.Click += BtnKeyNumeric_Click;
            btnKey4.Click += BtnKeyNumeric_Click;
            btnKey5.Click += BtnKeyNumeric_Click;
            btnKey6.Click += BtnKeyNumeric_Click;
            btnKey7.Click += BtnKeyNumeric_Click;
            btnKey8.Click += BtnKeyNumeric_Click;
            btnKey9.Click += BtnKeyNumeric_Click;
            btnKeyprzecinek.Click += BtnKeyNumeric_Click;
            btnKeycofnij.Click += BtnKeyNumeric_Click;
            btnKeyminus.Click += BtnKeyNumeric_Click;


            // Must run before any input is parsed, because the separators it sets are used by the
            // quantity preview, Print and the weight dialog.
            SprawdzPrzecinek();

            // załadowanie opisu etykiety
            Czytaj_label_Z_Pliku();
            labelsService = new LabelsService(this, 6);
            Czytaj_label();
            Czytaj_Data_Importu();
            // wyswietlanie informacji o odczycie z kodu
            LoadKodInfo(txtOdczytanyKod.Text, GetString(Resource.String.app_info_odczytkoduok), false, -1);
            // timer do sprawdzania pliku ftp
            LoadFtpOrSftpSettings();
            // The sync timer repeats at Parametry.FtpSynchTimerInMs. It is started only when
            // settings were loaded, a transfer mode is set, automatic sync is on, and FtpLicence
            // allows it.
            timer_ftp_synch = new System.Timers.Timer();
            timer_ftp_synch.Interval = Parametry.FtpSynchTimerInMs;
            timer_ftp_synch.Elapsed += new System.Timers.ElapsedEventHandler(timer_ftp_synch_Elapsed);
            if (ftpOrSftp_Settings_local != null && ftpOrSftp_Settings_local?.FtpSftpUseEnum != 0 && ftpOrSftp_Settings_local?.FtpSftpAutomaticSync == true && FtpLicence())
            {
                timer_ftp_synch.Start();
            }
            // timer od schowania klawiatury
            t = new System.Timers.Timer();
            // One-shot 500 ms timer: t_Elapsed stops it and hides the keyboard. It starts only
            // when the barcode-input-focus parameter is set.
            t.Interval = 500;
            t.Elapsed += new System.Timers.ElapsedEventHandler(t_Elapsed);
            if (Parametry.Par52_focus_OnBarcodeInput)
            {
                t.Start();
            }
            txtIlosc.Enabled = true;

            // Weight-code formats load last; until this succeeds, weighterCodeIsEnabled stays
            // false.
            JWeightBarcode_SetFormats();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Refreshes the import-date display each time the screen returns to the foreground,
            // for example after the file-sync activity that Czytaj_FtpOrSftp starts.
            Czytaj_Data_Importu();
        }

        private void SetUpActivityElements()
        {
            btnAfterRead = FindViewById<ImageButton>(Resource.Id.btnAfterRead);
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnMenu = FindViewById<ImageButton>(Resource.Id.btnMenu);
            btnDocPos = FindViewById<ImageButton>(Resource.Id.btnDocPos);
            btnSkaner = FindViewById<ImageButton>(Resource.Id.btnSkaner);
            btnCancel = FindViewById<ImageButton>(Resource.Id.btnCancel);
            btnPrint = FindViewById<ImageButton>(Resource.Id.btnPrint);
            txtOdczytanyKod = FindViewById<EditText>(Resource.Id.txtkodREAD);
            txtLabelInfo = FindViewById<TextView>(Resource.Id.txtlabelinfo);
            _lblPrintModeDescription = FindViewById<TextView>(Resource.Id.lblPrintModeDescription);
            txtapp_info = FindViewById<TextView>(Resource.Id.TextView_app);
            tblrowIlosc = FindViewById<TableRow>(Resource.Id.tblrowIlosc);
            tblrowBedzie = FindViewById<TableRow>(Resource.Id.tblrowBedzie);
            tblrowsKeyboard = FindViewById<TableLayout>(Resource.Id.tblrowsKeyboard);

            txtBedzie = FindViewById<TextView>(Resource.Id.txtBedzie);
            txtBedzieGrupa = FindViewById<TextView>(Resource.Id.txtBedzieGrupa);
            txtIlosc = FindViewById<EditText>(Resource.Id.txtIlosc);
            // The filter keeps the quantity field to whole numbers in the range 1 to 999.
            txtIlosc.SetFilters(new IInputFilter[] { new BranoNo.Utilities.Filters.MinMaxIntegerFilter(1, 999) });
            relativeLayout_menu = FindViewById<RelativeLayout>(Resource.Id.relativeLayout_menu);
            txtView_txt_FileDateValue = FindViewById<TextView>(Resource.Id.txtView_txt_FileDateValue);
            activityScrollView = FindViewById<ScrollView>(Resource.Id.ScanAddPrintScrollView);

            // keyboard
            btnKey0 = FindViewById<Button>(Resource.Id.btnKey0);
            btnKey1 = FindViewById<Button>(Resource.Id.btnKey1);
            btnKey2 = FindViewById<Button>(Resource.Id.btnKey2);
            btnKey3 = FindViewById<Button>(Resource.Id.btnKey3);
            btnKey4 = FindViewById<Button>(Resource.Id.btnKey4);
            btnKey5 = FindViewById<Button>(Resource.Id.btnKey5);
            btnKey6 = FindViewById<Button>(Resource.Id.btnKey6);
            btnKey7 = FindViewById<Button>(Resource.Id.btnKey7);
            btnKey8 = FindViewById<Button>(Resource.Id.btnKey8);
            btnKey9 = FindViewById<Button>(Resource.Id.btnKey9);
            btnKeyprzecinek = FindViewById<Button>(Resource.Id.btnKeyprzecinek);
            btnKeyminus = FindViewById<Button>(Resource.Id.btnKeyminus);
            btnKeycofnij = FindViewById<Button>(Resource.Id.btnKeycofnij);

            // listview w menu
            lv = FindViewById<ListView>(Resource.Id.ScanAddPrintlistView);
            lv_docinfo = FindViewById<ListView>(Resource.Id.ScanAddDocInfolistView);

            // ukrycie klawiatury na ekranie
            if (!Parametry.Par52_focus_OnBarcodeInput)
            {
                txtOdczytanyKod.SetRawInputType(Android.Text.InputTypes.Null);
            }
            _lblPozIloscOpis = FindViewById<TextView>(Resource.Id.lblPozIloscOpis);
            _lblPozIloscOpis2 = FindViewById<TextView>(Resource.Id.lblPozIloscOpis2);

            txtapp_info.Text = GetString(Resource.String.app_tytul) + " - " + GetString(Resource.String.app_name);
            txtOdczytanyKod.Hint = GetString(Resource.String.app_info_odczytkoduok);
            _lblPozIloscOpis.Text = GetString(Resource.String.app_info_labelile);
            // GetString can return null here, so ?? "" keeps the label text non-null.
            _lblPozIloscOpis2.Text = GetString(Resource.String.app_info_labelilewartosc) ?? "";
        }

        /// <summary>
        /// Builds the menu in a fixed index order that the click handler relies on. With two labels
        /// in the database the items are: 0 data, 1 print confirmation, 2 missing-label entry, 3
        /// and 4 the labels, 5 weight label, 6 load labels, 7 load fonts, and, when FTP is active,
        /// 8 FTP download and 9 FTP clear. Every index after 2 is therefore shifted by
        /// count_listExtendedLabel.
        /// </summary>
        private void LoadMenu()
        {
            PopupMenu menu;
            try
            {
                // The constructor with gravity is tried first; if it throws, the two-argument
                // constructor is used instead.
                menu = new PopupMenu(this, btnMenu, GravityFlags.Right); // nowsza wersja androida
            }
            catch
            {
                menu = new PopupMenu(this, btnMenu); // stara wersja
            }

            // Reflection on the private "mPopup" field and its setForceShowIcon method makes the
            // icons visible. Java's reflection throws if that field or method is not present.
            Java.Lang.Reflect.Field field = menu.Class.GetDeclaredField("mPopup");
            field.Accessible = true;
            Java.Lang.Object popup = field.Get(menu);
            Java.Lang.Reflect.Method method = popup.Class.GetDeclaredMethod("setForceShowIcon", new Java.Lang.Class[] { Java.Lang.Boolean.Type });
            method.Invoke(popup, true);

            menu.Inflate(Resource.Menu.PrintMenu);
            // dynamiczne pozycje od labeli
            menu.Menu.Clear();
            menu.Menu.Add("   " + GetString(Resource.String.app_menu_wgrajnowedane));
            menu.Menu.Add("   " + GetString(Resource.String.app_menu_1potwierdzaniedruku));
            //
            menu.Menu.GetItem(0).SetIcon(Resource.Drawable.menu_dane);
            menu.Menu.GetItem(1).SetCheckable(true);
            menu.Menu.GetItem(1).SetIcon(Resource.Drawable.menu_etykieta1);
            menu.Menu.GetItem(1).SetChecked(Parametry.Par501_potwierdzac_ilosc_etykiet);
            // dynamiczne menu
            menu.Menu.Add("   " + GetString(Resource.String.app_menu_usunieto_etykiete_z_pliku)); // 2
            menu.Menu.GetItem(2).SetIcon(Resource.Drawable.menu_bladetykieta);
            List<(string, string)> listExtendedLabel = LabelsInBase();
            int count_listExtendedLabel = listExtendedLabel?.Count ?? 0;
            if (listExtendedLabel != null)
            {
                int item_index = 0;
                foreach ((string, string) item in listExtendedLabel)
                {
                    // A label whose name contains "#HIDE" is still listed but disabled.
                    bool isFromWebLabel = !item.Item1.Contains("#HIDE");
                    // Item2 is expected to look like "info_labelN"; removing the prefix leaves N,
                    // for example "info_label3" gives 3. Any other text makes Convert.ToInt32
                    // throw.
                    int labelNo = Convert.ToInt32(item.Item2.Replace("info_label", ""));
                    menu.Menu.Add($" {labelNo}. " + item.Item1.Replace("#EXT", " >"));
                    item_index++;
                    // The entry is checked when LabelInUse equals the enum value GetEnumLabels
                    // gives for that label number.
                    bool labelInUse = LabelInUse == (int)GetEnumLabels(labelNo);
                    menu.Menu.GetItem(2 + item_index).SetCheckable(true).SetChecked(labelInUse).SetEnabled(isFromWebLabel);
                }
            }
            // The missing-label entry is active only when the database holds no labels, and is
            // then selectable as the fallback choice.
            menu.Menu.GetItem(2).SetEnabled(listExtendedLabel?.Count > 0 ? false : true);
            menu.Menu.GetItem(2).SetCheckable(listExtendedLabel?.Count > 0 ? false : true);
            //
            menu.Menu.Add("   " + GetString(Resource.String.app_menu_wagabezopisuetykiety)); // 3 + count_listExtendedLabel
            menu.Menu.GetItem(3 + count_listExtendedLabel).SetCheckable(true);
            menu.Menu.GetItem(3 + count_listExtendedLabel).SetIcon(Resource.Drawable.menu_etykieta);
            menu.Menu.GetItem(3 + count_listExtendedLabel).SetEnabled(weighterCodeIsEnabled);
            //
            if (LabelInUse != 1)
            {
                menu.Menu.GetItem(2).SetChecked(true);

            }
            else if (LabelInUse == 1)
            {
                menu.Menu.GetItem(3 + count_listExtendedLabel).SetChecked(true);
            }
            //
            menu.Menu.Add("   " + GetString(Resource.String.app_menu_wgrajnoweetykiety)); // 4 + count_listExtendedLabel
            menu.Menu.GetItem(4 + count_listExtendedLabel).SetIcon(Resource.Drawable.menu_pobierzetykiete);
            //
            menu.Menu.Add("   " + GetString(Resource.String.app_menu_wgrajnoweczcionki));// 5 + count_listExtendedLabel
            menu.Menu.GetItem(5 + count_listExtendedLabel).SetIcon(Resource.Drawable.menu_pobierzetykiete);
            // FTP entries appear only under the same conditions that allow the sync timer, except
            // that automatic sync need not be on.
            if (ftpOrSftp_Settings_local != null && ftpOrSftp_Settings_local?.FtpSftpUseEnum != 0 && FtpLicence())
            {
                var ftp_or_sftp = (ftpOrSftp_Settings_local.FtpSftpUseEnum == TorteRel.EnumFtpSftpUse.Ftp ? GetString(Resource.String.app_ftp) : GetString(Resource.String.app_sftp)) ?? "";
                menu.Menu.Add("   " + ftp_or_sftp + " " + GetString(Resource.String.app_menu_wgrajnoweetykietyzftp)); // 6 + count_listExtendedLabel
                menu.Menu.GetItem(6 + count_listExtendedLabel).SetIcon(Resource.Drawable.menu_pobierzetykiete);
                ftp_or_sftp = (ftpOrSftp_Settings_local.FtpSftpUseEnum == TorteRel.EnumFtpSftpUse.Ftp ? GetString(Resource.String.app_ftp) : GetString(Resource.String.app_sftp)) ?? "";
                menu.Menu.Add("   " + ftp_or_sftp + " " + GetString(Resource.String.app_menu_wyczyscftptime)); // 7 + count_listExtendedLabel
                menu.Menu.GetItem(7 + count_listExtendedLabel).SetIcon(Resource.Drawable.ic_clear_24px);
            }

            // Items are identified by comparing title text with the title at a computed position,
            // so the index layout built above must not change independently of this handler.
            menu.MenuItemClick += (s1, arg1) =>
            {

                // Item 0: the grouping flag is set from the item's check state, and then the raw
                // command "~JC" is sent through Print's pass-through path.
                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(0).TitleFormatted.ToString())
                {
                    // Pytanie o grupowanie

                    if (arg1.Item.IsChecked)
                    {
                        Parametry.Par02_grupuj = false;
                    }
                    else
                    {
                        Parametry.Par02_grupuj = true;
                    }
                    Print("~JC"); // reset bufora drukarki
                }
                // Item 1 toggles label-count confirmation and saves it. When confirmation is off,
                // LoadKodInfo prints at once after a read.
                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(1).TitleFormatted.ToString())
                {
                    // Zmiana potwierdzenia wydruku

                    if (!Parametry.Par501_potwierdzac_ilosc_etykiet)
                    {
                        Parametry.Par501_potwierdzac_ilosc_etykiet = true;
                    }
                    else
                    {
                        Parametry.Par501_potwierdzac_ilosc_etykiet = false;
                    }
                    Parametry.SaveParameters();
                }
                // Item 2 switches to the standard label (label number 1) and reloads the template.
                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(2).TitleFormatted.ToString())
                {
                    // Etykieta x z javy
                    LabelInUse = (int)GetEnumLabels(1);
                    Parametry.SaveParameters();
                    Czytaj_label();

                }

                // Positions 3 to 8 map to listExtendedLabel[0] to [5]. Each count guard makes sure
                // the position holds a label row and not one of the entries that follow the
                // labels. Only the first six labels are handled.
                if (count_listExtendedLabel > 0 && arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(3).TitleFormatted.ToString())
                {
                    // Etykieta x z javy
                    int labelNo = Convert.ToInt32(listExtendedLabel[0].Item2.Replace("info_label", ""));
                    LabelInUse = (int)GetEnumLabels(labelNo);
                    Parametry.SaveParameters();
                    Czytaj_label();
                }
                if (count_listExtendedLabel > 1 && arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(4).TitleFormatted.ToString())
                {
                    // Etykieta x z javy
                    int labelNo = Convert.ToInt32(listExtendedLabel[1].Item2.Replace("info_label", ""));
                    LabelInUse = (int)GetEnumLabels(labelNo);
                    Parametry.SaveParameters();
                    Czytaj_label();
                }
                if (count_listExtendedLabel > 2 && arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(5).TitleFormatted.ToString())
                {
                    // Etykieta x z javy
                    int labelNo = Convert.ToInt32(listExtendedLabel[2].Item2.Replace("info_label", ""));
                    LabelInUse = (int)GetEnumLabels(labelNo);
                    Parametry.SaveParameters();
                    Czytaj_label();
                }
                if (count_listExtendedLabel > 3 && arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(6).TitleFormatted.ToString())
                {
                    // Etykieta x z javy
                    int labelNo = Convert.ToInt32(listExtendedLabel[3].Item2.Replace("info_label", ""));
                    LabelInUse = (int)GetEnumLabels(labelNo);
                    Parametry.SaveParameters();
                    Czytaj_label();
                }
                if (count_listExtendedLabel > 4 && arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(7).TitleFormatted.ToString())
                {
                    // Etykieta x z javy
                    int labelNo = Convert.ToInt32(listExtendedLabel[4].Item2.Replace("info_label", ""));
                    LabelInUse = (int)GetEnumLabels(labelNo);
                    Parametry.SaveParameters();
                    Czytaj_label();
                }
                if (count_listExtendedLabel > 5 && arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(8).TitleFormatted.ToString())
                {
                    // Etykieta x z javy
                    int labelNo = Convert.ToInt32(listExtendedLabel[5].Item2.Replace("info_label", ""));
                    LabelInUse = (int)GetEnumLabels(labelNo);
                    Parametry.SaveParameters();
                    Czytaj_label();
                }
                // The weight-label entry sits right after the label rows, at 3 plus the label
                // count.
                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(3 + count_listExtendedLabel).TitleFormatted.ToString())
                {
                    // Etykieta x z java
                    LabelInUse = 1;
                    Parametry.SaveParameters();
                    Czytaj_label();
                }
                // Re-imports the .prn files into the database, then reloads the active template
                // from it.
                if (arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(4 + count_listExtendedLabel).TitleFormatted.ToString())
                {
                    // etykieta z pliku /storage/emulated/0/Download/JRetail/info_label1.PRN
                    Czytaj_label_Z_Pliku();
                    Czytaj_label();

                }
                // The same condition used when building the menu is checked again, so positions 6
                // and 7 after the labels are only treated as FTP entries when those entries exist.
                if (ftpOrSftp_Settings_local != null && ftpOrSftp_Settings_local?.FtpSftpUseEnum != 0 && FtpLicence() && arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(6 + count_listExtendedLabel).TitleFormatted.ToString())
                {
                    // etykieta z FTP /storage/emulated/0/Download/JRetail/info_label1.prn
                    Czytaj_FtpOrSftp_Labels(true);
                    // Labels are synced first. Each call checks the busy flag itself, and the
                    // labels sync clears that flag when it finishes.
                    Czytaj_FtpOrSftp(true);
                }
                if (ftpOrSftp_Settings_local != null && ftpOrSftp_Settings_local?.FtpSftpUseEnum != 0 && FtpLicence() && arg1.Item.TitleFormatted.ToString() == menu.Menu.GetItem(7 + count_listExtendedLabel).TitleFormatted.ToString())
                {
                    //czyszczenie dat dokumentów i etykiet w konfiguracji
                    FtpOrSftp_ClearTimeStamp_Labels();
                    // Clearing the stored stamps makes the next sync see every file on the server
                    // as changed and download it again.
                    FtpOrSftp_ClearTimeStamp();
                }
                // The font entry is matched by its full title, because its position depends on the
                // label count.
                if (arg1.Item.TitleFormatted.ToString() == "   " + GetString(Resource.String.app_menu_wgrajnoweczcionki))
                {
                    Wgraj_Czcionki_Z_Pliku();
                }
            };

            menu.DismissEvent += (s2, arg2) =>
            {
            };

            //
            menu.Show();
        }

        protected void t_print_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            t_print.Stop();
            kod_zapisany = kod_szukany;
            kod_szukany = "";
            LoadKodInfo(kod_zapisany, GetString(Resource.String.app_info_wydrukowano), false, -1);
        }

        /// <summary>
        /// Loads the template for LabelInUse into Par_local_zpl and shows its name. For one
        /// distribution it also loads the two alternative templates that Print may switch to.
        /// </summary>
        private void Czytaj_label()
        {
            int labelNo = 0;
            int secondLabelNo = 0;
            SQLiteHelper dbhelper = new SQLiteHelper(this);
            // Built-in fallback template. Its @...@ placeholders are the same ones Print fills,
            // and its first line is a "--name--" header like the stored templates have.
            string _default = "--45x25 STD Domyślna 1.1 ZPL--\r\n"
            + "^XA\r\n"
            + "^PW360\r\n"
            + "^FT49,76^A0N,17,24^FH\\^FD@KodKreskowy@^FS\r\n"
            + "^FT49,153^A0N,20,28^FH\\^FD@CenaZaJednostke@^FS\r\n"
            + "^FT280,127^A0N,39,45^FH\\^FDPLN^FS\r\n"
            + "^FT49,128^FB225,1,0,R,0^A0N,51,64^FH\\^FD@CenaPC2@^FS\r\n"
            + "^FT49,190^FB304,2,0,L,0^A0N,17,24^FH\\^FD@Indeks@ @Jednostka@ @CenaPCMin@^FS\r\n"
            + "^FT49,57^FB304,2,0,L,0^A0N,28,40^FH\\^FD@Nazwa@^FS\r\n"
            + "^PQ@Ile@,0,1,Y^XZ";
            string label = "";


            try
            {
                // The print-mode text names the weight label for LabelInUse 1 and the file number
                // for any other value.
                _lblPrintModeDescription.Text = LabelInUse == 1 ? (GetString(Resource.String.app_info_etykieta_z_bufora_ean)) : $"{GetString(Resource.String.app_info_etykieta_z_bufora)} {GetEnumLabelsInLabelFormatName(LabelInUse)}";
                // For LabelInUse 1 the weight template row is used. Otherwise every "1" in the
                // base name is replaced with the file number, so file number 4 turns each "1" into
                // "4".
                var nameLabel = LabelInUse == 1 ? Parametry.Par55_base_par_label1_weight : LabelBaseName.Replace("1", $"{GetEnumLabelsInLabelFormatName(LabelInUse)}");
                // Single quotes in the name are doubled so the name stays inside the SQL string
                // literal. If any step throws, label stays "" and the fallback below is used.
                label = dbhelper.GetSQLiteUniversal("select wartosc from Table1Info where Parametr_Name = '" + nameLabel.Replace("'", "''") + "'");
            }
            catch
            {
            }

            // "?" is what the lookup returns for a missing row. Both it and an empty value fall
            // back to the default template (the built-in 45x25 one on this screen), so Par_local_zpl is never empty.
            if (label == "" || label == "?")
            {
                label = DefaultLabel(_default);
            }

            if (label != "?")
            {
                string[] lines = label.Split(new[] { '\r', '\n' });
                if (lines.Length > 1)
                {
                    // A first line starting with "--" is a header: it is removed from the
                    // template, its text is shown, and labelsService uses it to find the
                    // alternative label numbers.
                    if (lines[0].IndexOf("--") == 0)
                    {
                        // The header is removed only when it is followed by "\r\n"; a header
                        // ending in "\n" alone stays in the template.
                        label = label.Replace(lines[0] + "\r\n", "");
                        string nazwa = lines[0].Replace("--", "");
                        labelNo = labelsService.GetAlternativeLabelNo(nazwa);
                        // "#EXT" and "#EX2" markers are shown as " >".
                        txtLabelInfo.Text = nazwa.Replace("#EXT", " >").Replace("#EX2", " >");
                        secondLabelNo = labelsService.GetAlternativeSecondLabelNo(nazwa);
                    }
                    else
                        txtLabelInfo.Text = GetString(Resource.String.app_info_etykietaokslonie_z_nieznanymnaglowkiem);
                }
            }
            else
            {
                txtLabelInfo.Text = GetString(Resource.String.app_info_brakpliku_weight_formats);
            }

            Par_local_zpl = label != "?" ? label : _default;

            // Alternatives are loaded only for this distribution and only when the header names an
            // alternative in the range 1 to 6. Their row names are built the same way as the main
            // one.
            if (BranoNo.Configuration.ParametryGlobal.DistributionBy == BranoNo.Configuration.Parametry.Par512_DistributionBy_Enum.ByDranovio && labelNo > 0 && labelNo <= 6)
            {
                var nameLabelS = LabelInUse == 1 ? Parametry.Par55_base_par_label1_weight : LabelBaseName.Replace("1", $"{labelNo}");
                var alternativeLabelFulL = dbhelper.GetSQLiteUniversal("select wartosc from Table1Info where Parametr_Name = '" + nameLabelS.Replace("'", "''") + "'");

                var nameLabelL = LabelInUse == 1 ? Parametry.Par55_base_par_label1_weight : LabelBaseName.Replace("1", $"{secondLabelNo}");
                var alternativeSecondLabelFulL = dbhelper.GetSQLiteUniversal("select wartosc from Table1Info where Parametr_Name = '" + nameLabelL.Replace("'", "''") + "'");

                // "?" means no row was found. An empty alternative makes Print stop with a
                // missing-template message when the product data calls for that alternative.
                if (alternativeLabelFulL != "?")
                {
                    string[] lines = alternativeLabelFulL.Split(new[] { '\r', '\n' });
                    if (lines.Length > 1)
                    {
                        if (lines[0].IndexOf("--") == 0)
                        {
                            alternativeLabelFulL = alternativeLabelFulL.Replace(lines[0] + "\r\n", "");
                            string nazwa = lines[0].Replace("--", "");
                            // Each alternative's header name is added on a new line of the label
                            // info, with "#HIDE" removed.
                            txtLabelInfo.Text += $"{System.Environment.NewLine}{nazwa.Replace("#HIDE", "")}";
                        }
                    }
                    Par_local_zpl_alternative = alternativeLabelFulL;
                }
                else
                {
                    Par_local_zpl_alternative = "";
                }

                if (alternativeSecondLabelFulL != "?")
                {
                    string[] lines = alternativeSecondLabelFulL.Split(new[] { '\r', '\n' });
                    if (lines.Length > 1)
                    {
                        if (lines[0].IndexOf("--") == 0)
                        {
                            alternativeSecondLabelFulL = alternativeSecondLabelFulL.Replace(lines[0] + "\r\n", "");
                            string nazwa = lines[0].Replace("--", "");
                            txtLabelInfo.Text += $"{System.Environment.NewLine}{nazwa.Replace("#HIDE", "")}";
                        }
                    }
                    Par_local_zpl_alternativeSecond = alternativeSecondLabelFulL;
                }
                else
                {
                    Par_local_zpl_alternativeSecond = "";
                }

            }
            else if (BranoNo.Configuration.ParametryGlobal.DistributionBy == BranoNo.Configuration.Parametry.Par512_DistributionBy_Enum.ByDranovio && labelNo == 0)
            {
                Par_local_zpl_alternative = Par_local_zpl;
                Par_local_zpl_alternativeSecond = Par_local_zpl;
            }

            // dbhelper is closed only on this path; the only try block above already catches its
            // own exceptions.
            dbhelper.Close();

        }

        /// <summary>
        /// Returns the stored stamp of the product file, or "" if the lookup throws;
        /// Czytaj_FtpOrSftp compares it with the server's stamp.
        /// </summary>
        private string Czytaj_FtpPublicStamp()
        {
            string infoFtpProdStamp = string.Empty;
            try
            {
                SQLiteHelper dbhelper = new SQLiteHelper(this);
                string ftp_public_stamp = dbhelper.GetSQLiteUniversal("select Wartosc from Table1Info where Parametr_Name = 'info_ftp_prodstamp'");
                dbhelper.Close();
                infoFtpProdStamp = ftp_public_stamp;
            }
            catch
            {
            }
            return infoFtpProdStamp;

        }
        /// <summary>
        /// Per-file stamp key: saleOrLabel "L" and no 3 read "info_ftp_lstamp_L3", and "S" and 2
        /// read "info_ftp_lstamp_S2".
        /// </summary>
        private string Czytaj_FtpPublicStamp_Labels(string saleOrLabel, int no)
        {
            string result = string.Empty;
            try
            {
                SQLiteHelper dbhelper = new SQLiteHelper(this);
                string ftp_public_stamp = dbhelper.GetSQLiteUniversal($"select Wartosc from Table1Info where Parametr_Name = 'info_ftp_lstamp_{saleOrLabel}{no}'");
                dbhelper.Close();
                result = ftp_public_stamp;
            }
            catch
            {
            }
            return result;

        }
        /// <summary>
        /// Stores the server stamp under the same per-file key, so the next sync skips a file whose
        /// stamp has not changed.
        /// </summary>
        private void SetAfterUpdateLabelFromFtp_PublicStamp(string saleOrLabel, int no, string ftpProductsPublicStamp)
        {
            SQLiteHelper dbhelper = new SQLiteHelper(this);
            dbhelper.SetTable1Info(ftpProductsPublicStamp, $"info_ftp_lstamp_{saleOrLabel}{no}");
            dbhelper.Close();
        }
        /// <summary>
        /// Shows when products were last imported. The stamp must match "yyyy-MM-dd HH:mm:ss". It
        /// is shown in red when it is missing, unparsable, or more than 24 hours old, and in the
        /// label's normal colour otherwise.
        /// </summary>
        private void Czytaj_Data_Importu()
        {
            try
            {
                SQLiteHelper dbhelper = new SQLiteHelper(this);

                string filesupdatelastdate_timestamp = dbhelper.GetLastProductsUpdateTimeStamp();
                dbhelper.Close();

                if (String.IsNullOrEmpty(filesupdatelastdate_timestamp))
                {
                    txtView_txt_FileDateValue.SetTextColor(Color.Red);
                    txtView_txt_FileDateValue.Text = "???";
                }

                if (!String.IsNullOrEmpty(filesupdatelastdate_timestamp))
                {
                    string dt = filesupdatelastdate_timestamp;
                    DateTime dateTime = DateTime.ParseExact(dt, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

                    if (DateTime.Now.AddDays(-1) > dateTime)
                    {
                        txtView_txt_FileDateValue.Text = filesupdatelastdate_timestamp;
                        txtView_txt_FileDateValue.SetTextColor(Color.Red);

                    }
                    else
                    {
                        // The colour list of txtLabelInfo is copied so a stamp that was red
                        // earlier returns to the normal colour.
                        var lab = txtLabelInfo.TextColors;
                        txtView_txt_FileDateValue.SetTextColor(lab);
                        txtView_txt_FileDateValue.Text = filesupdatelastdate_timestamp;
                    }

                }

            }
            catch (Exception)
            {

                txtView_txt_FileDateValue.SetTextColor(Color.Red);
                txtView_txt_FileDateValue.Text = "???";
            }

        }

        /// <summary>
        /// Sends the raw bytes of Font.prn to the configured printer through the same path as
        /// labels. Because zpl_array is non-null, a successful send also shows the start-printing
        /// message.
        /// </summary>
        [Obsolete]
        private async void Wgraj_Czcionki_Z_Pliku()
        {

            var folder = "/storage/emulated/0/Download/Jretail/";
            var TextFileVfr_Name2 = "Font.prn";
            var fan = folder + TextFileVfr_Name2;
            try
            {
                if (System.IO.File.Exists(fan))
                {
                    var buffer = System.IO.File.ReadAllBytes(fan);
                    if (Par_local_461_printer_bluetooth)
                        PrintProduct_Bluetooth(Par_local_461_printer_bluetooth_name, "", "", buffer);
                    else
                        PrintProduct_TCPIP(Par_local_461_printer_tcpip_name, Par_local_461_printer_tcpip_port, "", buffer);
                }
                else
                {
                    localMessage.ShowMessage(this.GetString(Resource.String.app_info_brakpliku_prn) ?? "");
                }
            }
            catch (Exception ex)
            {
                localMessage.ShowMessage(this.GetString(Resource.String.app_info_btnodpytajponownie) + " " + ex.Message);
            }
        }
        [Obsolete]
        private async void Czytaj_label_Z_Pliku()
        {

            // Folder read by both import methods, and the folder that the FTP sync downloads into.
            var folder = "/storage/emulated/0/Download/Jretail/";
            var TextFileVfr_SaleName2 = $@"{folder}info_label1_sale.prn";//nazwa "info_label1_sale.prn"
            var TextFileVfr_Name2 = $@"{folder}info_label1.prn";//nazwa "info_label1.prn"
            var TextFileVfr_NameX = $@"{folder}info_labelX.prn"; //nazwa "info_labelX.prn"
            var TextFileVfr_NameWeight = $@"{folder}info_weight_formats.txt"; //nazwa "info_weight_formats.txt"

            var TextFileVfr_NameWeightCopy = $@"{TextFileVfr_NameWeight.Replace(".", "-copy.")}"; //nazcia np. //info_weight_formats.txt na info_weight_formats-copy.txt:

            try
            {
                // Label 1 is stored only when its file exists. Unlike labels 2 to 6, an empty file
                // is still stored and does not delete the row.
                if (System.IO.File.Exists(TextFileVfr_Name2))
                {
                    string textfilecontent = System.IO.File.ReadAllText(TextFileVfr_Name2);

                    SQLiteHelper dbhelper = new SQLiteHelper(this);
                    dbhelper.SetTable1Info(textfilecontent, Parametry.Par461_base_par_label1);
                    dbhelper.Close();
                }

                for (int i = 2; i <= 6; i++)
                {
                    // The folder path contains no "1", so only the file name changes, for example
                    // "info_label1.prn" becomes "info_label4.prn" for i = 4. The same replacement
                    // gives the database key.
                    string TextFileVfr_Name22 = TextFileVfr_Name2.Replace("1", $"{i}");//zamienia np. "info_label1.prn" na "info_label2.prn" wszedzie gdzie 1 wystepuje zwiekszajac liczbe do 6
                    if (System.IO.File.Exists(TextFileVfr_Name22))
                    {
                        string textfilecontent = System.IO.File.ReadAllText(TextFileVfr_Name22);
                        string par_InfoLabel_no = Parametry.Par461_base_par_label1.Replace("1", $"{i}");
                        SQLiteHelper dbhelper = new SQLiteHelper(this);
                        if (!string.IsNullOrEmpty(textfilecontent))
                        {
                            dbhelper.SetTable1Info(textfilecontent, par_InfoLabel_no);
                        }
                        else
                        {
                            // An empty file removes that label's row, so it is no longer found
                            // when templates are looked up.
                            dbhelper.DeleteLabel(par_InfoLabel_no);
                        }
                        dbhelper.Close();
                    }
                }
                // The sale files 1 to 6 likewise: "info_label1_sale.prn" becomes "info_label2_sale.prn" for 2.
                for (int i = 1; i <= 6; i++)
                {
                    string TextFileVfr_SaleName22 = TextFileVfr_SaleName2.Replace("1", $"{i}");
                    if (System.IO.File.Exists(TextFileVfr_SaleName22))
                    {
                        string textfilecontent = System.IO.File.ReadAllText(TextFileVfr_SaleName22);
                        string par_InfoLabel_no = Parametry.Par5139_base_par_label1_sale.Replace("1", $"{i}");
                        SQLiteHelper dbhelper = new SQLiteHelper(this);
                        if (!string.IsNullOrEmpty(textfilecontent))
                        {
                            dbhelper.SetTable1Info(textfilecontent, par_InfoLabel_no);
                        }
                        else
                        {
                            dbhelper.DeleteLabel(par_InfoLabel_no);
                        }
                        dbhelper.Close();
                    }
                }

            }
            catch (Exception ex)// uwaga
            {
                // Any exception stops the remaining imports; files already stored stay in the
                // database.
                localMessage.ShowMessage($"Błąd danych z pliku: " + ex.Message);

            }

        }

        /// <summary>
        /// Each call in demo mode adds one to the stored read count and reports true once the count
        /// passes 10. The 11th call and every later one return true, and the count keeps growing.
        /// </summary>
        private bool DemoPrzekroczonaIlosc()
        {
            bool DemoPrzekroczony = false;

            int ileMozliwychOdczytow = 10;

            if (Par_local_demo)
            {
                Parametry.Par0_demo1_drukowanie_ilosc_odczytow = Parametry.Par0_demo1_drukowanie_ilosc_odczytow + 1;

                if (Parametry.Par0_demo1_drukowanie_ilosc_odczytow > ileMozliwychOdczytow)
                {
                    DemoPrzekroczony = true;
                }

            }
            return DemoPrzekroczony;
        }

        /// <summary>
        /// The decimal separator is found by formatting 1.1 in the current culture and removing the
        /// "1"s: "1.1" leaves "." and "1,1" leaves ",". nook is set to the other character. For any
        /// other result, nook keeps its previous value.
        /// </summary>
        void SprawdzPrzecinek()
        {
            double dTest1 = 1.1;
            Par_przecinek_ok_char = dTest1.ToString().Replace("1", "");
            if (Par_przecinek_ok_char == ".")
            {
                Par_przecinek_nook_char = ",";
            }
            else if (Par_przecinek_ok_char == ",")
            {
                Par_przecinek_nook_char = ".";
            }

        }

        /// <summary>
        /// The camera-scan button can be shown only when the imager parameter allows it. pokaz then
        /// chooses between visible and invisible.
        /// </summary>
        void ShowImagerButtonReader(bool pokaz)
        {
            if (Par_local_pokazywac_imager)
            {
                if (pokaz)
                {
                    btnSkaner.Visibility = ViewStates.Visible;
                }
                else
                {
                    btnSkaner.Visibility = ViewStates.Invisible;
                }
            }
            else
            {
                btnSkaner.Visibility = ViewStates.Invisible;
            }


        }

        /// <summary>
        /// On-screen keypad for the quantity field; the button's text selects the action. When the
        /// whole text is selected, as LoadKodInfo leaves it after filling in "1", the first key
        /// replaces it: pressing 5 then 2 gives "5" and then "52".
        /// </summary>
        private void BtnKeyNumeric_Click(object sender, EventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                string data = btn.Text;
                if (data == "0" || data == "1" || data == "2" || data == "3" || data == "4" || data == "1" || data == "5" || data == "6" || data == "7" || data == "8" || data == "9")
                {
                    //ten warunek poniej sprawdza czy zaznaczony jest caly text i wtedy go czysci:
                    if (txtIlosc.SelectionStart == 0 && txtIlosc.SelectionEnd == txtIlosc.Text.Length)
                    {
                        txtIlosc.Text = data;
                        txtIlosc.SetSelection(txtIlosc.Text.Length);
                    }
                    else
                    {
                        txtIlosc.Text = txtIlosc.Text + data;
                        txtIlosc.SetSelection(txtIlosc.Text.Length);
                    }
                }
                else if (data == ".")
                {
                    //ten warunek poniej sprawdza czy zaznaczony jest caly text i wtedy go czysci:
                    if (txtIlosc.SelectionStart == 0 && txtIlosc.SelectionEnd == txtIlosc.Text.Length)
                    {
                        // A separator typed over a full selection starts the number with "0", so
                        // "." gives "0.".
                        txtIlosc.Text = "0" + data;
                        txtIlosc.SetSelection(txtIlosc.Text.Length);
                    }
                    else
                    {
                        txtIlosc.Text = txtIlosc.Text + data;
                        txtIlosc.SetSelection(txtIlosc.Text.Length);
                    }
                }
                else if (data == "<")
                {
                    //ten warunek poniej sprawdza czy zaznaczony jest caly text i wtedy go czysci:
                    if (txtIlosc.SelectionStart == 0 && txtIlosc.SelectionEnd == txtIlosc.Text.Length)
                    {
                        txtIlosc.Text = "";
                        txtIlosc.SetSelection(txtIlosc.Text.Length);
                    }
                    else
                    {
                        // Backspace removes the last character. Empty text counts as fully
                        // selected (selection 0 to 0 equals the length 0), so this line only runs
                        // on non-empty text.
                        txtIlosc.Text = txtIlosc.Text.Remove(txtIlosc.Text.Length - 1, 1);
                        txtIlosc.SetSelection(txtIlosc.Text.Length);
                    }

                }
                else if (data == "+/-")
                {
                    //ten warunek poniej sprawdza czy zaznaczony jest caly text i wtedy go czysci:
                    if (txtIlosc.SelectionStart == 0 && txtIlosc.SelectionEnd == txtIlosc.Text.Length)
                    {
                        // On a full selection the sign key leaves just "-". Otherwise it removes a
                        // leading minus or adds one.
                        txtIlosc.Text = "-";
                        txtIlosc.SetSelection(txtIlosc.Text.Length);
                    }
                    else
                    {
                        if (txtIlosc.Text[0].ToString() == "-")
                        {
                            txtIlosc.Text = txtIlosc.Text.Remove(0, 1);
                            txtIlosc.SetSelection(txtIlosc.Text.Length);
                        }
                        else
                        {
                            txtIlosc.Text = "-" + txtIlosc.Text;
                            txtIlosc.SetSelection(txtIlosc.Text.Length);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One-shot: the timer stops itself and then hides the keyboard of the code field.
        /// </summary>
        protected void t_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            t.Stop();
            HideKeyboard(txtOdczytanyKod);
        }

        /// <summary>
        /// Both syncs are queued on the UI thread, labels first. The product sync can pass its busy
        /// check because the label sync clears the busy flag when it ends.
        /// </summary>
        protected void timer_ftp_synch_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            RunOnUiThread(new Action(() =>
            {
                Czytaj_FtpOrSftp_Labels();
            }));
            RunOnUiThread(new Action(() =>
            {
                Czytaj_FtpOrSftp();
            }));
        }

        // Shows keyboard 
        public void ShowKeyboard(View pView)
        {
            pView.RequestFocus();
            var inputManager = ApplicationContext.GetSystemService(Context.InputMethodService) as InputMethodManager;
            inputManager.ShowSoftInput(pView, ShowFlags.Forced);
            inputManager.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
        }

        public void HideKeyboard(View pView)
        {
            var inputManager = ApplicationContext.GetSystemService(Context.InputMethodService) as InputMethodManager;
            inputManager.HideSoftInputFromWindow(pView.WindowToken, HideSoftInputFlags.None);
        }

        /// <summary>
        /// While the quantity row is visible, Back acts as Cancel and returns to scanning without
        /// leaving. Otherwise it acts as the back button, which stops the sync timer and closes the
        /// screen.
        /// </summary>
        public override void OnBackPressed()
        {
            if (tblrowIlosc.Visibility == ViewStates.Visible)
            {
                btnCancel.CallOnClick();
            }
            else
            {
                btnBack.CallOnClick();
            }
        }

        private void TxtOdczytanyKod_KeyPress(object sender, View.KeyEventArgs e)
        {

            // Enter triggers a read only when no message box and no weight dialog are showing, so
            // a scanner's Enter cannot start a second read behind them.
            if (e.KeyCode == Keycode.Enter)
            {
                enter_po_odczycie = true;
                if (localMessage != null && !localMessage.IsShow && !inputDialogIsShow)
                {
                    btnAfterRead.CallOnClick();//
                }
            }
            else
            {
                e.Handled = false;
            }
        }

        private void TxtIlosc_KeyPress(object sender, View.KeyEventArgs e)
        {

            // Enter in the quantity field prints, except for the first Enter after a code Enter,
            // which only clears enter_po_odczycie.
            if (e.KeyCode == Keycode.Enter) //in event.KeyCode == EnterKey
            {
                if (!enter_po_odczycie)
                {
                    btnPrint.CallOnClick();// przycisk Drukuj etykietę
                }
                else
                {
                    enter_po_odczycie = false;
                }
            }
            else
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Returns the unit price and its multiplier. Divisor null or 0 counts as 1, and the
        /// multiplier is 100 for unit "g" or any unit containing "ml". For example, price 3.00,
        /// divisor 250 and "g" give 3.00 / 250 × 100 = 1.20. Price 12, divisor 0.5 and "kg" give
        /// 24.
        /// </summary>
        private (float?, int) ObliczCeneZaJednostkeZwykleDrukowanie(float? cena, float? dzielnik, float? cena_nowa, string jednostka_opis, float? cenaZaJednostkeBaza)
        {
            float? obliczonaCenaZaJednostke = cena;
            int mnoznik = 1;
            dzielnik = dzielnik is null or 0 ? 1f : dzielnik;
            int euJednostkaPomnoz = !string.IsNullOrEmpty(jednostka_opis) && (jednostka_opis.Equals("g") || jednostka_opis.Contains("ml")) ? 100 : 1;
            mnoznik *= euJednostkaPomnoz;

            // With no price the method returns null, and the multiplier still goes into @JM@.
            if (cena is null)
            {
                return (obliczonaCenaZaJednostke, mnoznik);
            }

            // For price-carrying weight codes, a new price means the discount percentage is taken
            // off the read price. For example, 10.00 with a discount of 20 gives 8.00. Otherwise
            // the new price replaces the read price when it is set.
            var czyCalaCenaZawieraCeneNaSztuke = barcodeInUse?.WeighterCodeContent?.DataIsPrice == true;
            var cena_odczytana = !czyCalaCenaZawieraCeneNaSztuke ? (cena_nowa == null ? cena : cena_nowa)
                                : (
                                    cena_nowa != null ? (cena - ((cena * (float?)productSale?.Rabat) / 100)) : cena
                                  );
            //cena zapisana na bazie lokalnej w jednostce cenaPCMin
            if (cenaZaJednostkeBaza is not null and not 0)
            {
                // A stored unit price wins and is returned as is, without the multiplier.
                obliczonaCenaZaJednostke = cena_odczytana = cenaZaJednostkeBaza; //Dla odczytu z wagi i z kodu danych wagowych cena_odczytana pobierana z bazy lokalnej
                return (obliczonaCenaZaJednostke, mnoznik);
            }
            else if (dzielnik == 1)
            {
                return (cena_odczytana * mnoznik, mnoznik);
            }

            // Division happens on the float value, and a null result from the step above would
            // throw here into Print's catch.
            obliczonaCenaZaJednostke = (float)cena_odczytana / dzielnik * mnoznik;

            return (obliczonaCenaZaJednostke, mnoznik);
        }

        /// <summary>
        /// true shows the code field, menu bar, back and menu buttons; false collapses them (Gone)
        /// so the quantity step has the screen.
        /// </summary>
        private void Par54_niepokazuj_zbednych_Method(bool HideDisabledOrShowEnable)
        {
            txtOdczytanyKod.Visibility = HideDisabledOrShowEnable ? ViewStates.Visible : ViewStates.Gone;
            relativeLayout_menu.Visibility = HideDisabledOrShowEnable ? ViewStates.Visible : ViewStates.Gone;
            btnBack.Visibility = HideDisabledOrShowEnable ? ViewStates.Visible : ViewStates.Gone;
            btnMenu.Visibility = HideDisabledOrShowEnable ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// A sync may start only when no camera scan is open, no message is shown, the print button
        /// is hidden (no quantity step pending), and no other sync is running.
        /// </summary>
        private bool GetFtpCanCheckNow()
        {
            bool ftpNowCanCheck_ = false;
            if (!cameraSkanerInUse && localMessage?.IsShow != true && btnPrint.Visibility != ViewStates.Visible && !Parametry.FtpSynchIsWorkNow)
            {
                ftpNowCanCheck_ = true;
            }
            return ftpNowCanCheck_;
        }

        /// <summary>
        /// Returns true when no check has been recorded yet. The hour test also returns true when
        /// the current hour ("HH") differs from the recorded one. An unparsable recorded time is
        /// caught and gives false.
        /// </summary>
        private bool GetFtpCheckTimeElapsed()
        {
            bool ftpNowCanCheck_ = false;
            try
            {
                if (string.IsNullOrEmpty(Parametry.FtpSynchLastCheck))
                {
                    return true;
                }
                else if (!string.IsNullOrEmpty(Parametry.FtpSynchLastCheck))
                {
                    string dt = Parametry.FtpSynchLastCheck;
                    DateTime dateTime = DateTime.ParseExact(Parametry.FtpSynchLastCheck, Parametry.FtpSynchDateTimeFormat, CultureInfo.InvariantCulture);
                    if (DateTime.Now.AddMinutes(Parametry.FtpSynchTimerCheckAfterMinutes) > dateTime || DateTime.Now.ToString("HH") != dateTime.ToString("HH"))
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }
            return ftpNowCanCheck_;
        }
        /// <summary>
        /// Copies the decrypted settings into the shared Parametry fields used by the FTP and SFTP
        /// clients. With no settings, the mode is set to 0, which keeps the FTP paths off.
        /// </summary>
        private void LoadFtpOrSftpSettings()
        {
            ftpOrSftp_Settings_local = FtpOrSftpParametersService<TorteRel>.ReadFromFile(Parametry.FtpSettingsEncryptedFileName);
            if (ftpOrSftp_Settings_local != null)
            {
                BranoNo.Configuration.Parametry.FtpDirectory = ftpOrSftp_Settings_local.FtpSftpDirectory;
                BranoNo.Configuration.Parametry.FtpProductsFileName = ftpOrSftp_Settings_local.FtpSftpProductsFileName;
                BranoNo.Configuration.Parametry.FtpUrl = ftpOrSftp_Settings_local.FtpSftpUrl;
                BranoNo.Configuration.Parametry.FtpUserName = ftpOrSftp_Settings_local.FtpSftpUserName;
                BranoNo.Configuration.Parametry.FtpUserPassword = ftpOrSftp_Settings_local.FtpSftpUserPassword;
                BranoNo.Configuration.Parametry.FtpUseModeEnum = ftpOrSftp_Settings_local.FtpSftpUseEnum;
                BranoNo.Configuration.Parametry.FtpUseAutomaticSync = ftpOrSftp_Settings_local.FtpSftpAutomaticSync;
            }
            else
            {
                BranoNo.Configuration.Parametry.FtpUseModeEnum = 0;
            }
        }
        private bool FtpLicence()
        {
            bool IsFtpLicence = true;

            // FTP is turned off only for the Pridatro distribution while document demo mode is on.
            // Everywhere else it is allowed.
            if ((BranoNo.Configuration.ParametryGlobal.DistributionBy == BranoNo.Configuration.Parametry.Par512_DistributionBy_Enum.ByPridatro) && Parametry.Par0_demo1_dokumenty)
            {
                IsFtpLicence = false;
            }

            return IsFtpLicence;

        }
        private void Czytaj_Sftp()
        {
        }
        /// <summary>
        /// An empty stored stamp no longer equals the server's stamp, so the next product sync
        /// downloads the file.
        /// </summary>
        private void FtpOrSftp_ClearTimeStamp()
        {
            SQLiteHelper dbhelper = new SQLiteHelper(this);
            dbhelper.SetTable1Info("", "info_ftp_prodstamp");
            dbhelper.Close();
        }
        /// <summary>
        /// Product-file sync. It checks that the screen is idle and, unless started from the menu,
        /// that the time gate allows a check. It then compares the server file's stamp with the
        /// stored one and, on a change, downloads the file and starts ActivityFileSync to import
        /// it.
        /// </summary>
        private void Czytaj_FtpOrSftp(bool isManualWorkFromMenu = false)
        {
            // Only the text shown in messages depends on this choice; the client type is chosen
            // from the same setting below.
            var ftp_or_sftp = (ftpOrSftp_Settings_local.FtpSftpUseEnum == TorteRel.EnumFtpSftpUse.Ftp ? GetString(Resource.String.app_ftp) : GetString(Resource.String.app_sftp)) ?? "";
            try
            {
                bool UseSftp = ftpOrSftp_Settings_local.FtpSftpUseEnum == TorteRel.EnumFtpSftpUse.Sftp;
                ftpNowCanCheck = GetFtpCanCheckNow();
                if (!ftpNowCanCheck)
                {
                    return;
                }
                bool ftpCheckTimeElapsed = GetFtpCheckTimeElapsed();
                if (!isManualWorkFromMenu && !ftpCheckTimeElapsed)
                {
                    return;
                }
                // The busy flag blocks other syncs. It is cleared on every exit path below except
                // the path that starts ActivityFileSync, so on that path it stays set when this
                // method returns.
                BranoNo.Configuration.Parametry.FtpSynchIsWorkNow = true;

                // Only this method records FtpSynchLastCheck, which the time gate reads.
                BranoNo.Configuration.Parametry.FtpSynchLastCheck = DateTime.Now.ToString(BranoNo.Configuration.Parametry.FtpSynchDateTimeFormat ?? "");
                var folder = "/storage/emulated/0/Download/Jretail/";
                var TextFileVfr_Name = $@"{Parametry.FtpProductsFileName}";
                var fan = folder + TextFileVfr_Name;
                IFtpOrSftpClientService ftpOrSftClientService = null;
                if (!UseSftp)
                {
                    ftpOrSftClientService = new FtpClientService();
                }
                else
                {
                    ftpOrSftClientService = new SftpClientService();
                }
                var listFilesInFtp = ftpOrSftClientService.GetFilesListWithPropertiesFromFtp();
                // IsFileInFtp looks the file name up in the listing once and returns both its
                // presence and its stamp, which stands for the server's version.
                var (isFileInFtp, ftpProductsPublicStamp) = ftpOrSftClientService.IsFileInFtp(listFilesInFtp, TextFileVfr_Name);
                string infoFtpProdStamp = Czytaj_FtpPublicStamp();
                if (isFileInFtp)
                {
                    if (ftpProductsPublicStamp == infoFtpProdStamp)
                    {
                        RunOnUiThread(new Action(() =>
                        {
                            txtView_txt_FileDateValue.Text = DateTime.Now.ToString("HH:mm:ss") + "-> " + ftp_or_sftp + " " + this.GetString(Resource.String.app_info_uptodate) + txtView_txt_FileDateValue_LabelsInfo;
                        }));
                        BranoNo.Configuration.Parametry.FtpSynchIsWorkNow = false;
                        return;
                    }
                    // Any old local copy is deleted before the download, so the existence check
                    // after it shows whether this download produced a file.
                    if (System.IO.File.Exists(fan))
                    {
                        System.IO.File.Delete(fan);

                    }
                    RunOnUiThread(new Action(() =>
                    {
                        Android.Widget.Toast.MakeText(this.ApplicationContext, ftp_or_sftp + " download. " + DateTime.Now.ToString("HH:mm:ss"), ToastLength.Long).Show();
                    }));
                    RunOnUiThread(new Action(() =>
                    {
                        txtView_txt_FileDateValue.Text = DateTime.Now.ToString("HH:mm:ss") + "-> " + this.GetString(Resource.String.synchronization_process);
                    }));
                    ftpOrSftClientService.DownloadFileFromFtp(TextFileVfr_Name, fan);
                    if (!System.IO.File.Exists(fan))
                    {
                        throw new Exception(this.GetString(Resource.String.app_ftp_nofile));
                    }

                    // The new stamp goes to ActivityFileSync with the file name; this method does
                    // not store it itself.
                    Intent intent = new Intent(this, typeof(ActivityFileSync));
                    intent.PutExtra("CmdFtpPublicStamp", ftpProductsPublicStamp ?? "");
                    intent.PutExtra("CmdFtpFileName", TextFileVfr_Name ?? "");
                    this.StartActivity(intent);
                }
                else
                {
                    RunOnUiThread(new Action(() =>
                    {
                        Android.Widget.Toast.MakeText(this.ApplicationContext, ftp_or_sftp + " file not find. " + DateTime.Now.ToString("HH:mm:ss"), ToastLength.Long).Show();
                    }));
                    BranoNo.Configuration.Parametry.FtpSynchIsWorkNow = false;
                }
            }
            catch (Exception ex)
            {
                BranoNo.Configuration.Parametry.FtpSynchIsWorkNow = false;
                RunOnUiThread(new Action(() =>
                {
                    txtView_txt_FileDateValue.Text = DateTime.Now.ToString("HH:mm:ss") + "-> " + ftp_or_sftp + " Error";
                }));
                // Errors reset the busy flag, show "Error" with the time in the date field, and
                // open a message with the details.
                localMessage.ShowMessageWithMore(ftp_or_sftp + ". " + this.GetString(Resource.String.app_info_btnodpytajponownie), ex.Message ?? "");
            }
        }
        /// <summary>
        /// Empties the stamps of sale labels S1 to S6 and labels L1 to L6, so the next label sync
        /// downloads them again.
        /// </summary>
        private void FtpOrSftp_ClearTimeStamp_Labels()
        {
            SQLiteHelper dbhelper = new SQLiteHelper(this);
            for (int i = 1; i <= 6; i++)
            {
                dbhelper.SetTable1Info("", $"info_ftp_lstamp_S{i}");
            }
            for (int i = 1; i <= 6; i++)
            {
                dbhelper.SetTable1Info("", $"info_ftp_lstamp_L{i}");
            }

            dbhelper.Close();
        }
        /// <summary>
        /// Label-file sync. It walks "info_labelN.prn" and then "info_labelN_sale.prn" for N from 1
        /// to Par51332_LabelAndSaleLabelsCount, downloads each file whose server stamp differs from
        /// the stored one, and then re-imports and reloads the templates.
        /// </summary>
        private void Czytaj_FtpOrSftp_Labels(bool isManualWorkFromMenu = false)
        {
            var ftp_or_sftp = (ftpOrSftp_Settings_local.FtpSftpUseEnum == TorteRel.EnumFtpSftpUse.Ftp ? GetString(Resource.String.app_ftp) : GetString(Resource.String.app_sftp)) ?? "";
            try
            {
                bool UseSftp = ftpOrSftp_Settings_local.FtpSftpUseEnum == TorteRel.EnumFtpSftpUse.Sftp;
                ftpNowCanCheck = GetFtpCanCheckNow();
                if (!ftpNowCanCheck)
                {
                    return;
                }
                bool ftpCheckTimeElapsed = GetFtpCheckTimeElapsed();
                if (!isManualWorkFromMenu && !ftpCheckTimeElapsed)
                {
                    return;
                }
                BranoNo.Configuration.Parametry.FtpSynchIsWorkNow = true;


                // The label sync records its own last-check time and leaves FtpSynchLastCheck
                // unchanged.
                BranoNo.Configuration.Parametry.FtpSynchLabelsLastCheck = DateTime.Now.ToString(BranoNo.Configuration.Parametry.FtpSynchDateTimeFormat ?? "");
                var folder = "/storage/emulated/0/Download/Jretail/";
                var TextFileVfr_Name = $@"{Parametry.FtpProductsFileName}";
                var fan = folder + TextFileVfr_Name;
                IFtpOrSftpClientService ftpOrSftClientService = null;
                if (!UseSftp)
                {
                    ftpOrSftClientService = new FtpClientService();
                }
                else
                {
                    ftpOrSftClientService = new SftpClientService();
                }
                var listFilesInFtp = ftpOrSftClientService.GetFilesListWithPropertiesFromFtp();
                int no = 1;
                string saleOrLabel = "L";
                bool _updateFilesInfoSynchronized = false;
                int updateFilesCount = 0;
                // Walk order with a count of 2: L1, L2, then S1, S2, then stop. After the last L,
                // saleOrLabel switches to "S" and numbering restarts at 1.
                while (true)
                {
                    // Each download goes into the same folder that Czytaj_label_Z_Pliku reads
                    // from.
                    TextFileVfr_Name = saleOrLabel == "L" ? $"info_label{no}.prn" : $"info_label{no}_sale.prn";
                    fan = folder + TextFileVfr_Name;
                    var (isFileInFtp, ftpProductsPublicStamp) = ftpOrSftClientService.IsFileInFtp(listFilesInFtp, TextFileVfr_Name);
                    string infoFtpProdStamp = Czytaj_FtpPublicStamp_Labels(saleOrLabel, no);
                    if (isFileInFtp)
                    {
                        if (ftpProductsPublicStamp == infoFtpProdStamp)
                        {
                            RunOnUiThread(new Action(() =>
                            {
                                txtView_txt_FileDateValue.Text = $"{System.DateTime.Now.ToString("HH:mm:ss")}-> {ftp_or_sftp} {this.GetString(Resource.String.app_info_uptodate)}";
                            }));
                        }
                        else
                        {
                            if (System.IO.File.Exists(fan))
                            {
                                System.IO.File.Delete(fan);

                            }
                            RunOnUiThread(new Action(() =>
                            {
                                Android.Widget.Toast.MakeText(this.ApplicationContext, ftp_or_sftp + " download. " + DateTime.Now.ToString("HH:mm:ss"), ToastLength.Long).Show();
                            }));
                            RunOnUiThread(new Action(() =>
                            {
                                txtView_txt_FileDateValue.Text = $"{System.DateTime.Now.ToString("HH:mm:ss")}-> {this.GetString(Resource.String.synchronization_process)}";
                            }));
                            ftpOrSftClientService.DownloadFileFromFtp(TextFileVfr_Name, fan);
                            if (!System.IO.File.Exists(fan))
                            {
                                throw new Exception(this.GetString(Resource.String.app_ftp_nofile));
                            }

                            // The stamp is stored only after the downloaded file is confirmed to
                            // exist, so a failed download is tried again on the next sync.
                            SetAfterUpdateLabelFromFtp_PublicStamp(saleOrLabel, no, ftpProductsPublicStamp ?? "");
                            _updateFilesInfoSynchronized = true;
                            updateFilesCount++;
                        }
                    }
                    if (saleOrLabel == "S" && no == Parametry.Par51332_LabelAndSaleLabelsCount)// po ostaniej chodzi po L
                    {
                        break;
                    }
                    else if (saleOrLabel == "L" && no == Parametry.Par51332_LabelAndSaleLabelsCount)// po ostaniej chodzi po L
                    {
                        saleOrLabel = "S";
                        no = 1;
                    }
                    else
                    {
                        no++;
                    }
                }

                // Templates are re-imported and reloaded only when at least one file changed.
                if (_updateFilesInfoSynchronized)
                {
                    Czytaj_label_Z_Pliku();
                    Czytaj_label();
                }
                // The count of downloaded files appears after the next product-sync up-to-date
                // message.
                txtView_txt_FileDateValue_LabelsInfo = $",PRN({updateFilesCount})";
                BranoNo.Configuration.Parametry.FtpSynchIsWorkNow = false;
            }
            catch (Exception ex)
            {
                BranoNo.Configuration.Parametry.FtpSynchIsWorkNow = false;
                RunOnUiThread(new Action(() =>
                {
                    txtView_txt_FileDateValue.Text = DateTime.Now.ToString("HH:mm:ss") + "-> " + ftp_or_sftp + " Error";
                }));
                localMessage.ShowMessageWithMore(ftp_or_sftp + ". " + this.GetString(Resource.String.app_info_btnodpytajponownie), ex.Message ?? "");
            }
        }

        #region Print
        // Executes print sequence 
        protected virtual void Print(string par_zpl = "")
        {
            // Builds the label and sends it. When par_zpl is given it is sent unchanged; otherwise
            // the current template is filled with the data of the product read last.
            string strPrint = "";
            string zakodujDate = "@Nazwa@";
            // Name-length limit applied when a "@Nazwa,n@" token gives none; n replaces it. Plain
            // "@Nazwa@" is never cut.
            int nazwa = 100; // ustawiony limit 100 znaków aby nie przekracz+ana szerokość wydruku the "co z resztą"
            string strDateFormat = "";

            // Pass-through path for raw printer commands such as the menu's "~JC"; no database
            // lookup is made.
            if (!string.IsNullOrEmpty(par_zpl))
            {
                strPrint = par_zpl;
            }
            else
            {
                // A source code in the parsed weight code means the label shows the weight code
                // instead of the product code from the database.
                var isWagaZKoduPomiarowego = barcodeInUse?.WeighterCodeContent?.SourceCode != null;
                strPrint = Par_local_zpl;
                // The product code is read back from the first item of the list LoadKodInfo
                // filled, so LoadKodInfo must have run before Print. items[0] is assumed to exist.
                SQLiteHelper dbhelper = new SQLiteHelper(this);
                // The product is read again from the database for the current document with an
                // empty message, so prices come from the database and not from the display list.
                IList<Table_ReadCodeInfoSimple> items = dbhelper.GetReadCodeInfoSimple(listItems[0].KodKreskowy, Parametry.DocId, "");
                // For the Dranovio distribution the template depends on product data. When both
                // Par1 and Par2 parse as decimals, the first alternative is used. When Dzielnik is
                // above 1, the second alternative replaces it, so the divisor rule wins if both
                // apply. A missing alternative stops printing with a message.
                if (BranoNo.Configuration.ParametryGlobal.DistributionBy == BranoNo.Configuration.Parametry.Par512_DistributionBy_Enum.ByDranovio)
                {
                    float? dzielnik = items[0].Dzielnik;
                    decimal parametr_2 = 0;
                    decimal parametr_1 = 0;

                    string par2Text = !string.IsNullOrEmpty(items[0].Par2) ? items[0]?.Par2.Replace(Par_przecinek_nook_char, Par_przecinek_ok_char) : "";
                    bool wynik2 = decimal.TryParse(par2Text, out parametr_2);

                    string par1Text = !string.IsNullOrEmpty(items[0].Par1) ? items[0]?.Par1.Replace(Par_przecinek_nook_char, Par_przecinek_ok_char) : "";
                    bool wynik = decimal.TryParse(par1Text, out parametr_1);

                    if (wynik && wynik2)
                    {
                        if (!string.IsNullOrEmpty(Par_local_zpl_alternative))
                            strPrint = Par_local_zpl_alternative;
                        else
                        {
                            string msg = this.GetString(Resource.String.app_info_brakszablonu) + " " + txtLabelInfo.Text;
                            localMessage.ShowMessage(msg);
                            dbhelper.Close();
                            return;
                        }
                    }

                    if (dzielnik != null && dzielnik > 1)
                    {
                        if (!string.IsNullOrEmpty(Par_local_zpl_alternativeSecond))
                            strPrint = Par_local_zpl_alternativeSecond;
                        else
                        {
                            string msg = this.GetString(Resource.String.app_info_brakszablonu) + " " + txtLabelInfo.Text;
                            localMessage.ShowMessage(msg);
                            dbhelper.Close();
                            return;
                        }
                    }
                }

                // Any template can hold "@KodKreskowy@"; without a weight code it gets the product
                // code from the database.
                if (!isWagaZKoduPomiarowego)
                {
                    strPrint = strPrint.Replace("@KodKreskowy@", items[0].KodKreskowy == null ? "" : items[0].KodKreskowy); // kod kreskowy zawsze bezpośrednio on uzupełnienioa bazy
                }
                else
                {
                    strPrint = strPrint.Replace("@KodKreskowy@", barcodeInUse?.WeighterCodeContent.SourceCode == null ? "" : barcodeInUse.WeighterCodeContent.SourceCode);
                    // A fixed code written into a template is also replaced by the weight code's
                    // source code.
                    strPrint = strPrint.Replace("2000000000008", barcodeInUse?.WeighterCodeContent.SourceCode == null ? "" : barcodeInUse.WeighterCodeContent.SourceCode);// 95 SII: wstawia kod pomiarowy w GTIN

                    if (barcodeInUse?.WeighterCodeContent.WeighterCodeDefintion.DataIsPrice == false)
                    {
                        // The weight is formatted with as many decimals as the code definition
                        // gives, and the amount due is price times weight. For example, 0.455 at
                        // 20.00 gives 9.10 in "N2".
                        strPrint = strPrint.Replace("@MasaLubIlosc@", barcodeInUse.WeighterCodeContent.WeightOrPrice.ToString("N" + barcodeInUse.WeighterCodeContent.WeighterCodeDefintion.DecimalPointPostition));
                        decimal naleznoscObliczona = items[0].CenaPC2 == null ? (decimal)0 : (Convert.ToDecimal(items[0].CenaPC2) * barcodeInUse.WeighterCodeContent.WeightOrPrice);
                        strPrint = strPrint.Replace("@Naleznosc@", naleznoscObliczona.ToString("N2"));
                    }
                    else if (barcodeInUse.WeighterCodeContent.WeighterCodeDefintion.DataIsPrice == true)
                    {
                        // The code carries the amount due; the quantity is amount divided by unit
                        // price to 3 decimals. For example, 9.10 / 20.00 gives 0.455. A missing or
                        // zero price gives 0.
                        strPrint = strPrint.Replace("@Naleznosc@", barcodeInUse.WeighterCodeContent.WeightOrPrice.ToString("N" + barcodeInUse.WeighterCodeContent.WeighterCodeDefintion.DecimalPointPostition));
                        decimal ilosc = (items[0].CenaPC2 == null || items[0].CenaPC2 == 0) ? 0 : barcodeInUse.WeighterCodeContent.WeightOrPrice / Convert.ToDecimal(items[0].CenaPC2);
                        strPrint = strPrint.Replace("@MasaLubIlosc@", ilosc.ToString("N3"));
                    }
                }

                #region ustalanie daty wydruku, odświezenie daty wydruku

                // w innych programach może być kilka kodów @DataWydruku@; @DataWydruku,dd-MM-yyyy hh›mm›ss@; @DataWydruku,dd-M-yyyy@
                // rozwiązanie bardzo uniwersalne
                int ss = 0;
                int zz = 0;
                // A plain "@DataWydruku@" prints the date as "yy-MM-dd". Otherwise the first
                // "@DataWydruku,FORMAT@" token supplies a .NET date format. For example,
                // "@DataWydruku,dd.MM@" prints day and month with format "dd.MM".
                if (strPrint.IndexOf("@DataWydruku@") >= 0)
                {
                    zakodujDate = "@DataWydruku@";
                }
                else
                {
                    ss = 0;
                    zz = 0;
                    ss = strPrint.IndexOf("@DataWydruku,");
                    if (ss >= 0)//"(@Nazwa,30@) "
                    {
                        zz = strPrint.IndexOf("@", ss + 1);
                    }

                    if (ss >= 0 && zz > ss)
                    {
                        // The token runs from the first "@DataWydruku," to the next "@",
                        // inclusive. Replace then swaps every copy of that exact token.
                        zakodujDate = strPrint.Substring(ss, (zz - ss) + 1);
                        strDateFormat = zakodujDate.Replace("@", "").Replace("DataWydruku,", "");
                    }
                }

                if (zakodujDate == "@DataWydruku@")
                {
                    strPrint = strPrint.Replace(zakodujDate, DateTime.Now.ToString("yy-MM-dd"));
                }
                else if (zakodujDate.Contains("@DataWydruku,"))
                {
                    strPrint = strPrint.Replace(zakodujDate, DateTime.Now.ToString(strDateFormat));
                }

                #endregion

                #region ustalanie długości nazwy

                // w innych programach może być kilka kodów @Nazwa@, @Nazwa1@, new @Nazwa,[n]@; pierwszy in,t dowolny, @Nazwa2@; @Nazwa80@;
                // rozwiązanie bardzo uniwersalne
                int X = 0;
                int Z = 0;
                // zakodujDate is reused here for the name token. When the template has no name
                // token, it keeps its earlier value, which has already been replaced, so the name
                // replacement below changes nothing.
                if (strPrint.IndexOf("@Nazwa@") >= 0)
                {
                    zakodujDate = "@Nazwa@";
                }
                else
                {
                    X = 0;
                    Z = 0;
                    X = strPrint.IndexOf("@Nazwa,");
                    if (X >= 0)//"(@Nazwa,30@) "
                    {
                        Z = strPrint.IndexOf("@", X + 1);
                    }

                    if (X >= 0 && Z > X)
                    {
                        zakodujDate = strPrint.Substring(X, (Z - X) + 1);
                        // "@Nazwa,30@" sets the limit to 30. Text after the comma that is not a
                        // number makes Convert.ToInt16 throw out of Print.
                        nazwa = Convert.ToInt16(zakodujDate.Replace("@", "").Replace("Nazwa,", ""));
                    }
                }
                #endregion

                if (Par_local_demo)
                {
                    // In demo mode every name is printed with "Demo " in front, also when the name
                    // is missing.
                    if (zakodujDate == "@Nazwa@")
                        strPrint = strPrint.Replace(zakodujDate, items[0].Nazwa == null ? "Demo " : "Demo " + items[0].Nazwa);
                    else
                    {
                        var tmpValue = (items[0].Nazwa ?? "").Length > nazwa ? (items[0].Nazwa ?? "").Substring(0, nazwa) : (items[0].Nazwa ?? "");
                        strPrint = strPrint.Replace(zakodujDate, items[0].Nazwa == null ? "Demo " : "Demo " + tmpValue);
                    }
                }
                else
                {
                    if (zakodujDate == "@Nazwa@")
                        strPrint = strPrint.Replace(zakodujDate, items[0].Nazwa == null ? "" : items[0].Nazwa);
                    else
                    {
                        var tmpValue = (items[0].Nazwa ?? "").Length > nazwa ? (items[0].Nazwa ?? "").Substring(0, nazwa) : (items[0].Nazwa ?? "");
                        strPrint = strPrint.Replace(zakodujDate, items[0].Nazwa == null ? "" : tmpValue);
                    }
                }

                // zmiana jednostek 52 SII
                // Jednostki B0B5|kg >>> Jednostka @Jednostka@ i Jednostka2 @Jednostka2@  
                string _Jednostka = items[0].Jednostka;
                // A unit such as "szt|kg" gives "szt" to @Jednostka@ and "kg" to @Jednostka2@; a
                // unit without "|" fills both placeholders with the whole value.
                if (!string.IsNullOrEmpty(_Jednostka) && _Jednostka.Contains("|"))
                {
                    _Jednostka = _Jednostka.Split('|')[0];
                }
                string _Jednostka2 = items[0].Jednostka;
                if (!string.IsNullOrEmpty(_Jednostka2) && _Jednostka2.Contains("|"))
                {
                    _Jednostka2 = _Jednostka2.Split('|')[1];
                }
                strPrint = strPrint.Replace("@Jednostka@", _Jednostka == null ? "" : _Jednostka);
                strPrint = strPrint.Replace("@Jednostka2@", _Jednostka2 == null ? "" : _Jednostka2);

                // Prices use "0.00" in the current culture. CenaPC2 is left blank when it is 0 or
                // null, and CenaPC and CenaPCMin only when null. The bGR variants print the
                // whole-number part and the GR variants the digits after the separator, as
                // GetStringFromDecimalWithoutRound splits them.
                strPrint = strPrint.Replace("@CenaPC2@", items[0].CenaPC2 == null ? "" : (items[0].CenaPC2 == 0 ? "" : ((decimal)items[0].CenaPC2).ToString("0.00")));
                strPrint = strPrint.Replace("@CenaPC2bGR@", items[0].CenaPC2 == null ? "" : (items[0].CenaPC2 == 0 ? "" : GetStringFromDecimalWithoutRound(((decimal)items[0].CenaPC2).ToString("0.00"), 1)));
                strPrint = strPrint.Replace("@CenaPC@", items[0].CenaPC == null ? "" : ((decimal)items[0].CenaPC).ToString("0.00"));
                strPrint = strPrint.Replace("@CenaPCbGR@", items[0].CenaPC == null ? "" : (GetStringFromDecimalWithoutRound(((decimal)items[0].CenaPC).ToString("0.00"), 1)));
                strPrint = strPrint.Replace("@CenaPCMin@", items[0].CenaPCMin == null ? "" : ((decimal)items[0].CenaPCMin).ToString("0.00"));
                strPrint = strPrint.Replace("@CenaPCMinbGR@", items[0].CenaPCMin == null ? "" : (GetStringFromDecimalWithoutRound(((decimal)items[0].CenaPCMin).ToString("0.00"), 1)));
                strPrint = strPrint.Replace("@CenaPC2GR@", items[0].CenaPC2 == null ? "" : (items[0].CenaPC2 == 0 ? "" : GetStringFromDecimalWithoutRound(((decimal)items[0].CenaPC2).ToString("0.00"), 2)));
                strPrint = strPrint.Replace("@CenaPCGR@", items[0].CenaPC == null ? "" : (GetStringFromDecimalWithoutRound(((decimal)items[0].CenaPC).ToString("0.00"), 2)));
                strPrint = strPrint.Replace("@CenaPCMinGR@", items[0].CenaPCMin == null ? "" : (GetStringFromDecimalWithoutRound(((decimal)items[0].CenaPCMin).ToString("0.00"), 2)));
                // Sale placeholders are filled only when productSale is set.
                if (productSale != null)
                {
                    strPrint = strPrint.Replace("@CenaPC2Nowa@", productSale.CenaPC2Nowa == null ? "" : ((decimal)productSale.CenaPC2Nowa).ToString("0.00"));
                    strPrint = strPrint.Replace("@Rabat@", $"{productSale.Rabat}").Replace("@ArtykulNiekompletny@", productSale.ArtykulNiekompletny ?? "");
                }

                // obliczenie ceny za jednostkę
                string CenaZaJednostke = "";
                if (items[0].CenaPC2 != null)
                {
                    try
                    {
                        // With a divisor, the text reads "cena za <unit>: <price/divisor> zł". For
                        // example, 6.00 with divisor 0.5 gives 12.00. The unit is "litr/kg/szt",
                        // "litr/kg" when the unit contains "szt", or the part after "|". Without a
                        // divisor, the stored unit-price text is used. Errors leave the text
                        // empty.
                        if (items[0].Dzielnik != null && items[0].Dzielnik != 0)
                        {
                            string jednostka_miary = "litr/kg/szt";
                            if (!string.IsNullOrEmpty(items[0].Jednostka) && items[0].Jednostka.Contains("szt"))
                            {
                                jednostka_miary = "litr/kg";
                            }
                            if (!string.IsNullOrEmpty(items[0].Jednostka) && items[0].Jednostka.Contains("|"))
                            {
                                jednostka_miary = items[0].Jednostka.Split('|')[1];
                            }
                            CenaZaJednostke = "cena za " + jednostka_miary + ": " + ((decimal)(items[0].CenaPC2 / items[0].Dzielnik)).ToString("0.00") + " zł";
                        }
                        else if (items[0].CenaZaJednostke != null)
                        {
                            CenaZaJednostke = items[0].CenaZaJednostke;
                        }
                    }
                    catch { }
                }
                strPrint = strPrint.Replace("@CenaZaJednostke@", CenaZaJednostke);

                //-------------------------------
                string CenaZaJednostkeObliczona = "";
                if (items[0].CenaPC2 != null)
                {
                    try
                    {
                        // This block reads listItems, the list filled by the last LoadKodInfo, not
                        // items. Both are expected to describe the same product.
                        string jednostka = listItems[0].Jednostka;
                        if (!string.IsNullOrEmpty(jednostka) && jednostka.Contains("|"))
                        {
                            jednostka = jednostka.Split('|')[1];
                        }
                        (var cenaZaJednostke, var mnoznik) = ObliczCeneZaJednostkeZwykleDrukowanie(listItems[0].CenaPC2, listItems[0].Dzielnik, productSale?.CenaPC2Nowa, jednostka, listItems[0].CenaPCMin);
                        CenaZaJednostkeObliczona = cenaZaJednostke?.ToString("0.00") ?? "";
                        strPrint = strPrint.Replace("@JM@", $"{mnoznik}");
                    }
                    catch { }
                }
                strPrint = strPrint.Replace("@CenaZaJednostkeBO@", CenaZaJednostkeObliczona);
                //--------------
                string CenaZaJednostke2 = "";
                // The stored unit-price text is parsed after the separator swap. A zero or
                // unparsable value leaves @CenaZaJednostkeN2@ blank.
                if (items[0].CenaZaJednostke != null)
                {
                    var cena_zaj_dec = items[0].CenaZaJednostke.Replace(Par_przecinek_nook_char, Par_przecinek_ok_char);
                    decimal wyn22;
                    decimal.TryParse(cena_zaj_dec, out wyn22);
                    if (wyn22 != 0)
                    {
                        CenaZaJednostke2 = (wyn22).ToString("N2");
                    }
                }
                strPrint = strPrint.Replace("@CenaZaJednostkeN2@", CenaZaJednostke2);
                //-------------------------------
                strPrint = strPrint.Replace("@Indeks@", items[0].Indeks == null ? "" : items[0].Indeks);
                // An empty quantity field prints one copy.
                strPrint = strPrint.Replace("@Ile@", txtIlosc.Text == "" ? "1" : txtIlosc.Text);

                // Par2 fills two placeholders with the same text.
                string tmpPar2 = string.IsNullOrEmpty(items[0].Par2) ? "" : items[0].Par2;
                strPrint = strPrint.Replace("@IleWOpak@", tmpPar2);
                strPrint = strPrint.Replace("@Par2@", tmpPar2);

                string Par1 = !string.IsNullOrEmpty(items[0].Par1) ? items[0]?.Par1.Replace(Par_przecinek_nook_char, Par_przecinek_ok_char) : "";//a moze jednak to że też tak jak w wydaniu magazynowym
                // Par1 is printed as a price only when it parses as a decimal; otherwise its
                // placeholders are blank.
                bool p1t = decimal.TryParse(Par1, out decimal p1);
                strPrint = strPrint.Replace("@CenaPar1@", p1t ? p1.ToString("0.00") : "");
                strPrint = strPrint.Replace("@CenaPar1GR@", p1t ? GetStringFromDecimalWithoutRound(p1.ToString("0.00"), 2) : "");
                strPrint = strPrint.Replace("@CenaPar1bGR@", p1t ? GetStringFromDecimalWithoutRound(p1.ToString("0.00"), 1) : "");

                strPrint = strPrint.Replace("@Dzielnik@", items[0].Dzielnik == null ? "" : $"{items[0].Dzielnik}");

                // Price per 100 units = price / (divisor / 100). For example, 3.00 with divisor
                // 250 gives 3.00 / 2.5 = 1.20. A missing or zero divisor, or a missing price,
                // leaves it blank, and so does a price of 0.
                float? CenaPC2Za100Jednostek = items[0].Dzielnik == null || items[0].Dzielnik == 0f || items[0].CenaPC2 == null ? null : (items[0].CenaPC2.Value) / (items[0].Dzielnik.Value / 100);
                strPrint = strPrint.Replace("@CenaPC2Za100Jednostek@", CenaPC2Za100Jednostek == null ? "" : (items[0].CenaPC2 == 0 ? "" : ((decimal)CenaPC2Za100Jednostek).ToString("0.00")));
                strPrint = strPrint.Replace("@CenaPC2Za100JednostekbGR@", CenaPC2Za100Jednostek == null ? "" : (items[0].CenaPC2 == 0 ? "" : GetStringFromDecimalWithoutRound(((decimal)CenaPC2Za100Jednostek).ToString("0.00"), 1)));
                strPrint = strPrint.Replace("@CenaPC2Za100JednostekGR@", CenaPC2Za100Jednostek == null ? "" : (items[0].CenaPC2 == 0 ? "" : GetStringFromDecimalWithoutRound(((decimal)CenaPC2Za100Jednostek).ToString("0.00"), 2)));


                // A deposit of 0 or null is passed as empty text, so labelsService can handle the
                // Kaucja placeholder in both cases.
                if (items[0].Kaucja != null && items[0].Kaucja != 0)
                {
                    strPrint = labelsService.PodmienZmienne_V5(strPrint, "Kaucja", items[0].Kaucja == null ? "" : ((decimal)items[0].Kaucja).ToString("0.00"));
                }
                else
                {
                    strPrint = labelsService.PodmienZmienne_V5(strPrint, "Kaucja", "");
                }
                dbhelper.Close();

            }

            // The Bluetooth flag selects the transport; the TCP/IP path is used otherwise.
            if (Par_local_461_printer_bluetooth)
                PrintProduct_Bluetooth(Par_local_461_printer_bluetooth_name, "", strPrint);
            else
                PrintProduct_TCPIP(Par_local_461_printer_tcpip_name, Par_local_461_printer_tcpip_port, strPrint);
        }

        /// <summary>
        /// Splits a formatted number at the culture separator without rounding. Variant 1 returns
        /// the part before the separator and any other variant the part after it. For example,
        /// "12,34" with "," gives "12" or "34". Text without a separator, or any exception, returns
        /// the input unchanged.
        /// </summary>
        private string GetStringFromDecimalWithoutRound(string value, int variant)
        {
            string wynik;
            try
            {
                if (value.Contains(Par_przecinek_ok_char))
                {
                    if (variant == 1)
                    {
                        wynik = (value.Substring(0, value.IndexOf(Par_przecinek_ok_char)));
                    }
                    else
                    {
                        var poz = value.IndexOf(Par_przecinek_ok_char);
                        string fraction = (value.Substring(poz + 1, (value.Length) - poz - 1));
                        wynik = fraction;
                    }
                }
                else
                {
                    wynik = (value);
                }
            }
            catch (Exception)
            {
                wynik = (value);
            }

            return wynik;
        }
        // Prints out our label
        private async void PrintProduct_TCPIP(string ip, string port, string zpl, byte[] zpl_array = null)
        {
            string tmp = "";
            try
            {
                // init
                TcpClient client = new TcpClient();
                // client connection
                IAsyncResult ar = client.BeginConnect(ip, Convert.ToInt32(port), null, null);
                System.Threading.WaitHandle wh = ar.AsyncWaitHandle;
                // attempt to connect, if can't or fails then...
                if (wh.WaitOne(TimeSpan.FromMilliseconds(3000)))
                {
                    // The connected client is also stored in the shared Connection instance before
                    // sending.
                    Connection.Instance.client = client;

                    // send bytes to the printer
                    var data = zpl_array == null ? Encoding.Default.GetBytes(zpl) : zpl_array.ToArray();
                    var dataLength = data.Length;
                    NetworkStream ns = client.GetStream();
                    ns.Write(data, 0, dataLength);
                    client.EndConnect(ar);
                }
                else
                {
                    // report error and continue on
                    tmp = this.GetString(Resource.String.app_drukarka_nieosiagalna) + ": " + ip + " " + port;
                }
                client.Close();
            }
            catch (Exception ex)
            {
                // report error and continue on
                tmp = this.GetString(Resource.String.app_drukarkaerror) + ": " + ip + " " + port + "\n" + ex.Message;
            }

            // On failure, the screen returns to scanning only when count confirmation is off. With
            // confirmation on, the quantity step stays open so printing can be tried again. The
            // error text is shown in both cases.
            if (tmp != "")
            {
                if (!Parametry.Par501_potwierdzac_ilosc_etykiet)
                {
                    kod_zapisany = kod_szukany;
                    kod_szukany = "";
                    LoadKodInfo(kod_zapisany, this.GetString(Resource.String.app_drukarkaerror), false, -1);
                }
                this.localMessage.ShowMessage(tmp);
            }
            else
            {
                // On success, moving the code to kod_zapisany makes LoadKodInfo list the product
                // and reset to scanning with the "printed" message.
                kod_zapisany = kod_szukany;
                kod_szukany = "";
                LoadKodInfo(kod_zapisany, this.GetString(Resource.String.app_info_wydrukowano), false, -1);
                if (zpl_array != null)
                    this.localMessage.ShowMessage(this.GetString(Resource.String.app_info_uruchomdrukowanie));

            }
        }

        /// <summary>
        /// Finds the paired device named printer_name, opens an RFCOMM socket on its serial-port
        /// UUID, writes the payload, waits briefly for a reply and closes. Every failure ends with
        /// a message and the same screen-reset rules as the TCP/IP path.
        /// </summary>
        private async void PrintProduct_Bluetooth(string printer_name, string port, string zpl, byte[] zpl_array = null)
        {
            string tmp = "";
            BluetoothDevice bondedDevice = null;
            ParcelUuid serial_port_uuid = null;

            try
            {
                var bluetoothAdapter = BluetoothAdapter.DefaultAdapter;

                if (bluetoothAdapter != null)
                {
                    if (bluetoothAdapter.IsEnabled)
                    {
                        var bondedDevices = bluetoothAdapter.BondedDevices;

                        if (bondedDevices.Count > 0)
                        {
                            // pobieram zdefiniowanatą nazwę drukarki
                            foreach (var device in bondedDevices)
                            {
                                // The loop does not stop at a match, so when several paired
                                // devices share the name, the last one wins.
                                if (device.Name == printer_name)
                                {
                                    bondedDevice = device;
                                }
                            }

                            // zachodzę w głąb dalszej analizy, aby ustalić SerialPortUuid.

                            if (bondedDevice != null)
                            {
                                var uuids = bondedDevice.GetUuids();
                                foreach (var uuid in uuids)
                                {
                                    // Only the serial-port service UUID is accepted. If the device
                                    // does not report it, serial_port_uuid stays null, the next
                                    // line throws, and the outer catch reports a printer error.
                                    if (uuid.ToString() == "00001101-0000-1000-8000-00805f9b34fb")
                                    {
                                        serial_port_uuid = uuid;
                                    }
                                }

                                var bluetoothSocket = bondedDevice.CreateRfcommSocketToServiceRecord(serial_port_uuid.Uuid);
                                Task connectTask = bluetoothSocket.ConnectAsync();
                                Task timeoutTask = Task.Delay(3500);
                                // Whichever finishes first, connecting or a 3.5-second delay, ends
                                // the wait; IsConnected then decides whether anything is sent.
                                var anyTask = await Task.WhenAny(connectTask, timeoutTask);

                                if (bluetoothSocket.IsConnected)
                                {
                                    Par_46_outputstream = bluetoothSocket.OutputStream;
                                    Par_46_inputstream = bluetoothSocket.InputStream;
                                    var dataToPrint = zpl_array == null ? Encoding.Default.GetBytes(zpl) : zpl_array.ToArray();
                                    var dataLength = dataToPrint.Length;
                                    byte[] data_read = new byte[1024];
                                    await Par_46_outputstream.WriteAsync(dataToPrint, 0, dataToPrint.Length);
                                    Par_46_outputstream.Flush();
                                    try
                                    {

                                        // The printer's reply is awaited for up to 500 ms and then
                                        // ignored; only an exception while reading counts as an
                                        // error.
                                        IAsyncResult ar = Par_46_inputstream.BeginRead(data_read, 0, data_read.Length, null, null);
                                        System.Threading.WaitHandle wh = ar.AsyncWaitHandle;
                                        // attempt to connect, if can't or fails then...

                                        if (wh.WaitOne(TimeSpan.FromMilliseconds(500)))
                                        {
                                            int data_length = Par_46_inputstream.EndRead(ar);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        tmp = this.GetString(Resource.String.app_drukarkaerror) + ex.Message;

                                    }

                                    bluetoothSocket.Close();
                                    GC.Collect();
                                }
                                else
                                {
                                    tmp = this.GetString(Resource.String.app_drukarka_nieosiagalna);
                                }
                            }
                            else
                            {
                                tmp = this.GetString(Resource.String.app_drukarka_nieosiagalna) + ": " + printer_name;
                            }
                        }
                        else
                        {
                            tmp = this.GetString(Resource.String.app_info_nieparujezadnegourz);
                        }
                    }
                    else
                    {
                        tmp = this.GetString(Resource.String.app_bluetooth_enable);
                    }
                }
                else
                {
                    tmp = this.GetString(Resource.String.app_info_urzadzbezbluetooth);
                }
            }
            catch (Exception ex)
            {
                tmp = this.GetString(Resource.String.app_drukarkaerror) + ": " + printer_name + "  " + port + " \n " + ex.Message;
            }

            if (tmp != "")
            {
                if (!Parametry.Par501_potwierdzac_ilosc_etykiet)
                {
                    kod_zapisany = kod_szukany;
                    kod_szukany = "";
                    LoadKodInfo(kod_zapisany, this.GetString(Resource.String.app_drukarkaerror), false, -1);
                }
                this.localMessage.ShowMessage(tmp);
            }
            else
            {
                kod_zapisany = kod_szukany;
                kod_szukany = "";
                LoadKodInfo(kod_zapisany, this.GetString(Resource.String.app_info_wydrukowano), false, -1);
                if (zpl_array != null)
                    this.localMessage.ShowMessage(this.GetString(Resource.String.app_info_uruchomdrukowanie));
            }
        }

        // Loads DocTable1 information about the previously selected document for display in the list
        private void LoadKodInfo(string szukany_kod_temp, string komunikat, bool p9_po_akceptacji, int p9_wartosc)
        {
            SQLiteHelper dbhelper = new SQLiteHelper(this);
            String msgerror = "";
            bool nowy_kod_do_spisania = false;
            // Marks whether the code was found: 0 means found and 3 means not found.
            int jakie_kody2 = 3;

            try
            {
                //daliej opracowanie szukany_kod_temp 
                if (!string.IsNullOrEmpty(szukany_kod_temp) && szukany_kod_temp == txtOdczytanyKod.Text)
                {
                    //ważenie standardowe
                    BarcodeInUse barcodeInUse = JWeightBarcode_SetBarcodeInUse(szukany_kod_temp);
                    // A valid weight code is searched under its ReturnCode. On a parse error,
                    // InputCode is "", so the search is empty and the screen resets.
                    if (string.IsNullOrEmpty(barcodeInUse.Error) && barcodeInUse.WeighterCodeContent != null)
                    {
                        szukany_kod_temp = barcodeInUse.WeighterCodeContent.ReturnCode;
                    }
                    else
                    {
                        szukany_kod_temp = barcodeInUse.InputCode;
                    }

                    // informacja z nazwa kodu jak nie odnaleziono
                    if (!string.IsNullOrEmpty(barcodeInUse.Error))
                    {
                        // On a parse error, the message becomes the read-ok hint.
                        komunikat = GetString(Resource.String.app_info_odczytkoduok);
                    }
                }

                // pobieranie danych
                //----------------------
                listDocInfoItems = dbhelper.GetDocById(Parametry.DocId);
                lv_docinfo.Adapter = new SQLiteBaseAdapter_ReadDocInfo(this, listDocInfoItems);

                // The message is passed into the lookup together with the code.
                listItems = dbhelper.GetReadCodeInfoSimple(szukany_kod_temp, Parametry.DocId, komunikat);
                lv.Adapter = NewAdapter(listItems);
                //----------------------

                iloscPozNaDokumencie = 0;
                iloscSpisano = 0;
                iloscSpisanoGrupa = 0;
                iloscZadano = 0;

                // sprawdzenie czy produkt był spisany
                if (szukany_kod_temp.Length > 0 && kod_zapisany == "")
                {
                    // po zwazeniu
                    if (!p9_po_akceptacji)
                    {
                        // The first row's name equal to "? " plus b_spojnik2 means the code was
                        // not found. Only a found product opens the quantity controls.
                        jakie_kody2 = listItems[0].Nazwa != "? " + this.GetString(Resource.String.b_spojnik2) ? 0 : 3;

                        // A valid weight code whose weight or price has not yet been entered opens
                        // the dialog and returns. The quantity step and the clearing of the code
                        // field wait until the dialog calls back.
                        if (this.barcodeInUse != null && this.barcodeInUse.WeighterCodeContent != null && this.barcodeInUse.WeighterCodeContent.IsValidCode && this.barcodeInUse.IsAfterInput == false)
                        {
                            JWeightBarcode_InputWeightOrPrice(listItems[0]);
                            return;
                        }

                        if (jakie_kody2 == 0)
                        {
                            nowy_kod_do_spisania = true;
                        }
                    }
                    else
                    {
                        nowy_kod_do_spisania = true;
                    }

                    if (nowy_kod_do_spisania)
                    {

                        // Remembered so that cancel, print and Back can return to this code.
                        kod_szukany = szukany_kod_temp;
                        ShowImagerButtonReader(false);

                        // po akceptacji odczytu etykiety

                        // spisanie
                        tblrowIlosc.Visibility = ViewStates.Visible;
                        tblrowBedzie.Visibility = ViewStates.Visible;
                        btnPrint.Visibility = ViewStates.Visible;
                        btnCancel.Visibility = ViewStates.Visible;

                        // The quantity starts at 1 and is fully selected, so the first key typed
                        // replaces it.
                        txtIlosc.Text = "1"; // wpisuje 1
                        txtIlosc.SelectAll();

                        //  ustawienie focus na wpisanie ilości
                        txtIlosc.RequestFocus();

                        // Depending on the parameter, the on-screen keypad or the system keyboard
                        // is shown for the quantity.
                        if (Parametry.Par0_mala_klawiatura_numeryczna == true)
                        {
                            //zamienna klawiatyra na numeryczna
                            tblrowsKeyboard.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            //pojawienie się samej klawiatyry aby nie zakrywać ekranu
                            ShowKeyboard(txtIlosc);
                        }

                        // Navigation, reading and menu are locked during the quantity step; the
                        // reset branch below unlocks them.
                        btnBack.Enabled = false;
                        btnMenu.Enabled = false;
                        //zablokowanie btnAfterRead - odczyt z dpf - bez sensu by byl tu
                        btnAfterRead.Enabled = false;

                        // kody wpisywane na bieżąco
                        // odczyt z ręcznego wpisu może być innym typem kodu jak na etykiecie..., przez co wychodzi, 
                        // że jeżeli jest odczyt w słupku, to nie będzie możliwa edycja kodu, a i tak nie po to wchodzę w słupek
                        // aby robić odczyty ręczne..
                        txtOdczytanyKod.Enabled = false;
                        btnDocPos.Enabled = false;

                        Par54_niepokazuj_zbednych_Method(false);

                        // dodane żeby można było drukować bez potwierdzenia po odczycie etykiety
                        if (!Parametry.Par501_potwierdzac_ilosc_etykiet)
                        {
                            btnPrint.CallOnClick();// przycisk Drukuj etykietę
                        }

                    }
                }
                else
                {
                    // Reset branch: clears the pending code, restores the scanning layout and
                    // scrolls to the top.
                    kod_zapisany = "";

                    // wyłączam odczyt w słupku
                    Par54_niepokazuj_zbednych_Method(true);
                    ShowImagerButtonReader(true);
                    activityScrollView.FullScroll(FocusSearchDirection.Up);
                    tblrowIlosc.Visibility = ViewStates.Invisible;
                    tblrowBedzie.Visibility = ViewStates.Invisible;
                    tblrowsKeyboard.Visibility = ViewStates.Invisible;
                    btnPrint.Visibility = ViewStates.Invisible;
                    btnCancel.Visibility = ViewStates.Invisible;
                    btnBack.Enabled = true;
                    btnMenu.Enabled = true;
                    btnAfterRead.Enabled = true;
                    txtOdczytanyKod.Enabled = true;
                    btnDocPos.Enabled = true;
                    // ustawienie focus na odczyt kodu i schowanie klawiatury
                    txtOdczytanyKod.RequestFocus();
                    HideKeyboard(txtOdczytanyKod);
                }

                // Even after a reset, the code is kept as the searched code, and a non-empty code
                // field is cleared for the next read.
                kod_szukany = szukany_kod_temp;
                if (txtOdczytanyKod.Text != "")
                {
                    txtOdczytanyKod.Text = "";
                }

            }
            catch (Exception ex)
            {
                msgerror = ex.Message;
            }
            finally
            {
                dbhelper.Close();
            }
        }

        #region skaner
        /// <summary>
        /// Opens the camera scanner. cameraSkanerInUse stays true while it is open, which makes
        /// GetFtpCanCheckNow block syncs. A cancelled scan (null result) or an error clears the
        /// flag.
        /// </summary>
        private async void RunSkanerAsync()
        {
            txtOdczytanyKod.Text = "";

            try
            {
                cameraSkanerInUse = true;
                MobileBarcodeScanner scanner = new MobileBarcodeScanner();

                ZXing.Result result = await scanner.Scan();

                if (result != null)
                {
                    cameraSkanerInUse = false;
                    txtOdczytanyKod.Text = (result).ToString();

                    // Camera reads count toward the demo limit like typed ones. Over the limit,
                    // the code is parked and the screen resets, the same as with the read button.
                    if (!DemoPrzekroczonaIlosc())
                    {
                        SoundMy.soundPoolGlobal.Play(SoundMy.smGlobal[2], 1, 1, 1, 0, 1f);

                        LoadKodInfo(txtOdczytanyKod.Text, this.GetString(Resource.String.app_info_odczytanykod), false, -1);
                    }
                    else
                    {
                        kod_zapisany = txtOdczytanyKod.Text;
                        kod_szukany = "";
                        localMessage.ShowMessage(Parametry.DistributionChangeDEMO(this.GetString(Resource.String.app_info_demo)));
                        LoadKodInfo("", Parametry.DistributionChangeDEMO(this.GetString(Resource.String.app_info_demo)), false, -1);
                    }
                }
                else
                {
                    cameraSkanerInUse = false;
                }
            }
            catch (Exception ex)
            {
                Android.Widget.Toast.MakeText(this.ApplicationContext, ex.Message, ToastLength.Long).Show();
                cameraSkanerInUse = false;
            }
        }
        #endregion

        #region Zwazanie

        /// <summary>
        /// Callback of the weight/price dialog. Empty input cancels back to scanning. Otherwise the
        /// value is parsed and the weight code is rebuilt with it, and on success LoadKodInfo looks
        /// up the returned code.
        /// </summary>
        private void AfterInputWeightOrPrice(Table_ReadCodeInfoSimple productInfo, string inputValue, EditText editText)
        {
            try
            {
                if (string.IsNullOrEmpty(inputValue))
                {
                    LoadKodInfo("", this.GetString(Resource.String.app_info_odczytkoduok), false, -1);
                    HideKeyboard(editText);
                    this.inputDialogIsShow = false;
                    // Setting kod_szukany before Cancel makes the cancel handler list this product
                    // again while returning to scanning.
                    kod_szukany = productInfo.KodKreskowy;
                    btnCancel.CallOnClick();
                    return;
                }

                this.inputDialogIsShow = false;
                // Unparsable input throws into the catch below, which does nothing;
                // inputDialogIsShow is already false by then.
                decimal inputValue2 = decimal.Parse(inputValue.Replace(Par_przecinek_nook_char, Par_przecinek_ok_char));
                BarcodeInUse barcodeInUse = this.JWeightBarcode_SetBarcodeInUseWeight(this.barcodeInUse, inputValue2);
                if (barcodeInUse != null && string.IsNullOrEmpty(barcodeInUse.Error))
                {
                    string komunikat = this.GetString(Resource.String.app_info_odczytdanychwagowych) + ": " + System.Environment.NewLine + $"{this.GetString(Resource.String.app_info_odczytdanychwagowych_masa_cena)}: {inputValue2}{System.Environment.NewLine}" + this.GetString(Resource.String.app_info_odczytdanychwagowych_przekazany_kod) + ": " + barcodeInUse.WeighterCodeContent.SourceCode;
                    // Unless ReturnCode matches the text still in the code field, LoadKodInfo
                    // skips weight parsing, so IsAfterInput stays true and the dialog is not
                    // opened again.
                    LoadKodInfo(this.barcodeInUse.WeighterCodeContent.ReturnCode, komunikat, false, -1);
                }
                else
                {
                    LoadKodInfo("", this.GetString(Resource.String.app_info_odczytkoduok), false, -1);
                    HideKeyboard(editText);
                }
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// Opens a dialog that cannot be dismissed without a button, asking for the weight or price
        /// of a weight-code product. "Next" passes the entry to AfterInputWeightOrPrice; cancel
        /// returns to scanning with the product listed.
        /// </summary>
        public void JWeightBarcode_InputWeightOrPrice(Table_ReadCodeInfoSimple productInfo)
        {
            LayoutInflater factory = LayoutInflater.From(this);
            View weightOrPriceInputView = factory.Inflate(Resource.Layout.InputNumberForDialog, null);
            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);


            alert.SetTitle(this.GetString(Resource.String.app_info_etykieta_z_koduwagowego) ?? "");
            string dialogMessage = this.GetString(Resource.String.app_info_odczytkodu) + ": " + productInfo.KodKreskowy + "\n"
                    + productInfo.Nazwa + "\n"
                    + this.GetString(Resource.String.app_bu) + ": " + productInfo.Jednostka + "\n\n" + this.GetString(Resource.String.app_info_podajwwcenezakg);
            alert.SetMessage(dialogMessage);

            alert.SetView(weightOrPriceInputView);
            EditText userdata = weightOrPriceInputView.FindViewById<EditText>(Resource.Id.txtCenaMasa);
            // The input starts at "1", fully selected, so typing replaces it.
            userdata.Text = "1";
            userdata.SelectAll();
            userdata.RequestFocus();

            alert.SetCancelable(false)
                .SetPositiveButton(this.GetString(Resource.String.app_dalej), delegate (object e, DialogClickEventArgs i)
                {
                    AfterInputWeightOrPrice(productInfo, userdata.Text, userdata);
                })
                .SetNeutralButton(this.GetString(Resource.String.app_anuluj), delegate (object e, DialogClickEventArgs i)
                {
                    alert.Dispose();
                    inputDialogIsShow = false;
                    HideKeyboard(userdata);
                    kod_szukany = productInfo.KodKreskowy;
                    btnCancel.CallOnClick();
                });
            Android.App.Dialog dlg = alert.Create();

            // The flag blocks Enter-triggered reads until a button clears it.
            inputDialogIsShow = true;
            dlg.Show();
            ShowKeyboard(userdata);
        }

        /// <summary>
        /// Reads the weight-code formats stored in the database, one per line ("\r\n" or "\n"),
        /// into definitions. Any exception leaves weight codes disabled.
        /// </summary>
        private void JWeightBarcode_SetFormats()
        {
            try
            {
                SQLiteHelper dbhelper = new SQLiteHelper(this);
                string formats = dbhelper.GetWeightBarcodeFormats();
                List<string> sl = formats.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).ToList();
                weighterCodeDefintionService = new WeighterCodeDefintionService();
                weighterCodeDefintionList = weighterCodeDefintionService.GetFromFormatCodes(sl);
                weighterCodeIsEnabled = true;
            }
            catch (Exception)
            {
                weighterCodeIsEnabled = false;
            }
        }

        private BarcodeInUse JWeightBarcode_SetBarcodeInUse(string searchCode)
        {
            // Weight parsing applies only to the weight label (LabelInUse 1); any other label
            // keeps the code as typed.
            if (LabelInUse != 1)
            {
                barcodeInUse = new BarcodeInUse { InputCode = searchCode };
                return barcodeInUse;
            }


            try
            {
                CodeBuilder codeBuilder = new CodeBuilder(weighterCodeDefintionList);
                // The code is parsed with weight 0; the real value arrives later through the
                // dialog.
                IWeighterCodeContent weighterCodeContent = codeBuilder.BuildEAN13(searchCode, (decimal)0);
                barcodeInUse = new BarcodeInUse { InputCode = searchCode, WeighterCodeContent = (WeighterCodeContent)weighterCodeContent };
                return barcodeInUse;
            }
            catch (Exception ex)
            {
                string inf = this.GetString(Resource.String.app_info_odczytdanychwagowych) + ":" + System.Environment.NewLine
                    + (searchCode) + System.Environment.NewLine
                    + this.GetString(Resource.String.app_info_blednakoduwagowego) + ":" + System.Environment.NewLine
                    + ex.Message;
                localMessage.ShowMessage(inf);
                // A code that does not parse shows a message and leaves InputCode empty with the
                // error text, which sends LoadKodInfo to its reset branch.
                barcodeInUse = new BarcodeInUse { InputCode = "", Error = ex.Message };
                return barcodeInUse;
            }
        }

        /// <summary>
        /// Rebuilds the weight code from its input code and the entered value, and marks it
        /// entered. The same object is updated and stored back in the barcodeInUse field, also when
        /// an error occurs.
        /// </summary>
        private BarcodeInUse JWeightBarcode_SetBarcodeInUseWeight(BarcodeInUse _barcodeInUse, decimal inputWeightOrPrice)
        {

            try
            {
                CodeBuilder codeBuilder = new CodeBuilder(weighterCodeDefintionList);
                IWeighterCodeContent weighterCodeContent = codeBuilder.BuildEAN13(_barcodeInUse.InputCode, inputWeightOrPrice);
                _barcodeInUse.WeighterCodeContent = (WeighterCodeContent)weighterCodeContent;
                _barcodeInUse.IsAfterInput = true;
                _barcodeInUse.Error = null;
                barcodeInUse = _barcodeInUse;
                return barcodeInUse;
            }
            catch (Exception ex)
            {
                string inf = this.GetString(Resource.String.app_info_odczytdanychwagowych) + ":" + System.Environment.NewLine
                    + (inputWeightOrPrice) + System.Environment.NewLine
                    + this.GetString(Resource.String.app_info_blednakoduwagowego) + ":" + System.Environment.NewLine
                    + ex.Message;
                localMessage.ShowMessage(inf);
                _barcodeInUse.Error = ex.Message;
                barcodeInUse = _barcodeInUse;
                return barcodeInUse;
            }
        }
        #endregion

        /// <summary>
        /// Menu label numbers 2 to 6 map to their enum values, and anything else maps to Standard.
        /// </summary>
        protected virtual Parametry.EnumLabels GetEnumLabels(int i)
        {
            if (i == 2)
                return Parametry.EnumLabels.Standard2;
            else if (i == 3)
                return Parametry.EnumLabels.Standard3;
            else if (i == 4)
                return Parametry.EnumLabels.Standard4;
            else if (i == 5)
                return Parametry.EnumLabels.Standard5;
            else if (i == 6)
                return Parametry.EnumLabels.Standard6;
            else
                return Parametry.EnumLabels.Standard;
        }

        /// <summary>
        /// This turns the stored Par55 value back into a file number: 3 gives 2, 4 gives 3, 5 gives
        /// 4, 6 gives 5, 7 gives 6, and anything else gives 1.
        /// </summary>
        protected virtual int GetEnumLabelsInLabelFormatName(int i)
        {
            if (i == 3)
                return 2;
            else if (i == 4)
                return 3;
            else if (i == 5)
                return 4;
            else if (i == 6)
                return 5;
            else if (i == 7)
                return 6;
            else
                return 1;
        }
        #endregion

    }
}
