using System.Linq;
using Xunit;

namespace BranoNo.Tests.Jobs
{
    // RFID inventory, tags into a document, locate; tags come from the reader stand-in through `rfid`.
    public class RfidTests
    {
        // SGTIN-96 EPCs: milk 5900000000015 (serials 1, 2), bread 5900000000022, and 5900000000091 that is not in the base.
        const string Milk1 = "3035681B8000004000000001", Milk2 = "3035681B8000004000000002",
            Bread = "3035681B8000008000000001", Unknown = "3035681B8000024000000001";

        /// <summary>
        /// Each argument is an EPC, then an optional TID and RSSI. The trigger is pressed before
        /// the tags and released after them.
        /// </summary>
        static string Read(params string[] tags) =>
            App.Do(tags.Select(t => $"rfid tag {t}").Prepend("rfid press").Append("rfid release").Append("screen").ToArray());

        // A fresh device with the sample products, the given settings ticked on the settings screen.
        static void Setup(params string[] checkboxes)
        {
            App.Fresh();
            App.ImportSampleProducts();
            // Back leaves the settings screen so the ticked boxes are kept.
            App.Do(checkboxes.Select(c => $"tap {c}").Prepend("tap btn_parametry").Append("back").ToArray());
        }

        static string NewDocumentRfid() =>
            App.Do("tap btn_doc", "tap buttonAdd", "type txtNewDocName R1", "enter txtNewDocName", "tap btnDocPos", "tap btnDocPosL_Rfid");

        /// <summary>
        /// total() returns 0.0 when no line matches, so the cast to double holds for codes with no
        /// line.
        /// </summary>
        static double Counted(string code) => (double)App.Scalar("select total(Ilosc) from Table2 where KodKreskowy1 = $p0", code);

        [Fact]
        public void ReadsAndListsKnownAndUnknownTagsClearsAndSetsPower()
        {
            Setup();
            App.Do("tap btn_rfidInwentory");
            string screen = Read($"{Milk1} E2001 -55", $"{Bread} E2002 -60", $"{Unknown} E2003 -70");

            Assert.Contains($"[0] Mleko 2% 1L | {Milk1} | TID | E2001 | RSSI | -55", screen);
            Assert.Contains($"[1] Chleb żytni 500g | {Bread} | TID | E2002", screen);
            Assert.Contains($"[2] ? Brak produktu w bazie | {Unknown} | TID | E2003", screen);
            Assert.Contains("qtyTags TextView \"3\"", screen);

            // Clearing the list also resets the counter. The typed power must reach the reader and
            // still show when the screen is opened again.
            screen = App.Do("type txtTransmitPowerIndex 150", "tap btnClearTags", "screen");
            Assert.Contains("lv ListView (0 rows)", screen);
            Assert.Contains("qtyTags TextView \"0\"", screen);
            Assert.Equal(150, ActivityRfidSearchItems.RfidProvider.GetTransmitPowerIndex());
            Assert.Contains("txtTransmitPowerIndex EditText \"150\"", App.Do("tap btnBack", "tap btn_rfidInwentory", "screen"));
        }

        [Fact]
        public void PutsTagsIntoTheDocumentByEpcAndCountsThem()
        {
            Setup("par57_rfid_enable_checkbox", "par513_rfid_identification_epc_checkbox");
            NewDocumentRfid();
            // The two milk tags have different serials.
            Read(Milk1, Milk2, Bread, Unknown);
            string positions = App.Do("tap btnTagsToDoc", "tap buttonTagsToDoc_Known", "screen");

            // With EPC identification both milk tags fall on the product code 5900000000015 and
            // make one position with quantity 2.
            Assert.Contains("5900000000015 | IDX001 | Mleko 2% 1L | - | 2 | -", positions);
            Assert.Contains("5900000000022 | IDX002 | Chleb żytni 500g | - | 1 | -", positions);
            Assert.Equal(2, Counted("5900000000015"));
            // Only known tags go in, so the code of the tag missing from the base gets no
            // quantity.
            Assert.Equal(0, Counted("05900000000091"));
        }

