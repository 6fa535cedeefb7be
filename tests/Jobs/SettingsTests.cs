using System.IO;
using System.Linq;
using System.Threading;
using BranoNo.Configuration;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.Sqlite;
using Xunit;

namespace BranoNo.Tests.Jobs
{
    // Start-up, exit, the settings screen, the update site (started here on 127.0.0.1).
    public class SettingsTests
    {
        static readonly string Cfg = App.Data + "/app_cfg";

        /// <summary>
        /// The device id serves as the serial and as the prefix of the stored device name.
        /// </summary>
        static string Id => File.ReadAllText("/data/local/android_id").Trim();

        // The line of one view in a screen.
        static string Line(string screen, string id) => screen.Split('\n').First(l => l.StartsWith($"  {id} "));

        static string Settings() => App.Do("tap btn_parametry", "screen");

        [Fact]
        public void StartUpUpgradesTheDataOfAnEarlierVersion()
        {
            App.Fresh();
            File.Delete(App.Db);
            using (var db = new SqliteConnection($"Data Source={App.Db};Pooling=False"))
            {
                db.Open();
                var sql = db.CreateCommand();
                // Builds the older layout at user_version 1. Start-up has to add the columns and
                // tables the checks below count.
                sql.CommandText = "create table DocTable1(DocId INTEGER PRIMARY KEY AUTOINCREMENT, DocOpis NVARCHAR(100) NOT NULL UNIQUE, DocIlosc FLOAT(8), DocTyp NVARCHAR(10), DocIloscZad FLOAT(8), DocDoEksportu BOOL);" +
                    "create table Table2(Id1 BIGINT(8), KodKreskowy1 NVARCHAR(25), Ilosc FLOAT(8), DocId1 BIGINT(8), Table2Id INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, IloscZad FLOAT(8));" +
                    "create table Table1(KodKreskowy NVARCHAR(25) NOT NULL PRIMARY KEY, Nazwa NVARCHAR(60), CenaPC FLOAT(8), CenaPC2 FLOAT(8), IloscPC FLOAT(8), Indeks NVARCHAR(40), Jednostka NVARCHAR(10), CenaZaJednostke NVARCHAR(14), Gramatura NVARCHAR(10), Dzielnik FLOAT(8));" +
                    "create table Table1Info(Parametr_Name NVARCHAR(20) PRIMARY KEY, Wartosc NVARCHAR(5000));" +
                    "insert into Table1Info values('info_device_name', $name); pragma user_version = 1;";
                sql.Parameters.AddWithValue("$name", Id + "_Kasa_1");
                sql.ExecuteNonQuery();
            }
            // An app_cfg of only eleven lines, shorter than the current one.
            File.WriteAllLines(Cfg, new[] { "1", "OLD0SERIAL", "", "1", "1", "0", "", "0", "", "", "pl" });
            // A licence file holding no licence is removed at start-up.
            File.WriteAllText(App.Data + "/Licenses/jretail.lic", "no licence\n");
            // The sample products file is written again at start-up when it is missing.
            File.Delete($"{App.Download}/Jretail/Jretail-produkty-test.csv");

            App.Restart();

            Assert.Contains("app_version_text TextView \"Jretail Mobile Kasa_1\"", App.Screen());
            Assert.Equal("Kasa_1", File.ReadAllLines(Cfg)[19]);
            Assert.Equal(3L, App.Scalar("select count(*) from pragma_table_info('DocTable1') where name in ('CreatedAt', 'DocIsCC', 'DocSendStatus')"));
            // Table1 goes from 10 columns to 14.
            Assert.Equal(14L, App.Scalar("select count(*) from pragma_table_info('Table1')"));
            Assert.Equal(6L, App.Scalar("select count(*) from pragma_table_info('Table2Extend')"));
            Assert.True(File.Exists($"{App.Download}/Jretail/Jretail-produkty-test.csv"));
            Assert.False(File.Exists(App.Data + "/Licenses/jretail.lic"));
            string settings = Settings();
            Assert.Contains("lblHeader TextView \"Jretail 5.14 - Parametry\"", settings);
            Assert.Contains("par1_image_button CheckBox [x]", settings);
            Assert.Contains("par0_demo_dokumenty CheckBox [ ]", settings);
        }

        [Fact]
        public void ExitIsAskedFirst()
        {
            App.Fresh();
            Assert.Contains("Czy na pewno wyjść z programu?", App.Do("tap app_close_button", "screen"));
            Assert.Contains("activity: ActivityMain", App.Do("dialog neutral", "screen"));
            Assert.Contains("(the app has ended)", App.Do("tap app_close_button", "dialog positive", "screen"));
        }

