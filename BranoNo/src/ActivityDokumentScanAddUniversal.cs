/*
 * Reads barcodes into the current document and saves each one as a position in the local SQLite
 * database. A barcode arrives as scanner Enter, as typed text confirmed by a button, from the
 * ZXing camera scanner, or as a code passed in from the position list. OdczytKodu calls
 * LoadKodInfo, which loads the document and the code's row into fields. It then applies the demo
 * limit and the chained allow, deny or ask rules of Zezwol, and hands over to PoOdczycie.
 * PoOdczycie either saves at once or opens a quantity panel whose Save calls Zapisz. Every save,
 * refusal or cancel ends in LoadKodInfo, which reloads the fields and puts the screen back into
 * waiting for the next read.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using BranoNo.Configuration;
using BranoNo.DataStructures;
using BranoNo.Services.LocalDB;
using BranoNo.Utilities;
using System;
using System.Collections.Generic;
using ZXing.Mobile;

namespace BranoNo
{
    /// <summary>
    /// SingleTop means a launch while this activity is already on top reuses it instead of stacking
    /// a second copy.
    /// </summary>
    [Activity(Label = "Dokument", LaunchMode = Android.Content.PM.LaunchMode.SingleTop,
        ScreenOrientation = ScreenOrientation.Portrait, Theme = "@android:style/Theme.DeviceDefault.Light.NoActionBar.Fullscreen")]
    public class ActivityDokumentScanAddUniversal : Activity
    {
        // komunikaty wiersza odczytu, SQLiteBaseAdapter_ReadCodeInfo koloruje je po treści
        const string KOM_ZAPISZ = "ZAPISZ ILOŚĆ", KOM_ZAPISANO = "ZAPISANO", KOM_NIEZAPISANO = "NIEZAPISANO !",
            KOM_ANULOWANO = "ANULOWANO ZAPIS", KOM_DEMO = "NIEZAPISANO DEMO!";
        // reguły p9/p10 z typu dokumentu: 0 - nie pozwalac, 1 - pytac, 2 - pozwalac
        const int NIE = 0, PYTAJ = 1, TAK = 2;

        ImageButton btnBack, btnMenu, btnDocPos, btnSkaner, btnAfterRead, btnCancel;
        Button btnSavePos;
        Button btnKey1, btnKey2, btnKey3, btnKey4, btnKey5, btnKey6, btnKey7, btnKey8, btnKey9, btnKey0, btnKeyprzecinek, btnKeyminus, btnKeycofnij;
        EditText txtOdczytanyKod, txtIlosc;
        TextView txtapp_info, txtBedzie, txtBedzieGrupa;
        TableRow tblrowIlosc, tblrowBedzie;
        TableLayout tblrowsKeyboard;
        RelativeLayout relativeLayout_menu;
        ListView lv, lv_docinfo;
        /// <summary>
        /// Replaced by every LoadKodInfo call; row 0 is the code just read, and the rest of the
        /// class reads only that row.
        /// </summary>
        IList<Table_ReadCodeInfo> listItems;
        IList<DocTable1> listDocInfoItems;
        /// <summary>
        /// While its message is shown (IsShow), OdczytKodu ignores new reads, so a refusal cannot
        /// be skipped by scanning again.
        /// </summary>
        BranoNo.Utilities.Message localMessage;
        /// <summary>
        /// Hides the keyboard half a second after start; it only runs when the barcode field takes
        /// focus.
        /// </summary>
        System.Timers.Timer t;

        /// <summary>
        /// Empty means no code is pending; Zapisz refuses to save while it is empty.
        /// </summary>
        string kod_szukany = "";
        /// <summary>
        /// Parsed by LoadKodInfo from row 0; a missing or unparseable value leaves 0, so a new code
        /// counts from zero.
        /// </summary>
        float iloscSpisano, iloscZadano, iloscSpisanoGrupa;
        int iloscPozNaDokumencie;
        /// <summary>
        /// iloscNajpierw is switched only from the menu. When it is set, the quantity is typed
        /// before the scan and is saved straight away.
        /// </summary>
        bool jestZadana, naDokumencie, dokumentZadany, iloscNajpierw;
        /// <summary>
        /// Placeholders only; SprawdzPrzecinek sets them from the current culture before any
        /// quantity is parsed.
        /// </summary>
        string Par_przecinek_ok_char = ".", Par_przecinek_nook_char = ",";

        /// <summary>
        /// Views must be found before handlers are attached. SprawdzPrzecinek runs before any
        /// quantity is parsed, and LoadKodInfo runs before a passed code is read.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.ActivityDokumentScanAddUniversal);
            localMessage = new BranoNo.Utilities.Message(this);
            SetUpActivityElements();

            txtOdczytanyKod.KeyPress += TxtOdczytanyKod_KeyPress;
            txtOdczytanyKod.Click += (s, e) => ShowKeyboard(txtOdczytanyKod);
            txtIlosc.KeyPress += TxtIlosc_KeyPress;
            txtIlosc.TextChanged += (s, e) => PokazBedzie();

            btnBack.Click += (s, e) => Wroc();
            btnAfterRead.Click += (s, e) =>
            {
                HideKeyboard(txtOdczytanyKod);
                OdczytKodu(txtOdczytanyKod.Text);
            };
            btnSavePos.Click += (s, e) => Zapisz(ParseIlosc());
            // Reloads the same code with the cancelled message; LoadKodInfo also hides the
            // quantity panel and re-enables the barcode field.
            btnCancel.Click += (s, e) => LoadKodInfo(kod_szukany, KOM_ANULOWANO);
            btnDocPos.Click += (s, e) =>
            {
                // lista pozycji wraca tu (Par511 = ScanPage)
                Parametry.Par01_lista_pozycji_ze_skanowania = Parametry.Par01_lista_pozycji_ze_skanowania_Enum.FromScanPage;
                Parametry.Par511_FromDocListTo = Parametry.Par511_FromDocListTo_Enum.ScanPage;
                StartActivity(new Intent(this, typeof(ActivityDokumentPozycjeLista)));
                // Finishing here keeps this screen off the back stack, so the list later restarts
                // it instead of returning to a stale instance.
                Finish();
            };
            btnMenu.Click += (s, e) => LoadMenu();
            btnSkaner.Click += (s, e) => RunSkanerAsync();
            foreach (Button b in new[] { btnKey0, btnKey1, btnKey2, btnKey3, btnKey4, btnKey5, btnKey6, btnKey7, btnKey8, btnKey9, btnKeyprzecinek, btnKeyminus, btnKeycofnij })
                b.Click += BtnKeyNumeric_Click;

            // ZXing is initialised only when the camera scan button is shown, which is the only
            // way RunSkanerAsync can be reached.
            if (Parametry.Par0_pokazywac_scan_from_imager)
                MobileBarcodeScanner.Initialize(Application);
            SprawdzPrzecinek();

            // kod przekazany z listy pozycji (pole "kod"); GetReadCodeInfo nadpisuje Par06_last_kod
            string kodPrzekazany = Parametry.Par06_last_kod;
            // Clears the screen to the waiting state even when a code follows, so the read below
            // starts from fresh document data.
            LoadKodInfo("", GetString(Resource.String.czekam_na_odczyt));
            if (Parametry.Par01_lista_pozycji_ze_skanowania == Parametry.Par01_lista_pozycji_ze_skanowania_Enum.FromDocPosList)
            {
                // The flag is reset before the read, so the passed code is processed once and not
                // again on a later create.
                Parametry.Par01_lista_pozycji_ze_skanowania = Parametry.Par01_lista_pozycji_ze_skanowania_Enum.FromScanPage;
                OdczytKodu(kodPrzekazany);
            }

            t = new System.Timers.Timer(500);
            t.Elapsed += (s, e) => { t.Stop(); HideKeyboard(txtOdczytanyKod); };
            if (Parametry.Par52_focus_OnBarcodeInput)
                t.Start();
        }

        /// <summary>
        /// Only binds views and sets the static texts; the visibility that depends on state is set
        /// in LoadKodInfo.
        /// </summary>
        private void SetUpActivityElements()
        {
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnMenu = FindViewById<ImageButton>(Resource.Id.btnMenu);
            btnDocPos = FindViewById<ImageButton>(Resource.Id.btnDocPos);
            btnSkaner = FindViewById<ImageButton>(Resource.Id.btnSkaner);
            btnAfterRead = FindViewById<ImageButton>(Resource.Id.btnAfterRead);
            btnCancel = FindViewById<ImageButton>(Resource.Id.btnCancel);
            btnSavePos = FindViewById<Button>(Resource.Id.btnSavePos);
            txtOdczytanyKod = FindViewById<EditText>(Resource.Id.txtkodREAD);
            txtIlosc = FindViewById<EditText>(Resource.Id.txtIlosc);
            txtapp_info = FindViewById<TextView>(Resource.Id.TextView_app);
            txtBedzie = FindViewById<TextView>(Resource.Id.txtBedzie);
            txtBedzieGrupa = FindViewById<TextView>(Resource.Id.txtBedzieGrupa);
            tblrowIlosc = FindViewById<TableRow>(Resource.Id.tblrowIlosc);
            tblrowBedzie = FindViewById<TableRow>(Resource.Id.tblrowBedzie);
            tblrowsKeyboard = FindViewById<TableLayout>(Resource.Id.tblrowsKeyboard);
            relativeLayout_menu = FindViewById<RelativeLayout>(Resource.Id.relativeLayout_menu);
            lv = FindViewById<ListView>(Resource.Id.ScanAddUniversallistView);
            lv_docinfo = FindViewById<ListView>(Resource.Id.ScanAddDocInfolistView);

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

            if (!Parametry.Par52_focus_OnBarcodeInput)
                txtOdczytanyKod.SetRawInputType(InputTypes.Null);

            // The menu only toggles quantity-first mode, so it is hidden when that option is off.
            btnMenu.Visibility = Parametry.Par54_show_enable_qty_first ? ViewStates.Visible : ViewStates.Invisible;
            txtapp_info.Text = GetString(Resource.String.Dokumenty) + " - " + Parametry.Par06_last_docname
                + (Parametry.Par0_demo1_dokumenty ? " " + Parametry.DistributionChangeDEMO(GetString(Resource.String.Ograniczone)) : "");
            txtOdczytanyKod.Hint = GetString(Resource.String.czekam_na_odczyt);
        }

        // Czyta dokument i kod, pokazuje je i wraca do oczekiwania na odczyt.
        private void LoadKodInfo(string kod, string komunikat)
        {
            // A helper is opened and closed on every call, so no database connection stays open
            // between reads.
            SQLiteHelper dbhelper = new SQLiteHelper(this);
            listDocInfoItems = dbhelper.GetDocById(Parametry.DocId);
            listItems = dbhelper.GetReadCodeInfo(kod, Parametry.DocId, komunikat);
            dbhelper.Close();
            // A document with no row gives null; every later use of doc goes through ?. and falls
            // back to 0 or false.
            DocTable1 doc = listDocInfoItems.Count > 0 ? listDocInfoItems[0] : null;
            lv_docinfo.Adapter = new SQLiteBaseAdapter_ReadDocInfo(this, listDocInfoItems);
            lv.Adapter = new SQLiteBaseAdapter_ReadCodeInfo(this, listItems, doc?.DocType);

            // Expects GetReadCodeInfo to return at least one row, even for an empty code; an empty
            // list would throw here.
            Table_ReadCodeInfo info = listItems[0];
            iloscPozNaDokumencie = doc?.DocIleRekordow ?? 0;
            // With a null document the lifted comparison null > 0 is false, so the document is
            // treated as having no demanded quantities.
            dokumentZadany = doc?.Kolor > 0;
            naDokumencie = !string.IsNullOrEmpty(info.IloscSpisana) || !string.IsNullOrEmpty(info.IloscZadana);
            float.TryParse(info.IloscSpisana, out iloscSpisano);
            float.TryParse(info.IloscSpisanaGrupa, out iloscSpisanoGrupa);
            // jestZadana is true only when the demanded quantity parses; an empty string means no
            // limit for the p10 check in Zapisz.
            jestZadana = float.TryParse(info.IloscZadana, out iloscZadano);
            kod_szukany = kod;

            // Resets the screen to waiting: the quantity row shows only in quantity-first mode,
            // and the save and cancel buttons are hidden.
            tblrowIlosc.Visibility = iloscNajpierw ? ViewStates.Visible : ViewStates.Gone;
            tblrowsKeyboard.Visibility = iloscNajpierw && Parametry.Par0_mala_klawiatura_numeryczna ? ViewStates.Visible : ViewStates.Gone;
            tblrowBedzie.Visibility = ViewStates.Gone;
            btnSavePos.Visibility = ViewStates.Gone;
            btnCancel.Visibility = ViewStates.Gone;
            btnSkaner.Visibility = Parametry.Par0_pokazywac_scan_from_imager ? ViewStates.Visible : ViewStates.Invisible;
            Par54_niepokazuj_zbednych_Method(true);
            txtOdczytanyKod.Enabled = true;
            btnDocPos.Enabled = true;
            txtOdczytanyKod.Text = "";
            txtOdczytanyKod.RequestFocus();
            HideKeyboard(txtOdczytanyKod);
        }

        /// <summary>
        /// Empty codes are dropped. A read that arrives while a message is shown is also dropped.
        /// </summary>
        private void OdczytKodu(string kod)
        {
            if (string.IsNullOrEmpty(kod) || localMessage.IsShow)
                return;
            LoadKodInfo(kod, KOM_ZAPISZ);

            // demo: dokument przyjmuje najwyżej Par512_MaxDocPosQtyDemo pozycji
            if (Parametry.Par0_demo1_dokumenty && (!naDokumencie || NoMerge()) && iloscPozNaDokumencie >= Parametry.Par512_MaxDocPosQtyDemo)
            {
                Odmowa(Parametry.DistributionChangeDEMO(GetString(Resource.String.MaxSprzedazBaza)), KOM_DEMO);
                return;
            }
            // A code not found in the base comes back with a placeholder name made of "? " and a
            // resource string, so comparing against that string is the test.
            bool wBazie = listItems[0].Nazwa != "? " + GetString(Resource.String.b_spojnik2);
            int par54 = Parametry.Par54_pozwalac_na_pozycje_nie_bedaca_w_bazie;
            // A code in the base is always allowed. Otherwise par54 = 0 allows it, 1 refuses it,
            // and any other value asks the user.
            int regulaBaza = wBazie ? TAK : par54 == 0 ? TAK : par54 == 1 ? NIE : PYTAJ;
            // p9 dotyczy dokumentów z ilościami zadanymi
            int regulaDokument = naDokumencie || !dokumentZadany ? TAK : Parametry.p9_pozwalac_na_pozycje_nie_bedaca_na_dokumencie;
            // The base rule is checked first, then the document rule, then PoOdczycie; a refusal
            // or a "No" at either step stops the chain.
            Zezwol(regulaBaza, GetString(Resource.String.txt_NoItemInBase), () =>
                Zezwol(regulaDokument, GetString(Resource.String.scan_kod_spoza_dokumentu), PoOdczycie));
        }

        private void PoOdczycie()
        {
            // Without confirmation the code is saved with quantity 1. In quantity-first mode the
            // typed quantity is used instead, and if it cannot be parsed Zapisz gets null and
            // saves nothing.
            if (!Parametry.p5_potwierdzac_rejestracje || iloscNajpierw)
            {
                Zapisz(iloscNajpierw ? ParseIlosc() : 1);
                return;
            }
            // potwierdzenie ilości
            tblrowIlosc.Visibility = ViewStates.Visible;
            tblrowBedzie.Visibility = ViewStates.Visible;
            txtBedzieGrupa.Visibility = Parametry.Par513_ShowChainAfterQty ? ViewStates.Visible : ViewStates.Gone;
            btnSavePos.Visibility = ViewStates.Visible;
            btnCancel.Visibility = ViewStates.Visible;
            btnSkaner.Visibility = ViewStates.Invisible;
            txtOdczytanyKod.Enabled = false;
            btnDocPos.Enabled = false;
            // When Par54_niepokazuj_zbednych is set this hides the barcode field and the menu
            // during quantity entry.
            Par54_niepokazuj_zbednych_Method(!Parametry.Par54_niepokazuj_zbednych);
            // Starts at 1 and selects it, so the first keypad or keyboard digit replaces it
            // instead of being appended.
            txtIlosc.Text = "1";
            txtIlosc.SelectAll();
            txtIlosc.RequestFocus();
            if (Parametry.Par0_mala_klawiatura_numeryczna)
                tblrowsKeyboard.Visibility = ViewStates.Visible;
            else if (!Parametry.Par54_hide_virtual_keyboard)
                ShowKeyboard(txtIlosc);
        }

        /// <summary>
        /// Example: 3 already counted plus 2 entered gives bedzie 5. With 4 demanded, 5 exceeds it,
        /// so p10 decides; without a demanded quantity the save goes ahead.
        /// </summary>
        private void Zapisz(float? ilosc)
        {
            if (ilosc == null || kod_szukany == "")
                return;
            float bedzie = iloscSpisano + ilosc.Value;
            int regula = jestZadana && bedzie > iloscZadano ? Parametry.p10_pozwalac_na_przekroczenie_zadanej_ilosci : TAK;
            Zezwol(regula, GetString(Resource.String.scan_przekroczona_ilosc_zadana), () =>
            {
                SQLiteHelper dbhelper = new SQLiteHelper(this);
                Table2 pozycja = new Table2 { DocId1 = Parametry.DocId, KodKreskowy1 = kod_szukany, Ilosc = ilosc.Value };
                // A new row is added when the code is not yet on the document or merging is off,
                // and it stores only the entered quantity.
                if (!naDokumencie || NoMerge())
                    dbhelper.AddNewDocPos(pozycja);
                else if (bedzie == 0 && !jestZadana)
                    dbhelper.DeleteDocPos(Parametry.DocId, kod_szukany);
                else
                {
                    // For a merged row the total replaces the old quantity, so 3 counted plus 2
                    // entered stores 5.
                    pozycja.Ilosc = bedzie;
                    if (dokumentZadany)
                        dbhelper.UpdateDocPos_Simple_WithCombinationOfSameItemsControl(pozycja);
                    else
                        dbhelper.UpdateDocPos_Simple(pozycja);
                }
                dbhelper.Close();
                // Reloading shows the new totals and returns the screen to waiting for the next
                // read.
                LoadKodInfo(kod_szukany, KOM_ZAPISANO);
            });
        }

        // TAK - dalej, NIE - odmowa z komunikatem, PYTAJ - pytanie
        private void Zezwol(int regula, string komunikat, Action dalej)
        {
            if (regula == TAK)
                dalej();
            else if (regula == NIE)
                Odmowa(komunikat, KOM_NIEZAPISANO);
            else
            {
                var alert = new AlertDialog.Builder(this);
                alert.SetTitle(GetString(Resource.String.app_text_pytanie));
                alert.SetMessage(komunikat + "\n" + GetString(Resource.String.scan_dodac_mimo_to));
                // Not cancelable, so the dialog closes only through Yes or No, and each of them
                // reloads or continues.
                alert.SetCancelable(false);
                alert.SetPositiveButton(GetString(Resource.String.komunikaty_yes), (s, e) => dalej());
                alert.SetNegativeButton(GetString(Resource.String.komunikaty_no), (s, e) => LoadKodInfo(kod_szukany, KOM_ANULOWANO));
                alert.Create().Show();
            }
        }

        /// <summary>
        /// The message names the rejected code. The reload marks its row with komunikatWiersza and
        /// clears the panel.
        /// </summary>
        private void Odmowa(string komunikat, string komunikatWiersza)
        {
            localMessage.ShowMessage(komunikat + "\n" + kod_szukany);
            LoadKodInfo(kod_szukany, komunikatWiersza);
        }

        /// <summary>
        /// Which merge setting applies depends on whether the document list came from the CC
        /// documents.
        /// </summary>
        private bool NoMerge()
        {
            return Parametry.Par01_lista_pozycji_ze_skanowania2 == Parametry.Par01_lista_pozycji_ze_skanowania_Enum2.FromDocsCCList
                ? Parametry.Par511_NoMergeDocCCPositionWithSameBarcode : Parametry.Par59_NoMergeDocPositionWithSameBarcode;
        }

        /// <summary>
        /// Returns to where the document was opened: the position list, the CC document list, or
        /// otherwise the document list.
        /// </summary>
        private void Wroc()
        {
            Type cel = Parametry.Par511_FromDocListTo == Parametry.Par511_FromDocListTo_Enum.DocPosList ? typeof(ActivityDokumentPozycjeLista)
                : Parametry.Par01_lista_pozycji_ze_skanowania2 == Parametry.Par01_lista_pozycji_ze_skanowania_Enum2.FromDocsCCList ? typeof(ActivityDokumentyCcLista)
                : typeof(ActivityDokumentyLista);
            StartActivity(new Intent(this, cel));
            Finish();
        }

        /// <summary>
        /// A visible Save button means the quantity panel is open, so Back cancels the read instead
        /// of leaving the screen.
        /// </summary>
        public override void OnBackPressed()
        {
            // w trakcie wpisywania ilości Back anuluje odczyt
            if (btnSavePos.Visibility == ViewStates.Visible)
                btnCancel.CallOnClick();
            else
                btnBack.CallOnClick();
        }

        /// <summary>
        /// Each menu tap flips quantity-first mode, sets the quantity back to 1 and reloads the
        /// empty waiting state.
        /// </summary>
        private void LoadMenu()
        {
            PopupMenu menu = new PopupMenu(this, btnMenu);
            menu.Menu.Add(GetString(Resource.String.scan_najpierw_ilosc)).SetCheckable(true).SetChecked(iloscNajpierw);
            menu.MenuItemClick += (s, e) =>
            {
                iloscNajpierw = !iloscNajpierw;
                txtIlosc.Text = "1";
                LoadKodInfo("", GetString(Resource.String.czekam_na_odczyt));
            };
            menu.Show();
        }

        private void Par54_niepokazuj_zbednych_Method(bool pokaz)
        {
            ViewStates v = pokaz ? ViewStates.Visible : ViewStates.Gone;
            txtOdczytanyKod.Visibility = v;
            relativeLayout_menu.Visibility = v;
        }

        /// <summary>
        /// Any action other than Up triggers the read, including Down and a missing Event. This way
        /// one scanner Enter reads once, not twice.
        /// </summary>
        private void TxtOdczytanyKod_KeyPress(object sender, View.KeyEventArgs e)
        {
            // Enter skanera przychodzi jako wciśnięcie i puszczenie: działa wciśnięcie
            if (e.KeyCode != Keycode.Enter)
                e.Handled = false;
            else if (e.Event?.Action != KeyEventActions.Up)
                btnAfterRead.CallOnClick();
        }

        private void TxtIlosc_KeyPress(object sender, View.KeyEventArgs e)
        {
            if (e.KeyCode != Keycode.Enter)
                e.Handled = false;
            else if (e.Event?.Action != KeyEventActions.Up && btnSavePos.Visibility == ViewStates.Visible)
                btnSavePos.CallOnClick();
        }

        /// <summary>
        /// The other separator is swapped for the culture's one. With culture "," the input "1.5"
        /// becomes "1,5" and parses as 1.5; empty or invalid text gives null.
        /// </summary>
        private float? ParseIlosc()
        {
            return float.TryParse(txtIlosc.Text.Replace(Par_przecinek_nook_char, Par_przecinek_ok_char), out float ilosc) ? ilosc : null;
        }

        /// <summary>
        /// Shows the total after saving, for the code and for its group; "?" marks a quantity that
        /// does not parse.
        /// </summary>
        private void PokazBedzie()
        {
            float? ilosc = ParseIlosc();
            txtBedzie.Text = ilosc == null ? "?" : (iloscSpisano + ilosc).ToString();
            txtBedzieGrupa.Text = ilosc == null ? "?" : (iloscSpisanoGrupa + ilosc).ToString();
        }

        /// <summary>
        /// The separator is taken by formatting 1.1 in the current culture and removing the ones.
        /// For example, "1,1" leaves ",".
        /// </summary>
        private void SprawdzPrzecinek()
        {
            // separator dziesiętny bieżącej kultury: "1.1" lub "1,1" bez jedynek
            Par_przecinek_ok_char = (1.1).ToString().Replace("1", "");
            Par_przecinek_nook_char = Par_przecinek_ok_char == "," ? "." : ",";
        }

        /// <summary>
        /// The keys edit txtIlosc by their own text. "&lt;" deletes the last character, "+/-" flips
        /// a leading minus, and "." on empty text gives "0.".
        /// </summary>
        private void BtnKeyNumeric_Click(object sender, EventArgs e)
        {
            string data = ((Button)sender).Text;
            // zaznaczony cały tekst jest zastępowany
            string tekst = txtIlosc.SelectionStart == 0 && txtIlosc.SelectionEnd == txtIlosc.Text.Length ? "" : txtIlosc.Text;
            if (data == "<")
                tekst = tekst.Length > 0 ? tekst.Remove(tekst.Length - 1) : "";
            else if (data == "+/-")
                tekst = tekst.StartsWith("-") ? tekst.Substring(1) : "-" + tekst;
            else if (data == ".")
                tekst = (tekst == "" ? "0" : tekst) + data;
            else
                tekst += data;
            txtIlosc.Text = tekst;
            // The cursor goes to the end so the next key and the selection check above work on the
            // whole text.
            txtIlosc.SetSelection(tekst.Length);
        }

        /// <summary>
        /// async void, so every error must be caught here; it is shown as a toast instead of
        /// crashing the activity. A cancelled scan returns null and does nothing.
        /// </summary>
        private async void RunSkanerAsync()
        {
            try
            {
                ZXing.Result result = await new MobileBarcodeScanner().Scan();
                if (result != null)
                {
                    // The sound plays only for a scan that returned a result, before the code goes
                    // through the normal read path.
                    SoundMy.soundPoolGlobal.Play(SoundMy.smGlobal[2], 1, 1, 1, 0, 1f);
                    OdczytKodu(result.Text);
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(ApplicationContext, ex.Message, ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Focus is requested first so the soft keyboard attaches to this view.
        /// </summary>
        public void ShowKeyboard(View pView)
        {
            pView.RequestFocus();
            var inputManager = ApplicationContext.GetSystemService(Context.InputMethodService) as InputMethodManager;
            inputManager.ShowSoftInput(pView, ShowFlags.Forced);
            inputManager.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
        }

        /// <summary>
        /// Uses the view's window token, so any view in this window will close the keyboard.
        /// </summary>
        public void HideKeyboard(View pView)
        {
            var inputManager = ApplicationContext.GetSystemService(Context.InputMethodService) as InputMethodManager;
            inputManager.HideSoftInputFromWindow(pView.WindowToken, HideSoftInputFlags.None);
        }
    }
}