        [Fact]
        public void CancelLeavesTheDocumentThenAllPutsTagsByTid()
        {
            Setup("par57_rfid_enable_checkbox");
            NewDocumentRfid();
            Read($"{Milk1} E2001", $"{Unknown} E2003");
            // Back on the choice dialog cancels it: the screen stays and no line is written.
            string screen = App.Do("tap btnTagsToDoc", "tap btnBack", "screen");

            Assert.Contains("activity: ActivityRfidSearchItems", screen);
            Assert.Equal(0L, App.Scalar("select count(*) from Table2"));
            // Without EPC identification, positions are keyed by TID. "All" also takes the tag
            // missing from the base.
            Assert.Contains("E2003 | ? Brak produktu w bazie | - | 1 | -", App.Do("tap btnTagsToDoc", "tap buttonTagsToDoc_All", "screen"));
            Assert.Equal(1, Counted("E2001"));
        }

        [Fact]
        public void LocateShowsTheDistanceWhileTheTriggerIsHeld()
        {
            Setup();
            App.Do("tap btn_rfidInwentory");
            Read($"{Milk1} E2001", $"{Bread} E2002");
            // The long press on row 1 picks the bread tag to locate; the trigger is then held.
            App.Do("longitem lv 1", "rfid press");
            string screen = App.Do($"rfid tag {Milk1} - -40", $"rfid tag {Bread} - -45", "screen");

            Assert.Contains($"txtRfidTag TextView \"{Bread}\"", screen);
            // Readings of other tags are ignored. Bread at -45 shows 75 out of 100, and at -40 it
            // shows 83.
            Assert.Contains("txtRfidRss EditText \"75\"", screen);
            Assert.Contains("pbRfidRssi ProgressBar 75/100", screen);
            // Once the trigger is released the reader takes no tags.
            Assert.Contains("reader idle", App.Do("rfid release", $"rfid tag {Bread} - -30"));
        }

        [Fact]
        public void LocateGoesOnAfterTheAppWasAway()
        {
            Setup();
            App.Do("tap btn_rfidInwentory");
            Read($"{Milk1} E2001");
            // The app goes to the background between picking the tag and pressing the trigger.
            App.Do("longitem lv 0", "home", "rfid press");

            Assert.Contains("txtRfidRss EditText \"83\"", App.Do($"rfid tag {Milk1} - -40", "screen", "rfid release"));
        }

        [Fact]
        public void TheStoredPowerIsSetOnTheReaderWhenTheScreenOpens()
        {
            Setup();
            App.Do("tap btn_rfidInwentory", "type txtTransmitPowerIndex 150", "tap btnBack", "tap btn_rfidInwentory");

            Assert.Equal(150, ActivityRfidSearchItems.RfidProvider.GetTransmitPowerIndex());
        }

        [Fact]
        public void EpcPrefixFilterAndRepeatedTagCountedOnce()
        {
            Setup();
            // Prefixes are separated by ";". Only the milk EPC starts with the first one, and none
            // starts with 99, so the bread tag is dropped.
            App.Do("tap btn_parametry", "type par513_rfidPrefixes_editText 3035681B8000004;99", "back", "tap btn_rfidInwentory");
            string screen = Read($"{Milk1} E2001 -70", $"{Bread} E2002", $"{Milk1} E2001 -50", $"{Milk1} E2001 -40");

            Assert.Contains("lv ListView (1 rows)", screen);
            // The repeated milk tag stays one row and shows the RSSI of its last reading, -40.
            Assert.Contains($"Mleko 2% 1L | {Milk1} | TID | E2001 | RSSI | -40", screen);
            Assert.Contains("qtyTags TextView \"1\"", screen);
        }
    }
}
