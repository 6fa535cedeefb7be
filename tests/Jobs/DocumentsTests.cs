/*
 * Holds the shared document steps in Docs and tests of the document list and of creating
 * documents. The tests cover filtering and opening, name, type and suffix settings, the
 * one-document and demo limits, and the INW-ST document built from a department. Docs.Start comes
 * first in each test: it resets the device through App.Fresh, then sets the static Parametry flags
 * the later steps rely on. New and AssetDoc build documents through the screens and return the
 * screen text.
 */
using System;
using BranoNo.Configuration;
using Xunit;

namespace BranoNo.Tests.Jobs
{
    // The document steps shared by the document tests.
    internal static class Docs
    {
        /// <summary>
        /// Codes of two sample products that the document tests count and export.
        /// </summary>
        public const string Milk = "5900000000015", Bread = "5900000000022";

        // A clean device with the document settings these tests rely on.
        public static void Start()
        {
            App.Fresh();
            // The chained assignment sets all three to false: no suffix on new names, no
            // one-document limit and no API sync.
            Parametry.Par512_SufixInNewDocName = Parametry.Par51_OgraniczenieDoJednegoDokumentu = Parametry.ApiSyncAllowed = false;
            // USB sync stays on, and exported positions put the last scanned first, which the CSV
            // export assertions depend on.
            Parametry.UsbSyncAllowed = Parametry.SortingDocPosLastScanOnTopInExportApiOrFile = true;
        }

        // From the document list: a new STD document, then back from its counting screen to the list.
        public static string New(string name) =>
            App.Do("tap buttonAdd", $"type txtNewDocName {name}", "enter txtNewDocName", "screen") + App.Do("back");

        // From the main screen (products imported): an INW-ST document for department "szt" (4 products), back on the list.
        public static string AssetDoc() =>
            App.Do("tap btn_doc", "tap buttonAdd", "item spinner1 2", "type txtNewDocWydzial szt", "tap btnSave", "wait", "screen") + App.Do("back");

        /// <summary>
        /// count(*) comes back as a long; the cast fails for a query returning any other type.
        /// </summary>
        public static long Count(string sql) => (long)App.Scalar(sql);
    }

    public class DocumentsTests
    {
        [Fact]
        public void TheListIsFilteredByNameAndATapOpensTheDocument()
        {
            Docs.Start();
            App.Do("tap btn_doc");
            Docs.New("INW-A");
            Docs.New("DOS-B");

            // Filtering on B leaves only DOS-B, and the filter text is shown above the list.
            string filtered = App.Do("type txtSearch B", "enter txtSearch", "screen");
            Assert.Contains("txtFilter TextView \"Filtr : B\"", filtered);
            Assert.Contains("lv ListView (1 rows)\n    [0] DOS-B | STD", filtered);
            Assert.Contains("lv ListView (2 rows)", App.Do("tap iv_FilterClear", "screen"));
            // After clearing the filter, row 1 is INW-A, the first created; opening it sets
            // Parametry.DocId to its id 1.
            Assert.Contains("TextView_app TextView \"Dokumenty - INW-A", App.Do("item lv 1", "screen"));
            Assert.Equal(1, Parametry.DocId);
        }