        [Fact]
        public void EverySettingIsSavedAndReadBackAfterARestart()
        {
            App.Fresh();
            // With this two-line app_cfg btnBezcenny is hidden. The stored serial is replaced by
            // the device id, which the end of the test checks.
            File.WriteAllLines(Cfg, new[] { "0", "OLD0SERIAL" });
            App.Restart();
            Assert.DoesNotContain("btnBezcenny", App.Do("tap btn_parametry", "screen", "back"));
            App.Manager();
            string before = Settings();
            Assert.Contains($"par0_serial TextView \"{Id}\"", before);
            // Each tap changes a box or choice, so every view's line must differ after the
            // restart. Ask also clears Yes, and the TCP printer clears Bluetooth.
            string[] taps = { "par1_image_button", "par2_sortowanie", "par3_extend_info", "par513_checkbox_show_chain_after_qty", "chkb_show_mini_keyboard",
                "chkb_show_only_one_document", "chkb_auto_focus_field_barcode_input", "chkb_auto_hide_virtual_keyboard", "chkbUnknownBarcode_Ask",
                "chkb_showQtyFirstMenuOnScanPage", "chkb_hideNotUsedObjectOnScanPage", "par6_printer_tcpip", "par57_rfid_enable_checkbox",
                "par57_rfid_tags_addtestButton_checkbox", "par513_rfid_identification_epc_checkbox", "par59_noMergeDocPositionWithSameBarcode_checkbox",
                "par511_noMergeDocCCPositionWithSameBarcode_checkbox", "par512_sufixInNewDocName_checkbox", "par514_txtViewCaption_UseGS1128_checkbox",
                "usbsync_checkbox", "filesync_checkbox", "api_sync_checkbox", "api_sync_syncStock_checkbox", "api_sync_syncStockAcceleratedDownload_checkbox",
                "api_sync_ImportProductsOnServer_checkbox", "api_sync_syncNotify_checkbox", "api_sync_exportForce_checkbox",
                "api_sortingDocPosLastScanOnTopInExportApiOrFile_checkbox" };
            string[] texts = { "par5_printer_bluetooth_name Zebra1", "par7_printer_tcpip_ipadres 127.0.0.1", "par8_printer_tcpip_port 9100",
                "par513_rfidPrefixes_editText 3034", "par512_sufixValueInNewDocName_EditText _yyMMdd", "par514_ExpiryDayAlert_GS128_EditText 7",
                "par0_api_key KLUCZ1", "api_sync_apiRoot_editText http://127.0.0.1:5000", "api_sync_packSize_editText 2000" };
            App.Do(taps.Select(t => "tap " + t).Concat(texts.Select(t => "type " + t)).Append("back").ToArray());

            App.Restart();
            App.Manager();
            string after = Settings();
            // The part before the first space is the view id.
            foreach (string id in taps.Concat(texts.Select(t => t.Split(' ')[0])))
                Assert.NotEqual(Line(before, id), Line(after, id));
            Assert.Contains("chkbUnknownBarcode_Yes CheckBox [ ]", after);
            Assert.Contains("par4_printer_bluetooth CheckBox [ ]", after);
            Assert.Contains("api_sync_packSize_editText EditText \"2000\"", after);
            Assert.Equal(Id, File.ReadAllLines(Cfg)[1]);
        }

        [Fact]
        public void ACorruptSettingsFileGivesTheDefaults()
        {
            App.Fresh();
            string defaults = Settings();
            // 47 lines that cannot be read as settings: each view checked must come back as it is
            // in a fresh install.
            File.WriteAllLines(Cfg, Enumerable.Repeat("\u0001?x", 47));
            App.Restart();
            string settings = Settings();
            foreach (string id in new[] { "par1_image_button", "par2_sortowanie", "par3_extend_info", "chkbUnknownBarcode_Yes",
                "par514_txtViewCaption_UseGS1128_checkbox", "par514_ExpiryDayAlert_GS128_EditText", "par57_rfid_enable_checkbox", "lblHeader" })
                Assert.Equal(Line(defaults, id), Line(settings, id));
        }

        [Fact]
        public void TheLanguageChangesToEnglishAndStaysSoAfterARestart()
        {
            App.Fresh();
            string english = App.Do("tap btn_parametry", "tap btnMenu", "menu en", "screen");
            Assert.Contains("par2TxtView TextView \"Position adding mode\"", english);
            Assert.Contains("btn_doc Button \"Documents\"", App.Do("back", "screen"));
            App.Restart();
            Assert.Contains("btn_doc Button \"Documents\"", App.Screen());
            Assert.Contains("par2TxtView TextView \"Position adding mode\"", Settings());
        }

