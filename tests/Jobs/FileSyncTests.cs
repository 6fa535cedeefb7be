/*
 * Tests how sync is reached and the round trip of the database with a PC through the download
 * folder. They also cover the product CSV import and its configurable layout. Import writes a CSV,
 * runs it through the file sync screen and returns the screen text from around its result dialogs.
 * Products renders Table1 as code|name|sale price for comparison. Some tests drive the app from
 * outside its screens: starting activities by intent on the UI thread, running
 * stubs/pc-exchange.sh as the PC side, or reading through a named pipe to slow a read.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AndroidStandIn;
using Microsoft.Data.Sqlite;
using Xunit;

namespace BranoNo.Tests.Jobs
{
    // The choice of sync method, the exchange with the PC program (stubs/pc-exchange.sh), the product CSV and its layout.
    public class FileSyncTests
    {
        /// <summary>
        /// Rows are joined with ; and fields with |; CenaPC2 is the sale price in these imports,
        /// rounded to 2 places, so 2,50 shows as 2.5.
        /// </summary>
        static string Products() => App.Scalar("select group_concat(KodKreskowy || '|' || Nazwa || '|' || round(CenaPC2, 2), ';') from Table1")?.ToString();

        /// <summary>
        /// A tap toggles the checkbox, so it is tapped only when the [x] marker in the screen text
        /// differs from the wanted state.
        /// </summary>
        static void Tick(string id, bool on)
        {
            if (App.Screen().Contains($"{id} CheckBox [x]") != on)
                App.Do("tap " + id);
        }

        static string Import(string button, string csv, params string[] lines)
        {
            File.WriteAllLines($"{App.Download}/{csv}", lines);
            // The screen is taken before and after the neutral button, so the returned text covers
            // both dialogs; the positive button and back then leave the sync screen.
            return App.Do("tap btn_synchro_file", $"pick {App.Download}/{csv}", "tap " + button, "wait", "screen", "dialog neutral", "screen", "dialog positive", "back");
        }

        // The CSV layout screen, started from its intent (no screen of the app shows its way in), its table opened.
        static string Layout()
        {
            // StartActivity runs on the UI thread; the lambda returns 0 only because Invoke takes
            // a function.
            UiThread.Invoke(() => { Application.Context.StartActivity(new Intent(Application.Context, typeof(ActivityParametryFileSync))); return 0; });
            return App.Do("tap tbl1_headToClick", "screen");
        }

        /// <summary>
        /// CallerFilePath fills in this source file's path at compile time, so the script is found
        /// next to the test sources whatever the working directory.
        /// </summary>
        static string Script([CallerFilePath] string test = "") => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(test), "../../stubs/pc-exchange.sh"));

        [Fact]
        public void SyncOpensTheOneMethodOrOffersTheChosenOnes()
        {
            App.Fresh();
            // With default settings only one method is enabled, so sync opens the exchange screen
            // directly.
            Assert.Contains("activity: ActivityWymianaDanych", App.Do("tap btn_synchro", "screen"));
            App.Do("tap btnPrzerwij");
            App.Manager();
            App.Do("tap btn_parametry");
            Tick("filesync_checkbox", true);
            string choice = App.Do("back", "tap btn_synchro", "screen");
            // With file sync also ticked, sync offers a choice of USB and files and no WiFi
            // button.
            Assert.Contains("btnSyncUSB Button", choice);
            Assert.Contains("btnSyncFiles Button", choice);
            Assert.DoesNotContain("btnSyncWiFi", choice);
            Assert.Contains("activity: ActivityFileSync", App.Do("tap btnSyncFiles", "screen"));
            App.Do("back", "tap btn_parametry");
            Tick("filesync_checkbox", false);
            Tick("usbsync_checkbox", false);
            // With both methods unticked, sync only reports that none is enabled.
            Assert.Contains("Nie włączono żadnego sposobu synchronizacji.", App.Do("back", "tap btn_synchro", "screen"));
        }

        [Fact]
        public void TheDatabaseGoesToThePcAndComesBackOverTheDownloadFolder()
        {
            App.Fresh();
            App.ImportSampleProducts();
            // The temp folder plays the PC: it gets a copy of the device database with one extra
            // product, to be sent back.
            string pc = Directory.CreateTempSubdirectory("pc").FullName;
            File.Copy(App.Db, $"{pc}/back.db");
            // Pooling=False closes the file on dispose, before the script reads it.
            using (var db = new SqliteConnection($"Data Source={pc}/back.db;Pooling=False"))
            {
                db.Open();
                var sql = db.CreateCommand();
                sql.CommandText = "insert into Table1(KodKreskowy, Nazwa) values('5900000000053', 'Z PC')";
                sql.ExecuteNonQuery();
            }
            Assert.Contains("activity: ActivityWymianaDanych", App.Do("tap btn_synchro", "screen"));

            // The script gets the download folder, where to put the database it receives and the
            // database to send back; it must exit with 0 within 60 s.
            var exchange = Process.Start("bash", new[] { Script(), App.Download, $"{pc}/from-device.db", $"{pc}/back.db" });
            Assert.True(exchange.WaitForExit(60000) && exchange.ExitCode == 0);
            string screen = "";
            // Polls up to 50 × 100 ms for the OK button that ends the transfer.
            for (int i = 0; i < 50 && !screen.Contains("btnPrzerwij Button \"OK\""); i++, Thread.Sleep(100))
                screen = App.Screen();
            Assert.Contains("Dane przesłane do PC.", screen);

            Assert.Contains("Baza danych z PC została skopiowana na czytnik.", App.Do("tap btnPrzerwij", "screen"));
            // Confirming loads the PC's database: the 5 sample products plus the inserted one make
            // 6, while the copy the device sent held 5.
            Assert.Equal(6L, App.Scalar("select count(*) from Table1"));
            using (var db = new SqliteConnection($"Data Source={pc}/from-device.db;Pooling=False"))
            {
                db.Open();
                var sql = db.CreateCommand();
                sql.CommandText = "select count(*) from Table1";
                Assert.Equal(5L, sql.ExecuteScalar());
            }
            // The exchange leaves no PC text files or databases in the download folder.
            Assert.Empty(Directory.GetFiles(App.Download, "*PC*.txt").Concat(Directory.GetFiles(App.Download, "*.db")));
            Directory.Delete(pc, true);
        }

        [Fact]
        public void ProductCatalogueComesFromACsvInEitherLayoutCutToTheDemoLimit()
        {
            App.Fresh();
            // Twenty rows, 5900000100000 to 5900000100019; the demo keeps 15, so Produkt 14 is the
            // last kept and the demo limits warning shows.
            string many = Import("btnImpProdFromCSV", "many.csv", new[] { "Kod;Nazwa;Zakup;Sprzedaz;Stan;Indeks;Jm;Dzielnik;Gramatura" }
                .Concat(Enumerable.Range(0, 20).Select(i => $"59000001{i:D5};Produkt {i};1,00;2,50;3;I{i};szt;1;1 kg")).ToArray());
            Assert.Contains("Ograniczenia wersji demo", many);
            Assert.Equal(15L, App.Scalar("select count(*) from Table1"));
            Assert.Contains("5900000100014|Produkt 14|2.5", Products());

            // This layout puts the index first and the code third; the asserted row shows Cena
            // 4,99 in CenaPC2, Zakup 3,10 in CenaPC, P1 and P2 in Par1 and Par2, and 0,50 in
            // Kaucja.
            Import("btnImpSaleByPridatroFromCSV", "pridatro.csv", "Indeks;Nazwa;Kod;P1;P2;Cena;Zakup;x;Jm;Dzielnik;Min;y;Kaucja",
                "IDX9;Sok 1L;5907000000011;A;B;4,99;3,10;;szt;1;4,49;;0,50");
            Assert.Equal("5907000000011|Sok 1L|4.99|3.1|IDX9|szt|A|B|0.5", App.Scalar(
                "select KodKreskowy || '|' || Nazwa || '|' || round(CenaPC2, 2) || '|' || round(CenaPC, 2) || '|' || Indeks || '|' || Jednostka || '|' || Par1 || '|' || Par2 || '|' || Kaucja from Table1"));
        }

        [Fact]
        public void ACsvWithABadLineImportsTheGoodLinesAndNamesTheBadOne()
        {
            App.Fresh();
            // The second line's purchase price abc is not a number; the first line still imports
            // and the summary names the bad line.
            string summary = Import("btnImpProdFromCSV", "bad.csv", "Kod;Nazwa;Zakup;Sprzedaz;Stan;Indeks;Jm;Dzielnik;Gramatura",
                "5901;Dobry;1,00;2,00;3;I1;szt;1;1", "5902;Zly;abc;2,00;3;I2;szt;1;1");
            Assert.Contains("Błędy: 1", summary);
            Assert.Contains("Line: 5902;Zly;abc", summary);
            Assert.Equal("5901|Dobry|2.0", Products());
        }

        // A file that comes slowly (here through a pipe) shows on the read dialog how far the read has got.
        [Fact]
        public void ALongReadShowsItsProgress()
        {
            App.Fresh();
            string csv = $"{App.Download}/slow.csv";
            // A FIFO makes the read block until something writes, holding the progress dialog on
            // screen.
            Process.Start("mkfifo", new[] { csv }).WaitForExit();
            App.Do("tap btn_synchro_file", $"pick {csv}", "tap btnImpProdFromCSV");
            string screen = "";
            // Polls up to 50 × 100 ms for the progress message while nothing has been written yet.
            for (int i = 0; i < 50 && !screen.Contains("message: 0 / 0 / 0"); i++, Thread.Sleep(100))
                screen = App.Screen();
            // Writing unblocks the waiting reader; the two lines then import and the dialog is
            // closed.
            Task.Run(() => File.WriteAllLines(csv, new[] { "Kod;Nazwa;Zakup;Sprzedaz;Stan;Indeks;Jm;Dzielnik;Gramatura", "5901;Dobry;1,00;2,00;3;I1;szt;1;1" })).Wait(10000);
            App.Do("wait", "dialog positive", "back");

            Assert.Contains("message: 0 / 0 / 0", screen);
        }

        // An automatic import from FTP, started as the label screen starts it, whose file is gone.
        [Fact]
        public void AFailedFtpImportNamesTheCause()
        {
            App.Fresh();
            BranoNo.Configuration.Parametry.FtpProductsFileName = "produkty.csv";
            UiThread.Invoke(() =>
            {
                var intent = new Intent(Application.Context, typeof(ActivityFileSync));
                intent.PutExtra("CmdFtpPublicStamp", "produkty.csv 2024-05-01");
                intent.PutExtra("CmdFtpFileName", "produkty.csv");
                Application.Context.StartActivity(intent);
                return 0;
            });

            // The import started by these extras fails, and the screen shows the code (err080).
            Assert.Contains("(err080)", App.Do("wait", "screen"));
        }

        [Fact]
        public void TheCsvLayoutScreenEditsTheLayoutTheImportUses()
        {
            App.Fresh();
            // The file sync screen shows no menu button, which is why Layout starts its screen by
            // intent.
            Assert.DoesNotContain("btnMenu", App.Do("tap btn_synchro_file", "screen", "back"));
            string layout = Layout();
            Assert.Contains("et_inMode_SeparationChar EditText \";\"", layout);
            Assert.Contains("et_inMode_fieldNo_Name EditText \"2\"", layout);
            // TAB becomes the separator, the code moves to column 2 and the name to column 1, and
            // the sale price is divided by 100.
            App.Do("type et_inMode_SeparationChar TAB", "type et_inMode_fieldNo_Barcode 2", "type et_inMode_fieldNo_Name 1",
                "type et_inMode_divisor_PriceSell 100", "back");

            App.Restart();
            Import("btnImpProdFromCSV", "tab.csv", "Nazwa\tKod\tZakup\tSprzedaz\tStan\tIndeks\tJm\tDzielnik\tGramatura", "Mleko\t5900000000015\t2,10\t349\t24\tIDX001\tszt\t1\t1 l");
            // After a restart the layout still applies: 349 / 100 gives the sale price 3.49, and
            // the layout screen still shows the divisor 100.
            Assert.Equal("5900000000015|Mleko|3.49", Products());
            Assert.Contains("et_inMode_divisor_PriceSell EditText \"100\"", Layout());
        }
    }
}
