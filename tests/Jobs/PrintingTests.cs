/*
 * Tests label printing to a TCP printer. Templates come from the exchange folder or Table1Info,
 * with @field@ marks filled from the product; other tests cover weight and price barcodes, buffer
 * reset and font upload, label sync over FTP or SFTP, the missing printer message and the demo
 * limit. Ready resets the device, sets up the printer and imports the sample products, and
 * printer.Take returns what the printer has received since the last Take. The sync test places
 * files on the server with Put, choosing their modification times, and runs each sync with Sync.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace BranoNo.Tests.Jobs
{
    public class PrintingTests
    {
        /// <summary>
        /// Exchange folder the label templates are read from.
        /// </summary>
        internal const string Jretail = App.Download + "/Jretail";
        const string Server = "/home/jretail/etykiety"; // FTP/SFTP account of .ci/run: jretail / jretail-test

        // A fresh device with the sample products and a TCP printer set on the settings screen.
        internal static Printer Ready()
        {
            App.Fresh();
            var printer = App.TcpPrinter();
            App.ImportSampleProducts();
            return printer;
        }

        [Fact]
        public void ShelfLabelFillsTheTemplateWithTheProduct()
        {
            using var printer = Ready();
            // The first line, --SKLEP, is the template's title and is not printed; each @field@ is
            // replaced, and @Ile@ takes the typed quantity.
            File.WriteAllText($"{Jretail}/info_label1.prn", "--SKLEP\r\n^XA^FD@Nazwa@|@CenaPC2@|@KodKreskowy@^FS^PQ@Ile@^XZ");

            App.Do("tap btn_print", "dialog positive", "type txtkodREAD 5900000000015", "enter txtkodREAD", "type txtIlosc 2", "tap btnPrint");

            Assert.Equal("^XA^FDDemo Mleko 2% 1L|3,49|5900000000015^FS^PQ2^XZ", printer.Take());
        }

        [Fact]
        public void WeightAndPriceCodesPrintTheirCodeAndAmount()
        {
            using var printer = Ready();
            // The two codes below imply a unit price of about 34,90: 0,456 × 34,90 ≈ 15,91, and 10
            // / 34,90 ≈ 0,287.
            App.Scalar("insert into Table1Info values ('info_weight_formats', '21TTTTTWWWWWK;3;TTTTT' || char(10) || '22TTTTTCCCCCK;2;TTTTT'),"
                + " ('info_label1_weight', '--WAGA' || char(13, 10) || '^XA^FD@KodKreskowy@|@MasaLubIlosc@|@Naleznosc@^FS^XZ')");

            App.Do("tap btn_print", "dialog positive", "tap btnMenu", "menu Etykieta z kodem wagowym",
                "type txtkodREAD 2100123", "enter txtkodREAD", "type txtCenaMasa 0,456", "dialog positive", "tap btnPrint");
            // 2100123 with weight 0,456 becomes 21 00123 00456 plus a final digit 0.
            Assert.Equal("^XA^FD2100123004560|0,456|15,91^FS^XZ", printer.Take());

            App.Do("type txtkodREAD 2200123", "enter txtkodREAD", "type txtCenaMasa 10", "dialog positive", "tap btnPrint");
            // 2200123 with price 10 becomes 22 00123 01000 plus a final digit 1, and the weight is
            // worked back from the price.
            Assert.Equal("^XA^FD2200123010001|0,287|10,00^FS^XZ", printer.Take());
        }

        [Fact]
        public void WeightTypedWithADotOnADeviceThatWritesADot()
        {
            using var printer = Ready();
            App.Scalar("insert into Table1Info values ('info_weight_formats', '21TTTTTWWWWWK;3;TTTTT'),"
                + " ('info_label1_weight', '--WAGA' || char(13, 10) || '^XA^FD@KodKreskowy@|@MasaLubIlosc@^FS^XZ')");
            // The culture is switched on the UI thread so a dot is the decimal separator, and
            // restored to pl-PL in finally for later tests.
            AndroidStandIn.UiThread.Invoke(() => CultureInfo.CurrentCulture = new CultureInfo("en-US"));
            try
            {
                App.Do("tap btn_print", "dialog positive", "tap btnMenu", "menu Etykieta z kodem wagowym",
                    "type txtkodREAD 2100123", "enter txtkodREAD", "type txtCenaMasa 0.456", "dialog positive", "tap btnPrint");
                Assert.Equal("^XA^FD2100123004560|0.456^FS^XZ", printer.Take());
            }
            finally { AndroidStandIn.UiThread.Invoke(() => CultureInfo.CurrentCulture = new CultureInfo("pl-PL")); }
        }

        [Fact]
        public void MenuChoosesTheTemplateAndSendsToThePrinter()
        {
            using var printer = Ready();
            File.WriteAllText($"{Jretail}/info_label1.prn", "--PIERWSZA\r\n^XA^FD1 @Nazwa@^FS^XZ");
            File.WriteAllText($"{Jretail}/info_label6.prn", "--SZOSTA\r\n^XA^FD6 @Nazwa@^FS^XZ");
            // Font.prn holds what the font upload sends.
            File.WriteAllText($"{Jretail}/Font.prn", "~DYE:F.TTF,B,T,2,,AB");

            App.Do("tap btn_print", "dialog positive", "tap btnMenu", "menu 6. SZOSTA",
                "tap btnMenu", "menu Reset bufora", "tap btnMenu", "menu Wgraj czcionki", "dialog positive");
            // Reset bufora sends ~JC and the font upload sends Font.prn's text, both in one Take;
            // choosing template 6 sends nothing by itself.
            Assert.Equal("~JC~DYE:F.TTF,B,T,2,,AB", printer.Take());

            // without quantity confirmation the label prints on the scan
            App.Do("tap btnMenu", "menu Potwierdzaj", "type txtkodREAD 5900000000015", "enter txtkodREAD");
            // Label 6 is printed on the scan, so the menu choice stayed in force.
            Assert.Equal("^XA^FD6 Demo Mleko 2% 1L^FS^XZ", printer.Take());
        }

        [Theory]
        [InlineData("checkbox_ftp_useFtp", "ftp://127.0.0.1/etykiety", "FTP", false)]
        [InlineData("checkbox_ftp_useSftp", "127.0.0.1", "SFTP", true)]
        public void SyncFetchesChangedLabelAndProductFiles(string mode, string url, string menu, bool automatic)
        {
            // The server folder is emptied so earlier runs leave no files.
            foreach (string file in Directory.GetFiles(Server))
                File.Delete(file);
            Put("info_label1.prn", "--SERWER A\r\n^XA^XZ", 0);
            Put("info_label2.prn", "--SERWER B\r\n^XA^XZ", 0);
            Put("produkty.csv", "Indeks;Nazwa;Kod;P1;P2;Cena;Zakup;X;Jm;Dzielnik;Min;Y;Kaucja\r\nI9;Sok;5900000000091;;;4,50;3,00;;szt;1;;;\r\n", 0);
            using var printer = Ready();
            App.Manager();
            // Only the SFTP case ticks automatic sync; in the FTP case that step is just a screen
            // capture.
            App.Do("tap btn_parametry", $"tap {mode}", $"type editTextFtpUrl {url}", "type editTextFtpUserName jretail", "type editTextFtpUserPass jretail-test",
                "type editTextFtpDirectory etykiety", "type editTextFtpFileName produkty.csv", automatic ? "tap checkbox_ftp_automaticSync" : "screen", "back");

            // The fetched template's title shows on the screen after sync, and the product CSV is
            // imported.
            Assert.Contains("SERWER A", Sync(menu, automatic));
            Assert.Equal("Sok", App.Scalar("select Nazwa from Table1 where KodKreskowy = '5900000000091'"));
            // Label 2 is removed locally; unchanged on the server, it must not be fetched again.
            File.Delete($"{Jretail}/info_label2.prn");

            // Times two minutes ahead mark these files as newer than those fetched.
            Put("info_label1.prn", "--SERWER A2\r\n^XA^XZ", 2);
            Put("produkty.csv", "Indeks;Nazwa;Kod;P1;P2;Cena;Zakup;X;Jm;Dzielnik;Min;Y;Kaucja\r\nI9;Woda;5900000000092;;;1,50;1,00;;szt;1;;;\r\n", 2);
            Assert.Contains("SERWER A2", Sync(menu, automatic));
            Assert.Equal("Woda", App.Scalar("select Nazwa from Table1 where KodKreskowy = '5900000000092'"));
            Assert.False(File.Exists($"{Jretail}/info_label2.prn")); // unchanged on the server, not fetched again
        }

        static void Put(string name, string text, int minutes)
        {
            File.WriteAllText($"{Server}/{name}", text);
            File.SetLastWriteTime($"{Server}/{name}", DateTime.Now.AddMinutes(minutes));
        }

        // Opens the shelf-label screen, syncs from the menu or waits for the timer, confirms the product import; the screen after it.
        static string Sync(string menu, bool automatic)
        {
            App.Do("tap btn_print", "dialog positive");
            if (!automatic)
                App.Do("tap btnMenu", $"menu {menu}");
            // Waits up to 100 × 200 ms for the file sync screen, started by the menu or by the
            // timer.
            for (int i = 0; i < 100 && !App.Screen().Contains("ActivityFileSync"); i++)
                Thread.Sleep(200);
            // The product import is confirmed and the screen taken before going back.
            string screen = App.Do("wait", "dialog positive", "screen");
            App.Do("back");
            return screen;
        }

        [Fact]
        public void NoPrinterGivesTheMessage()
        {
            App.Fresh();
            string screen = App.Do("tap btn_print", "screen");
            // Without a printer set, the print screen does not open and the message shows on the
            // main screen.
            Assert.Contains("activity: ActivityMain", screen);
            Assert.Contains("Nie wybrano drukarki", screen);
        }

        // Without confirmation each read prints at once: an unknown code nothing, and in demo mode the 11th read nothing.
        [Fact]
        public void UnknownCodePrintsNothingAndDemoStopsAfterTenReads()
        {
            using var printer = Ready();
            // An unknown code prints nothing, yet it counts as the first of the ten demo reads.
            App.Do("tap btn_print", "dialog positive", "tap btnMenu", "menu Potwierdzaj", "type txtkodREAD 5999999999994", "enter txtkodREAD");
            Assert.Equal("", printer.Take());

            for (int read = 2; read <= 10; read++)
                App.Do("type txtkodREAD 5900000000015", "enter txtkodREAD");
            // Splitting on ^XZ counts labels: nine more reads give nine labels.
            Assert.Equal(9, printer.Take().Split("^XZ").Count(label => label.Contains("Demo Mleko")));

            // The 11th read shows DEMO! and prints nothing.
            Assert.Contains("DEMO!", App.Do("type txtkodREAD 5900000000015", "enter txtkodREAD", "screen"));
            Assert.Equal("", printer.Take());
        }
    }
}
