/*
 * Drives the document positions screen, product search, document manager and CSV exchange of
 * documents through App.Do step strings. Each test checks the rendered screen text and the local
 * database. Each test first calls Start for a fresh device, and most then import products and
 * build the INW-ST document for department szt with AssetDoc, which gives four positions to work
 * on. Edit changes one position's counted quantity through its row menu, and Counted reads that
 * quantity back from Table2. ImportCc writes a CSV into the download folder and imports it as a
 * document from the file sync screen.
 */
using System.IO;
using System.Linq;
using BranoNo.DataStructures;
using BranoNo.Services.LocalDB;
using Xunit;
using static BranoNo.Tests.Jobs.Docs;

namespace BranoNo.Tests.Jobs
{
    public class DocumentsHousekeepingTests
    {
        /// <summary>
        /// Returns the screen after the dialog closes, so callers assert on the list as it is then
        /// shown; row is a list index, so the product it hits depends on the list's current order
        /// and filter.
        /// </summary>
        static string Edit(int row, string qty) =>
            App.Do($"longitem lvDocPosL {row}", "menu Zmień ilość", $"type txtDocPosUpdate_IloscSpisana {qty}", "dialog positive", "screen");

        /// <summary>
        /// Ilosc is the counted quantity, as the edits show; it comes back boxed as a double, which
        /// is why the asserts compare it with values such as 2.5.
        /// </summary>
        static object Counted(string code) => App.Scalar("select Ilosc from Table2 where KodKreskowy1 = $p0", code);

        /// <summary>
        /// The two App.Do results are joined, so the returned text holds the import's result screen
        /// followed by whatever confirming its dialog gives.
        /// </summary>
        static string ImportCc(string name, string lines)
        {
            // The file name matters: the imported document is named after it, e.g.
            // Jretail-doc-CC1.csv becomes the document CC1 in the test below.
            File.WriteAllText($"{App.Download}/{name}", lines);
            return App.Do($"pick {App.Download}/{name}", "tap btnImpDocCCFromCSV", "wait", "screen") + App.Do("dialog positive");
        }

        [Fact]
        public void PositionsAreFilteredGroupedSortedCorrectedAndDeleted()
        {
            Start();
            App.ImportSampleProducts();
            AssetDoc();
            App.Do("longitem lv 0", "menu Pozycje");

            // The row shows code, index, name, expected 10, counted 2,5 and the difference counted
            // minus expected: 2,5 - 10 = -7,5.
            Assert.Contains($"[0] {Bread} | IDX002 | Chleb żytni 500g | 10 | 2,5 | -7,5", Edit(1, "2,5"));
            Assert.Equal(2.5, Counted(Bread));
            // Row 1 now edits Milk, not Bread, so the list's order changed after the first
            // correction was saved.
            Edit(1, "24");
            Assert.Equal(24.0, Counted(Milk));

            // Only mismatched rows remain: three of the four, and Milk, counted 24, is gone
            // because its count now matches what was expected.
            string differences = App.Do("tap btnDocPosL_Menu", "menu Tylko niezgodne", "screen");
            Assert.Contains("lvDocPosL ListView (3 rows)", differences);
            Assert.DoesNotContain(Milk, differences);
            // Tylko niezgodne is tapped a second time to switch that filter off before Grupuj is
            // turned on; grouped, the first row begins with 590000000 instead of a full code.
            Assert.Contains("[0] 590000000 |", App.Do("tap btnDocPosL_Menu", "menu Tylko niezgodne", "tap btnDocPosL_Menu", "menu Grupuj", "screen"));

            // Grupuj is turned off again first, so the search runs on the plain list, and Masło
            // leaves a single row, 5900000000039.
            string found = App.Do("tap btnDocPosL_Menu", "menu Grupuj", "tap btnDocPosL_Menu", "menu Tryb wyszukiwania", "type txtDocPosL_Search Masło", "tap btnDocPosL_Search", "screen");
            Assert.Contains("lvDocPosL ListView (1 rows)\n    [0] 5900000000039 |", found);
            // Deleting the position removes its Table2 row: four positions become three and none
            // has that code.
            App.Do("longitem lvDocPosL 0", "menu Usuń pozycję", "dialog positive");
            Assert.Equal(3, Count("select count(*) from Table2"));
            Assert.Equal(0, Count("select count(*) from Table2 where KodKreskowy1 = '5900000000039'"));
        }

        // Fifteen products of unit szt (as many as the demo imports), the second without an index.
        static void ImportProducts()
        {
            string file = $"{App.Download}/Jretail/towary.csv";
            // The D2 format gives codes 5900000000101 to 5900000000115; only i == 2 gets an empty
            // index field, every other row gets IDX and its number.
            File.WriteAllLines(file, new[] { "Kod kreskowy;Nazwa;Cena zakupu;Cena sprzedaży;Stan;Indeks;Jednostka;Dzielnik;Gramatura" }
                .Concat(Enumerable.Range(1, 15).Select(i => $"59000000001{i:D2};Towar {i};1,00;2,00;1;{(i == 2 ? "" : $"IDX{i}")};szt;1;1 szt")));
            // The import ends on a result dialog, confirmed before going back.
            App.Do("tap btn_synchro_file", $"pick {file}", "tap btnImpProdFromCSV", "wait", "dialog positive", "back");
        }

