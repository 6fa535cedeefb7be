using System.IO;
using BranoNo.Configuration;
using Xunit;

namespace BranoNo.Tests.Jobs
{
    // Counting goods into a document on ActivityDokumentScanAddUniversal.
    public class ScanUniversalTests
    {
        const string Milk = "5900000000015", Bread = "5900000000022";

        static string NewDocument() => App.Do("tap btn_doc", "tap buttonAdd", "type txtNewDocName D1", "enter txtNewDocName");

        /// <summary>
        /// Without a quantity only the screen after the code is returned. With one, the screen
        /// after the quantity is added too.
        /// </summary>
        static string Read(string code, string qty = null) =>
            App.Do($"type txtkodREAD {code}", "enter txtkodREAD") + (qty == null ? "" : App.Do($"type txtIlosc {qty}", "enter txtIlosc", "screen"));

        static long Lines() => (long)App.Scalar("select count(*) from Table2");

        static double Counted(string code) => (double)App.Scalar("select sum(Ilosc) from Table2 where KodKreskowy1 = $p0", code);

        [Fact]
        public void CountsScannedAndTypedCodesIntoANewDocument()
        {
            App.Fresh();
            App.ImportSampleProducts();
            // This static setting shows the imager button. It is set back at the end so later
            // tests start without it.
            Parametry.Par0_pokazywac_scan_from_imager = true;
            NewDocument();

            Read(Milk, "1");
            App.Do($"scan {Bread}", "tap btnSkaner", "wait", "type txtIlosc 3", "tap btnSavePos");
            string screen = Read(Milk, "2");

            Assert.Contains($"{Milk} | Mleko 2% 1L | IDX001", screen);
            Assert.Contains("| - | 3 | 6 | ZAPISANO", screen);
            // The two milk reads, 1 and then 2, merge into one line of 3.
            Assert.Equal(2, Lines());
            Assert.Equal(3, Counted(Milk));
            Assert.Equal(3, Counted(Bread));
            string positions = App.Do("tap btnDocPos", "screen");
            Assert.Contains($"{Milk} | IDX001 | Mleko 2% 1L | - | 3 | -", positions);
            Assert.Contains($"{Bread} | IDX002 | Chleb żytni 500g | - | 3 | -", positions);
            Parametry.Par0_pokazywac_scan_from_imager = false;
        }

        [Fact]
        public void UnknownCodeFollowsTheSettingsScreen()
        {
            App.Fresh();
            Parametry.Par54_pozwalac_na_pozycje_nie_bedaca_w_bazie = 0;
            App.Do("tap btn_parametry", "tap chkbUnknownBarcode_No", "back");
            NewDocument();

            // With "No" chosen for unknown codes, the code is refused with a message and no line
            // is written.
            Assert.Contains("NIEZAPISANO !", Read("123") + App.Screen());
            Assert.Contains("message: Brak produktu w bazie", App.Screen());
            Assert.Equal(0, Lines());

            // Goes back to the main screen, switches the setting to "Ask" and reopens document D1,
            // row 0.
            App.Do("dialog positive", "back", "back", "tap btn_parametry", "tap chkbUnknownBarcode_Ask", "back", "tap btn_doc", "item lv 0");
            Assert.Contains("Dodać mimo to?", Read("123") + App.Screen());
            // Confirming and entering the quantity as offered counts the code once.
            App.Do("dialog positive", "enter txtIlosc");
            Assert.Equal(1, Counted("123"));
        }

        [Fact]
        public void ExpectedQuantityDocumentRefusesMoreThanExpectedAndForeignCodes()
        {
            App.Fresh();
            Directory.CreateDirectory($"{App.Download}/Jretail");
            File.WriteAllText($"{App.Download}/Jretail/cc1.csv", $"{Milk};2\r\n");
            App.ImportSampleProducts();
            // Each line of the imported CSV is a code and its expected quantity, separated by ";".
            App.Do("tap btn_synchro_file", $"pick {App.Download}/Jretail/cc1.csv", "tap btnImpDocCCFromCSV", "wait", "dialog positive", "back");
            App.Do("tap btn_doc_cc", "item listView1 0");

            // 3 is more than the expected 2, so it is refused and the position stays at 0.
            Assert.Contains("Przekroczona ilość zadana.", Read(Milk, "3"));
            Assert.Equal(0, Counted(Milk));
            App.Do("dialog positive");
            Assert.Contains("Kodu nie ma na dokumencie.", Read(Bread) + App.Screen());
            App.Do("dialog positive");
            // Exactly the expected quantity is taken, still on the single line from the import.
            Assert.Contains("| 2 | 2 | 2 | ZAPISANO", Read(Milk, "2"));
            Assert.Equal(1, Lines());
        }

        [Fact]
        public void DemoDocumentTakesAtMostTenPositions()
        {
            App.Fresh();
            Parametry.Par54_pozwalac_na_pozycje_nie_bedaca_w_bazie = 0;
            NewDocument();
            // With no products imported, codes 101 to 1010 are all unknown, and each one makes its
            // own line.
            for (int i = 1; i <= Parametry.Par512_MaxDocPosQtyDemo; i++)
                Read($"10{i}", "1");

            Assert.Contains("NIEZAPISANO DEMO!", Read("999") + App.Screen());
            Assert.Contains("Ograniczenia wersji demo", App.Screen());
            Assert.Equal(10, Lines());
            App.Do("dialog positive");
            // At the limit a code already on the document still adds to its line: 101 goes from 1
            // to 2.
            Read("101", "1");
            Assert.Equal(2, Counted("101"));
        }
    }
}