        [Fact]
        public void StatisticsAndAboutShowTheDataAndTheVersion()
        {
            App.Fresh();
            App.ImportSampleProducts();
            string statistics = App.Do("tap btn_parametry", "tap btn_info", "screen");
            Assert.Contains("Liczba produktów: 5", statistics);
            Assert.Contains("Liczba dokumentów: 0", statistics);
            Assert.Contains(System.DateTime.Now.ToString("yyyy-MM-dd"), statistics);
            string about = App.Do("dialog neutral", "screen");
            Assert.Contains("textViewVersion_Value TextView \"5.14\"", about);
            Assert.Contains("textViewMoreInformation_Value TextView \"fentevo.example\"", about);
        }

        [Fact]
        public void UpdateDownloadsTheNewVersionAndHandsItToTheInstaller()
        {
            // The lambda below captures version, so changing it changes what the site serves.
            string version = "5.14";
            byte[] package = { 0x50, 0x4b, 3, 4, 1, 2 };
            // Port 0 lets the system pick a free port; site.Urls gives the bound address once the
            // site has started.
            var site = WebApplication.Create(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
            site.MapGet("/Jretail.update/wersja.txt", () => version);
            site.MapGet("/Jretail.update/Jretail.apk", () => Results.Bytes(package));
            site.StartAsync().Wait();
            // The address is static and kept across tests, so it is put back in finally.
            string saved = ParametryGlobal.WebSiteToCheckVersion;
            ParametryGlobal.WebSiteToCheckVersion = site.Urls.First() + "/Jretail.update/wersja.txt";
            try
            {
                App.Fresh();
                App.Manager();
                Assert.Contains("Brak aktualizacji, zainstalowana jest aktualna wersja: 5.14", App.Do("tap btn_parametry", "tap btnUpdateJMI", "wait", "screen"));
                version = "5.15";
                // The first positive button closes the "no update" message.
                Assert.Contains("Pobrać dostępną wersję: 5.15 ?", App.Do("dialog positive", "tap btnUpdateJMI", "wait", "screen"));
                string done = App.Do("dialog positive", "wait", "screen");
                Assert.Contains("btnUpdateJMI Button \"Zainstaluj\"", done);
                // The download is saved to Download as Jretail_ and the version, byte for byte.
                Assert.Equal(package, File.ReadAllBytes($"{App.Download}/Jretail_5.15.apk"));
                Assert.Contains("intent: android.intent.action.INSTALL_PACKAGE content://com.fentevo.jsoftware.jmi.android.fileprovider/Jretail_5.15.apk",
                    App.Do("tap btnUpdateJMI", "screen"));
            }
            finally
            {
                ParametryGlobal.WebSiteToCheckVersion = saved;
                site.StopAsync().Wait();
            }
        }

        [Fact]
        public void FtpSettingsAreSavedEncryptedAndReadBackFromTheFormAndFromAQrCode()
        {
            App.Fresh();
            App.Manager();
            App.Do("tap btn_parametry", "tap checkbox_ftp_useSftp", "tap checkbox_ftp_automaticSync", "type editTextFtpUrl 127.0.0.1",
                "type editTextFtpUserName jan", "type editTextFtpUserPass tajne", "type editTextFtpDirectory /home/jan", "type editTextFtpFileName produkty.csv", "back");
            // The encrypted file's text is the same string a QR code carries, as the scan below
            // shows.
            string saved = File.ReadAllText(Parametry.FtpSettingsEncryptedFileName);
            Assert.DoesNotContain("tajne", saved);
            string form = Settings();
            Assert.Contains("checkbox_ftp_useSftp CheckBox [x]", form);
            Assert.Contains("editTextFtpUserPass EditText \"tajne\"", form);

            // After erasing, the form is empty, so the scan alone brings the settings back.
            App.Do("tap btnEraseFTPS", "dialog positive", "back");
            Assert.Contains("editTextFtpUrl EditText \"\"", Settings());
            string qr = App.Do($"scan {saved}", "tap btnFTPSfromQR", "wait", "screen");
            Assert.Contains("checkbox_ftp_automaticSync CheckBox [x]", qr);
            Assert.Contains("editTextFtpFileName EditText \"produkty.csv\"", qr);
        }

        [Fact]
        public void AnFtpSettingsStringThatDoesNotDecryptChangesNothing()
        {
            App.Fresh();
            App.Manager();
            App.Do("tap btn_parametry", "type editTextFtpUrl 127.0.0.1");
            // A string that does not decrypt only raises a toast. The typed address and the "no
            // connection" choice stay.
            string screen = App.Do("scan bm90IGVuY3J5cHRlZA==", "tap btnFTPSfromQR", "wait", "screen");
            Assert.Contains("toast:", screen);
            Assert.Contains("editTextFtpUrl EditText \"127.0.0.1\"", screen);
            Assert.Contains("checkbox_ftp_useNo CheckBox [x]", screen);
        }
    }
}