        [Fact]
        public void TheListScrollsToTheCorrectedPositionAndMarksIt()
        {
            Start();
            ImportProducts();
            AssetDoc();
            // Sorting by read order keeps the import order, so row 4 is the fifth product,
            // 5900000000105.
            App.Do("longitem lv 0", "menu Pozycje", "tap btnDocPosL_Menu", "menu Sortuj wg kolejności odczytu");

            // After the edit the counter reads position 5 of 15 and the list starts at row [4], so
            // it has scrolled to the edited row.
            string list = Edit(4, "1");
            Assert.Contains("txtInfoDocPosNag_Zaznaczona TextView \"Poz: 5/15\"", list);
            Assert.Contains("lvDocPosL ListView (15 rows)\n    [4] 5900000000105 |", list);
        }

        [Fact]
        public void AnEmptyQuantityIsReportedAndNothingSaved()
        {
            Start();
            App.ImportSampleProducts();
            AssetDoc();
            App.Do("longitem lv 0", "menu Pozycje");

            // An empty quantity fails number parsing; the parse message shows as a toast and the
            // count stays 0.
            Assert.Contains("toast: The input string '' was not in a correct format.", Edit(1, ""));
            Assert.Equal(0.0, Counted(Bread));
        }

        [Fact]
        public void ProductSearchSkipsALeadingSpace()
        {
            Start();
            App.ImportSampleProducts();
            AssetDoc();

            // The two spaces after txtSearch type a leading space; the search must still find
            // Masło and no SQL syntax error may surface.
            string found = App.Do("longitem lv 0", "menu Pozycje", "tap ibDocPosL_SearchProduct", "type txtSearch  masło", "screen");
            Assert.Contains("list ListView (1 rows)\n    [0] 5900000000039 | Masło 200g | IDX003", found);
            Assert.DoesNotContain("syntax error", found);
        }

        [Fact]
        public void ProductSearchShowsAProductWithoutAnIndexWithNone()
        {
            Start();
            ImportProducts();
            AssetDoc();

            string found = App.Do("longitem lv 0", "menu Pozycje", "tap ibDocPosL_SearchProduct", "type txtSearch Towar", "screen");
            // A product without an index shows only code and name, so its row ends right after
            // Towar 2 with no separator.
            Assert.Contains("[0] 5900000000101 | Towar 1 | IDX1\n    [1] 5900000000102 | Towar 2\n", found);
        }

        [Fact]
        public void ProductSearchHandsTheChosenCodeToCountingAndClosingHandsNone()
        {
            Start();
            App.ImportSampleProducts();
            AssetDoc();
            App.Do("longitem lv 0", "menu Pozycje");

            // Text already typed in the positions search box carries into the product search,
            // which opens filtered on masło.
            Assert.Contains("[0] 5900000000039 | Masło 200g | IDX003", App.Do("type txtDocPosL_Search masło", "tap ibDocPosL_SearchProduct", "screen"));
            // Closing the product search with btnBack hands back no code and returns to the
            // positions list.
            Assert.Contains("activity: ActivityDokumentPozycjeLista", App.Do("tap btnBack", "wait", "screen"));

            // Choosing a row hands its code to the counting screen, which opens showing that
            // product.
            string scan = App.Do("tap ibDocPosL_SearchProduct", "type txtSearch chleb", "item list 0", "wait", "screen");
            Assert.Contains("activity: ActivityDokumentScanAddUniversal", scan);
            Assert.Contains($"{Bread} | Chleb żytni 500g", scan);
        }

        [Fact]
        public void TheManagerRenamesRetypesFlagsRestoresAndDeletesDocuments()
        {
            Start();
            App.Manager();
            App.Do("tap btn_doc");
            New("A");
            New("B");

            // Row 1 is document A: the list shows B above A, and the query below finds A's changes
            // under DocId 1.
            App.Do("longitem lv 1", "menu Zmień nazwę", "type txtDocName A2", "dialog positive");
            // Same row, two changes: the type becomes DOS, then the document is flagged for
            // export, stored as DocDoEksportu = 1.
            App.Do("longitem lv 1", "menu Zmień typ", "menu DOS", "dialog positive", "longitem lv 1", "menu Do eksportu");
            Assert.Equal("A2|DOS|1", App.Scalar("select DocOpis || '|' || DocTyp || '|' || DocDoEksportu from DocTable1 where DocId = 1"));

            // Sending to the API marks documents as sent; here the app's own helper does it.
            foreach (int id in new[] { 1, 2 })
                new SQLiteHelper(Android.App.Application.Context).UpdateDocSendStatus_Simple(new DocTable1 { DocId = id, DocSendStatus = 1 });
            // With both documents marked sent, the sent filter lists both, and opening a sent one
            // gives a refusal message instead of the document.
            Assert.Contains("lv ListView (2 rows)", App.Do("tap btnMenu", "menu Tylko wysłane", "screen"));
            Assert.Contains("Dokument został wysłany, nie można go otworzyć.", App.Do("item lv 0", "screen"));

            // The message is closed first; row 0 is B, so B goes back to DocSendStatus 0 while A
            // stays sent.
            App.Do("dialog positive", "longitem lv 0", "menu Oznacz jako niewysłany");
            Assert.Equal(0L, App.Scalar("select DocSendStatus from DocTable1 where DocOpis = 'B'"));
            App.Do("tap btnMenu", "menu Usuń wszystkie", "dialog positive");
            // Deleting all leaves only B, the document marked unsent; A, still sent, is gone.
            Assert.Equal("B", App.Scalar("select group_concat(DocOpis) from DocTable1"));

            // B, the remaining document, is deleted from its own row menu, leaving DocTable1
            // empty.
            App.Do("tap btnMenu", "menu Tylko wysłane", "longitem lv 0", "menu Usuń", "dialog positive");
            Assert.Equal(0, Count("select count(*) from DocTable1"));
        }

