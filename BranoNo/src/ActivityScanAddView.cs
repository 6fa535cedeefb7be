/*
 * Takes a barcode from three sources (a reader typing into the text field and ending with Enter,
 * the accept button, or the ZXing camera scanner), looks it up in the local SQLite database for
 * the current document `Parametry.DocId`, and shows the document header and the code details in
 * two lists. Every path first checks the demo read limit and then goes through `LoadKodInfo`,
 * which queries the database and can retry through GS1-128 analysis. It also resets the input
 * field and buttons for the next read. Settings come from the static `Parametry`, and the demo
 * read counter kept there is shared beyond this activity.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.IO;
using BranoNo.Configuration;
using BranoNo.DataStructures;
using BranoNo.Services;
using BranoNo.Services.LocalDB;
using BranoNo.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Timers;
using ZXing.Mobile;
using static Android.Views.View;
using static Android.Widget.AdapterView;

namespace BranoNo
{
    /// <summary>
    /// SingleTask launch mode keeps a single instance of this screen in its task, and the
    /// orientation is fixed to portrait.
    /// </summary>
    [Activity(Label = "Weryfikacja", Theme = "@android:style/Theme.DeviceDefault.Light.NoActionBar.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTask)]

    public class ActivityScanAddView : Activity
    {
        /// <summary>
        /// Built in OnCreate with this activity as context and used only by LoadKodInfo when
        /// `Par514_Analyze_GS128_In_Veryfication` is on.
        /// </summary>
        GS1128Service gS1128Service;

        System.Net.Sockets.TcpClient Par_46_client;
        System.Net.Sockets.NetworkStream Par_46_stream;
        System.IO.Stream Par_46_outputstream;
        System.IO.Stream Par_46_inputstream;


        /// <summary>
        /// kod_szukany holds the last code LoadKodInfo finished with, or is emptied when the demo
        /// limit blocks a read; kod_zapisany keeps a blocked code only until the following
        /// LoadKodInfo clears it.
        /// </summary>
        string kod_szukany = "";
        string kod_zapisany = "";
        /// <summary>
        /// Starting values only; SprawdzPrzecinek overwrites them from the current culture during
        /// OnCreate.
        /// </summary>
        string Par_przecinek_ok_char = ".";
        string Par_przecinek_nook_char = ",";

        Button btnSearch;
        Button btnDocPos;
        Button btnAfterRead;
        Button btnCancel;
        ImageButton btnSkaner;
        ImageButton btnBack;

        TextView txtapp_info;
        TextView txtKomunikat;
        ListView lv;
        ListView lv_docinfo;

        //zmienne z activityReceive
        private static String SCAN = "com.google.zxing.client.android";
        private bool enter_po_odczycie = false;
        private bool jest_massage = false;
        System.Timers.Timer t;

        float iloscSpisano;
        float iloscZadano;
        float iloscSpisanoGrupa;

        int iloscPozNaDokumencie;

        IList<Table_ReadCodeInfoSimple> listItems;
        IList<DocTable1> listDocInfoItems;

        bool Par_local_pokazywac_imager;
        bool Par_local_demo;

        EditText txtOdczytanyKod;

        Message localMessage;

        private readonly string LOGTAG = typeof(ActivityScanAddView).Name;
        /// <summary>
        /// SetUpActivityElements must run before any handler is attached, because it assigns
        /// txtOdczytanyKod, the buttons and the lists used below.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            gS1128Service = new GS1128Service(this);

            SetContentView(Resource.Layout.ScanAddView);
            localMessage = new Message(this);

            SetUpActivityElements();

            // A hardware reader used as a keyboard ends each code with Enter, which the KeyPress
            // handler turns into a click on the accept button.
            txtOdczytanyKod.KeyPress += TxtOdczytanyKod_KeyPress;
            txtOdczytanyKod.RequestFocus();

            txtOdczytanyKod.Click += async (e, i) => ShowKeyboard(txtOdczytanyKod);

            // The global parameters are copied once here, so later changes to `Parametry` do not
            // affect this screen until it is created again.
            Par_local_pokazywac_imager = Parametry.Par0_pokazywac_scan_from_imager;
            Par_local_demo = Parametry.Par0_demo1_weryfikacja;

            if (Par_local_demo)
            {
                txtapp_info.Text = GetString(Resource.String.weryfikacja1) + " - " + GetString(Resource.String.weryfikacja2) + " " + Parametry.DistributionChangeDEMO(GetString(Resource.String.version_app));

                localMessage.ShowMessage(Parametry.DistributionChangeDEMO(GetString(Resource.String.w1)), true);
            }

            if (Par_local_pokazywac_imager) {
                // ZXing must be initialised with the Application before RunSkanerAsync creates a
                // scanner.
                MobileBarcodeScanner.Initialize(Application);
                btnSkaner.Visibility = Android.Views.ViewStates.Visible;
            }
            else btnSkaner.Visibility = Android.Views.ViewStates.Invisible;

            ShowImagerButtonReader(true);

            btnBack.Click += (object sender, EventArgs e) => { this.Finish(); };
            // Accept logic: with text present and the demo limit not reached, the code is loaded
            // and the first result row is painted red. With text present but the limit exceeded,
            // only the demo message is shown. With an empty field nothing happens, and because of
            // `&&` the demo counter is not incremented.
            btnAfterRead.Click += async (object sender, EventArgs e) =>
            {
                HideKeyboard(txtOdczytanyKod);

                if (txtOdczytanyKod.Text != "" && !DemoPrzekroczonaIlosc()) {

                    LoadKodInfo(txtOdczytanyKod.Text, GetString(Resource.String.kod_odczytany), false, -1);

                    // The first-row view comes from the adapter that LoadKodInfo just set; the
                    // message TextView id differs between the GS1 view adapter layout and the
                    // simple adapter layout.
                    View firstItem = lv.Adapter.GetView(0, null, null);
                    txtKomunikat = (TextView)firstItem.FindViewById(Parametry.Par514_Analyze_GS128_In_Veryfication ? Resource.Id.txtKomunikat : Resource.Id.Tv_komunikat);
                    firstItem.SetBackgroundColor(Color.Red);
                    txtKomunikat.SetBackgroundColor(Color.Red);

                } else if (txtOdczytanyKod.Text != "") {

                    //wyswietlenie 10 pierwszych odczytow
                    kod_zapisany = txtOdczytanyKod.Text;
                    // Emptying kod_szukany and loading with an empty code shows the list with the
                    // demo message instead of the blocked code.
                    kod_szukany = "";
                    localMessage.ShowMessage(Parametry.DistributionChangeDEMO(GetString(Resource.String.w1)) + " \n" + kod_zapisany, true);
                    LoadKodInfo("", Parametry.DistributionChangeDEMO(GetString(Resource.String.w1)), false, -1);

                }
            };

            btnSkaner.Click += async (object sender, EventArgs e) => RunSkanerAsync();

            // Must run before anything depends on the separator characters.
            SprawdzPrzecinek();

            LoadKodInfo(txtOdczytanyKod.Text, GetString(Resource.String.czekam_na_odczyt), false, -1);

            // One-shot timer: t_Elapsed stops it on its first tick, so the keyboard is hidden
            // once, about 500 ms after start.
            t = new System.Timers.Timer();
            t.Interval = 500; // in miliseconds
            t.Elapsed += new System.Timers.ElapsedEventHandler(t_Elapsed);

            //start obsługi focusu na barceode input
            if (Parametry.Par52_focus_OnBarcodeInput)
                t.Start();
        }

        //  **********************************************************************************
        //  SET UP
        //  **********************************************************************************
        void SetUpActivityElements()
        {
            btnAfterRead = FindViewById<Button>(Resource.Id.btnAddViewOk);
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBackAddView);
            btnSkaner = FindViewById<ImageButton>(Resource.Id.imBtnScanner);

            txtOdczytanyKod = FindViewById<EditText>(Resource.Id.edTxtKodSzukany);
            txtapp_info = FindViewById<TextView>(Resource.Id.txt_app_info);
            lv = FindViewById<ListView>(Resource.Id.listView);
            lv_docinfo = FindViewById<ListView>(Resource.Id.listView_docinfo);

            //pole odczytowe klawiatura lub czytnik TH
            if (!Parametry.Par52_focus_OnBarcodeInput)
                txtOdczytanyKod.SetRawInputType(InputTypes.Null);

            txtapp_info.Text = GetString(Resource.String.weryfikacja1) + " - " + GetString(Resource.String.weryfikacja2);
            txtOdczytanyKod.Hint = GetString(Resource.String.czekam_na_odczyt);
        }

        //  **********************************************************************************
        //  demo limit odczytow
        //  **********************************************************************************
        private bool DemoPrzekroczonaIlosc()
        {
            bool demo = false;
            // Worked example: with the shared counter at 10, this call raises it to 11, which is
            // greater than 10, so the read is refused. The first ten demo reads pass, and every
            // later call keeps incrementing and refusing.
            int modul_ilosc_dostepnych_odczytow = 10;

            //przekroczona dla DEMO ilość odczytów
            if (Par_local_demo)
            {
                Parametry.Par0_demo1_weryfikacja_ilosc_odczytow++;
                if (Parametry.Par0_demo1_weryfikacja_ilosc_odczytow > modul_ilosc_dostepnych_odczytow)
                    demo = true;
            }
            return demo;
        }

        //  **********************************************************************************
        //  KOMPATYBILNOŚĆ CZYTNIKÓW POLSKA
        //  **********************************************************************************
        private void SprawdzPrzecinek()
        {
            // 1.1 formatted under the current culture gives "1.1" or "1,1", and removing every "1"
            // leaves just the decimal separator. The opposite character becomes
            // Par_przecinek_nook_char. Any other result leaves that field unchanged.
            double dTest1 = 1.1;

            Par_przecinek_ok_char = dTest1.ToString().Replace("1", "");

            if (Par_przecinek_ok_char == ".")
                Par_przecinek_nook_char = ",";
            else if (Par_przecinek_ok_char == ",")
                Par_przecinek_nook_char = ".";
        }

        //  **********************************************************************************
        //  PODMIANA GŁOWICY CZYTAJĄCEJ (Z KLAWIATURY NA IMAGER)
        //  **********************************************************************************        
        private void ShowImagerButtonReader(bool pokaz)
        {
            //widocznosc w zaleznosci od parametrów globalnych
            if (Par_local_pokazywac_imager & pokaz)
                btnSkaner.Visibility = Android.Views.ViewStates.Visible;
            else
                btnSkaner.Visibility = Android.Views.ViewStates.Invisible;
        }

        //  **********************************************************************************
        //  TIMER: UKRYCIE KLAWIATURY
        //  **********************************************************************************
        protected void t_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first makes the timer fire only once even though it would otherwise repeat
            // every interval.
            t.Stop();
            HideKeyboard(txtOdczytanyKod);
        }


        public void ShowKeyboard(View pView)
        {
            pView.RequestFocus();
            // Focus is requested before the input method manager is asked to show the keyboard for
            // this view.
            var imm = Application.GetSystemService(Context.InputMethodService) as InputMethodManager;
            imm.ShowSoftInput(pView, ShowFlags.Forced);
            imm.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
        }

        public void HideKeyboard(View pView)
        {
            var imm = Application.GetSystemService(Context.InputMethodService) as InputMethodManager;
            imm.HideSoftInputFromWindow(pView.WindowToken, 0);
        }

        public override void OnBackPressed()
        {
            // The hardware Back key goes through the same click handler as the on-screen back
            // button, which finishes the activity.
            this.btnBack.CallOnClick();
        }

        private void TxtOdczytanyKod_KeyPress(object sender, KeyEventArgs e)
        {
            // Enter sets the flag and runs the accept handler. Any other key is marked unhandled
            // so the EditText processes it as normal text.
            if (e.KeyCode == Keycode.Enter)
            {
                enter_po_odczycie = true;
                btnAfterRead.CallOnClick();
            }
            else
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Opens a new SQLiteHelper on each call and closes it in finally. Reloads the document
        /// header for `Parametry.DocId`, then the rows for the given code with `komunikat` as the
        /// status text. If an exception occurs, only its message is shown: the buttons, the field
        /// and kod_szukany are then left as they were.
        /// </summary>
        private void LoadKodInfo(string szukany_kod_temp, string komunikat, bool p9_po_akceptacji, int p9_wartosc)
        {
            SQLiteHelper db_bazadanych = new SQLiteHelper(this);
            var kod_serial = "";

            try
            {
                listDocInfoItems = db_bazadanych.GetDocById(Parametry.DocId);
                lv_docinfo.Adapter = new SQLiteBaseAdapter_ReadDocInfo(this, listDocInfoItems);

                listItems = db_bazadanych.GetReadCodeInfoSimple(szukany_kod_temp, Parametry.DocId, komunikat);

                if (Parametry.Par514_Analyze_GS128_In_Veryfication)
                {
                    string _UNKNOWN_BARCODE = "? " + GetString(Resource.String.b_spojnik2);
                    var gs1Status = gS1128Service.GS1128BarcodeAnalyze(szukany_kod_temp);

                    if (gs1Status.DateExceeded)
                        localMessage.ShowMessage(gs1Status?.Info, true);

                    // GS1 fallback: only when the analysis found an IZ_01 or IZ_02 value and the
                    // first row carries the unknown-barcode name is the lookup repeated with that
                    // extracted code.
                    if (!string.IsNullOrEmpty(gs1Status?.IZ_01) || !string.IsNullOrEmpty(gs1Status?.IZ_02))
                    {
                        if (listItems.FirstOrDefault().Nazwa == _UNKNOWN_BARCODE)
                        {
                            string _GtinCode = !string.IsNullOrEmpty(gs1Status?.IZ_01) ? gs1Status?.IZ_01 : gs1Status?.IZ_02;

                            // A 14-digit GTIN with a leading zero is cut to 13 digits. For
                            // example, 05901234123457 becomes 5901234123457 before the second
                            // lookup.
                            if (_GtinCode?.Length == 14 && $"{_GtinCode[0]}" == "0")
                                _GtinCode = _GtinCode.Substring(1, 13);

                            //Get info by artykul kod                                
                            listItems = db_bazadanych.GetReadCodeInfoSimple(_GtinCode, Parametry.DocId, komunikat);

                            //gs1_128 barcode description
                            listItems.FirstOrDefault().KodKreskowy = szukany_kod_temp;
                        }
                    }

                    lv.Adapter = new SQLiteBaseAdapter_ReadCodeInfoSimpleView(this, listItems, true, gs1Status, true);
                }
                else
                    lv.Adapter = new SQLiteBaseAdapter_ReadCodeInfoSimple(this, listItems, true);

                // After a successful load, the screen is re-enabled and the blocked code is
                // dropped, ready for the next read.
                kod_zapisany = "";
                ShowImagerButtonReader(true);

                btnBack.Enabled = true;
                btnAfterRead.Enabled = true;
                txtOdczytanyKod.Enabled = true;
                txtOdczytanyKod.RequestFocus();
                HideKeyboard(txtOdczytanyKod);

                kod_szukany = szukany_kod_temp;

                //clear tekst window and focus
                if (txtOdczytanyKod.Text != "")
                {
                    txtOdczytanyKod.Text = "";
                }
            }
            catch (Exception ex)
            {
                localMessage.ShowMessage(ex.Message, true);
            }
            finally
            {
                db_bazadanych.Close();
            }
        }

        /// <summary>
        /// async void: exceptions from the scanner or the lookup are caught here and shown as a
        /// long Toast, because callers cannot observe them.
        /// </summary>
        private async void RunSkanerAsync()
        {
            txtOdczytanyKod.Text = "";

            try
            {
                var scanner = new MobileBarcodeScanner();
                {
                    ZXing.Result result = await scanner.Scan();

                    // A null result means the scanner returned no code, and the screen is left
                    // unchanged.
                    if (result != null)
                    {
                        txtOdczytanyKod.Text = result.ToString();
                        if (!DemoPrzekroczonaIlosc())
                        {
                            // SoundPool.Play uses sound index 2 from the shared pool at full
                            // left/right volume, priority 1, with no loop and normal rate; it
                            // plays only for reads within the demo limit.
                            SoundMy.soundPoolGlobal.Play(SoundMy.smGlobal[2], 1.0f, 1.0f, 1, 0, 1f);
                            LoadKodInfo(txtOdczytanyKod.Text, GetString(Resource.String.kod_odczytany), false, -1);
                        }
                        else
                        {
                            //wyswietlenie 10 pierwszych odczytow
                            kod_zapisany = txtOdczytanyKod.Text;
                            kod_szukany = "";
                            localMessage.ShowMessage(Parametry.DistributionChangeDEMO(GetString(Resource.String.w1)) + " " + kod_zapisany, true);

                            LoadKodInfo("", Parametry.DistributionChangeDEMO(GetString(Resource.String.w1)), false, -1);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Toast.MakeText(ApplicationContext, e.Message, ToastLength.Long).Show();
            }
        }
    }
}