        [Fact]
        public void ANewDocumentTakesTheTypedNameAndTypeWithTheSuffixAndLimitTheSettingsSet()
        {
            Docs.Start();
            // spinner1 item 1 is the type stored as INW.
            string scan = App.Do("tap btn_doc", "tap buttonAdd", "item spinner1 1", "type txtNewDocName INW1", "enter txtNewDocName", "screen");
            Assert.Contains("activity: ActivityDokumentScanAddUniversal", scan);
            Assert.Equal("INW", App.Scalar("select DocTyp from DocTable1 where DocOpis = 'INW1'"));

            App.Do("back", "back", "tap btn_parametry", "tap par512_sufixInNewDocName_checkbox", "type par512_sufixValueInNewDocName_EditText _yyyy", "back", "tap btn_doc");
            Docs.New("SUF");
            // The suffix _yyyy is used as a date format, so the name becomes SUF_ followed by the
            // current year.
            Assert.Equal($"SUF_{DateTime.Now:yyyy}", App.Scalar("select DocOpis from DocTable1 where DocOpis like 'SUF%'"));

            App.Do("back", "tap btn_parametry", "tap par512_sufixInNewDocName_checkbox", "tap chkb_show_only_one_document", "back", "tap btn_doc");
            // The suffix is switched off and the one-document limit on; with two documents
            // present, adding another is refused and the count stays 2.
            Assert.Contains("Włączone jest ograniczenie do jednego dokumentu.", App.Do("tap buttonAdd", "screen"));
            Assert.Equal(2, Docs.Count("select count(*) from DocTable1"));
            // The limit switched on through the screen is reset here.
            Parametry.Par51_OgraniczenieDoJednegoDokumentu = false;
        }

        [Fact]
        public void ASuffixThatIsNoDateFormatIsReportedAndTheFormStaysOpen()
        {
            Docs.Start();
            // The trailing unmatched quote makes the suffix an invalid date format.
            App.Do("tap btn_parametry", "tap par512_sufixInNewDocName_checkbox", "type par512_sufixValueInNewDocName_EditText _yyyy'", "back", "tap btn_doc");

            string form = App.Do("tap buttonAdd", "type txtNewDocName SUF", "enter txtNewDocName", "screen");
            Assert.Contains("activity: ActivityDokumentAdd", form);
            // Formatting throws; its message shows as a toast, the add form stays open and no
            // document is written.
            Assert.Contains("toast: Cannot find a matching quote character", form);
            Assert.DoesNotContain("error:", form);
            Assert.Equal(0, Docs.Count("select count(*) from DocTable1"));
        }

        [Fact]
        public void ADuplicateNameAndAFourthDocumentInDemoModeAreRefused()
        {
            Docs.Start();
            App.Do("tap btn_doc");
            Docs.New("A");

            // A second document named A is refused with a message and not stored.
            Assert.Contains("message: Dokument nie został utworzony.", App.Do("tap buttonAdd", "type txtNewDocName A", "enter txtNewDocName", "screen"));
            Assert.Equal(1, Docs.Count("select count(*) from DocTable1"));

            App.Do("dialog positive", "tap btnBack");
            Docs.New("B");
            Docs.New("C");
            // Three documents reach the demo limit, so adding a fourth is refused at once.
            Assert.Contains("message: Osiągnięto limit dokumentów w wersji demo (3).", App.Do("tap buttonAdd", "screen"));
            Assert.Equal(3, Docs.Count("select count(*) from DocTable1"));
        }

        [Fact]
        public void AnAssetRegisterDocumentHoldsTheMatchingProductsWithTheirStockAsExpected()
        {
            Docs.Start();
            App.ImportSampleProducts();

            // Department xyz matches no product, so no document is created.
            string none = App.Do("tap btn_doc", "tap buttonAdd", "item spinner1 2", "type txtNewDocWydzial xyz", "tap btnSave", "screen");
            Assert.Contains("Brak pasujących pozycji. Dokument nie został utworzony.", none);
            Assert.Equal(0, Docs.Count("select count(*) from DocTable1"));

            string scan = App.Do("dialog positive", "type txtNewDocWydzial szt", "tap btnSave", "wait", "screen");
            Assert.Contains("activity: ActivityDokumentScanAddUniversal", scan);
            // The document is named #szt# after the department, typed INW-ST, and holds the 4 szt
            // products with expected quantities summing to 94 and nothing counted.
            Assert.Equal("INW-ST", App.Scalar("select DocTyp from DocTable1 where DocOpis = '#szt#'"));
            Assert.Equal(4, Docs.Count("select count(*) from Table2"));
            Assert.Equal(94.0, App.Scalar("select sum(IloscZad) from Table2"));
            Assert.Equal(0.0, App.Scalar("select sum(Ilosc) from Table2"));
        }
    }
}