        [Fact]
        public void ADocumentIsSharedAsACsvInTheExchangeFolder()
        {
            Start();
            App.ImportSampleProducts();
            AssetDoc();
            App.Do("longitem lv 0", "menu Pozycje");
            Edit(1, "3");

            // The shared file is named Jretail-doc- plus the document's name #szt#, in the Jretail
            // exchange folder.
            string file = $"{App.Download}/Jretail/Jretail-doc-#szt#.csv";
            Assert.Contains($"share: Udostępnij: {file}", App.Do("tap btnDocPosL_Back", "longitem lv 0", "menu Udostępnij", "wait", "screen"));
            // One code;counted line per position joined by CRLF with no final break; Bread is
            // first because Start sets last-scanned-on-top for exports and Bread was the only
            // position edited, counted 3.
            Assert.Equal($"{Bread};3\r\n{Milk};0\r\n5900000000039;0\r\n5900000000046;0", File.ReadAllText(file));

            New("INW/01");
            // A name with a slash cannot be a plain file name; sharing INW/01 must name the file
            // it tried without an app exception.
            string refused = App.Do("longitem lv 0", "menu Udostępnij", "wait", "screen");
            Assert.Contains("Jretail-doc-INW/01.csv", refused);
            Assert.DoesNotContain("app exception", refused);
        }

        [Fact]
        public void ACcDocumentComesFromACsvAndIsListedAndShared()
        {
            Start();
            App.Do("tap btn_synchro_file");
            // The document is named CC1 from the file name, flagged as CC with type STD, and the
            // CSV's quantities become expected ones: 5 + 3 = 8 in IloscZad, nothing counted.
            Assert.Contains("Import dokumentu zakończony.", ImportCc("Jretail-doc-CC1.csv", $"{Milk};5\r\n{Bread};3\r\n"));
            Assert.Equal("CC1|1|STD", App.Scalar("select DocOpis || '|' || DocIsCC || '|' || DocTyp from DocTable1"));
            Assert.Equal(8.0, App.Scalar("select sum(IloscZad) from Table2"));
            Assert.Equal(0.0, App.Scalar("select sum(Ilosc) from Table2"));

            // The CC list filtered on CC shows one row: name, type, 2 positions, expected 8,
            // counted 0.
            Assert.Contains("listView1 ListView (1 rows)\n    [0] CC1 | STD | 2 | 8 | 0", App.Do("back", "tap btn_doc_cc", "type txtSearch CC", "enter txtSearch", "screen"));
            App.Do("longitem listView1 0", "menu Udostępnij jako CSV", "wait");
            // The CC export writes code;counted;expected per line, so Milk gives 0 counted and 5
            // expected.
            Assert.Equal($"{Milk};0;5\r\n{Bread};0;3", File.ReadAllText($"{App.Download}/Jretail/Jretail-doc-CC1.csv"));
        }

        [Fact]
        public void ACsvNameClashGetsANumberAndABadLineImportsNothing()
        {
            Start();
            App.Do("tap btn_synchro_file");
            ImportCc("Jretail-doc-CC1.csv", $"{Milk};5\r\n");
            // The same file name imported twice keeps both documents; the second gets the suffix
            // (1).
            ImportCc("Jretail-doc-CC1.csv", $"{Milk};5\r\n");
            Assert.Equal("CC1,CC1 (1)", App.Scalar("select group_concat(DocOpis) from DocTable1"));

            // One bad line, abc;x, stops the whole file: the summary counts one row and one error,
            // and documents and positions stay at the two from the earlier imports.
            string bad = ImportCc("Jretail-doc-BAD.csv", $"{Milk};5\r\nabc;x\r\n");
            Assert.Contains("Wiersze: 1\n           Błędy: 1", bad);
            Assert.Equal(2, Count("select count(*) from DocTable1"));
            Assert.Equal(2, Count("select count(*) from Table2"));
        }
    }
}
