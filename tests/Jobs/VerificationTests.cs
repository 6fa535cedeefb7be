/*
 * Drives the app's verification screen through the App helpers: each test resets the app, sets
 * parameters, loads sample products and sometimes edits their rows, then types a code into the
 * search field and checks the text of the resulting screen. Open prepares a manager session and
 * turns on GS1-128 analysis through the settings screen. Read performs one lookup and returns the
 * screen dump. Gs1 builds a GS1-128 code whose expiry date is counted from today, so the expiry
 * checks give the same result on any day.
 */
using System;
using BranoNo.Configuration;
using Xunit;

namespace BranoNo.Tests.Jobs
{
    public class VerificationTests
    {
        // The manager (who sees prices and stock) opens the verification screen with GS1-128 analysis set on the settings screen.
        static void Open()
        {
            App.Fresh();
            // The flag is cleared first so that the checkbox tap in the settings screen starts
            // from a known state.
            Parametry.Par514_Analyze_GS128_In_Veryfication = false;
            App.Manager();
            App.ImportSampleProducts();
            // Sets the expiry alert to 5 days, which puts the 3-day code in
            // Gs1CodeIsParsedAndItsExpiryFlagged inside the warning window. "dialog positive"
            // accepts the dialog shown when the verification view opens.
            App.Do("tap btn_parametry", "tap par514_txtViewCaption_UseGS1128_checkbox", "type par514_ExpiryDayAlert_GS128_EditText 5", "back", "tap btn_view", "dialog positive");
        }

        /// <summary>
        /// Pressing enter in the search field starts the lookup, and "screen" returns the rendered
        /// text that every assertion matches against.
        /// </summary>
        static string Read(string code) => App.Do("type edTxtKodSzukany " + code, "enter edTxtKodSzukany", "screen");

        /// <summary>
        /// Builds AI 01 with its 14-digit GTIN, then AI 17 with a six-digit yyMMdd date, then AI 10
        /// with the batch. The variable-length batch goes last, so it needs no separator.
        /// </summary>
        static string Gs1(string gtin, int days, string batch) => "01" + gtin + "17" + DateTime.Today.AddDays(days).ToString("yyMMdd") + "10" + batch;

        [Fact]
        public void KnownProductShowsItsCard()
        {
            Open();
            // Gives the product a deposit and a unit price text, so that both appear on the card.
            App.Scalar("UPDATE Table1 SET Kaucja = 0.5, CenaZaJednostke = '3,49 zł/l' WHERE KodKreskowy = '5900000000015'");

            string card = Read("5900000000015");
            // The pattern allows `0*` after each amount, so "0,5" and "0,500" both match, and
            // amounts use a decimal comma.
            Assert.Matches(@"\[0\] 5900000000015 \| Mleko 2% 1L \|.*IDX001\\nszt\\n3,49 zł/l\\n1 l \| Kaucja \| 0,500* \| 2,100* \| 3,490* \| 24 \|", card);
            Assert.DoesNotContain("app exception", card);
        }

        // A worker sees "?" for the purchase price beside the minimum price too, with GS1-128 analysis on or off.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void WorkerSeesNoPurchasePriceBesideTheMinimumPrice(bool gs1)
        {
            // Skips Open and App.Manager, so the screen is seen in the worker role, and the GS1
            // flag is set directly in code.
            App.Fresh();
            Parametry.Par514_Analyze_GS128_In_Veryfication = gs1;
            App.ImportSampleProducts();
            App.Scalar("UPDATE Table1 SET CenaPCMin = 2.5 WHERE KodKreskowy = '5900000000015'");
            App.Do("tap btn_view", "dialog positive");

            // Purchase-related columns show "?", while the 2.5 minimum price set above still shows
            // as 2,50.
            Assert.Matches(@"\| \? \| 3,490* \| \? \| \? \| 2,50* \|", Read("5900000000015"));
        }

        [Fact]
        public void Gs1CodeIsParsedAndItsExpiryFlagged()
        {
            Open();

            // An expiry 3 days away falls within the 5-day alert, so the card shows the warning,
            // and the date is printed as dd.MM.yyyy.
            string near = Read(Gs1("05900000000015", 3, "LOT1"));
            Assert.Contains("| Mleko 2% 1L | GS1-128 | Zbliża się koniec daty ważności. | (01) GTIN | 05900000000015 | (17) | "
                + DateTime.Today.AddDays(3).ToString("dd.MM.yyyy") + " | (10) | LOT1 |", near);

            // An expiry one day in the past raises a message box and also marks the card.
            string expired = Read(Gs1("05900000000015", -1, "LOT2"));
            Assert.Contains("message: Data ważności minęła!", expired);
            Assert.Contains("| Mleko 2% 1L | GS1-128 | Data ważności minęła! |", expired);
        }

        [Fact]
        public void Gs1DateAndBatchAreReadWhole()
        {
            Open();
            string date = DateTime.Today.AddDays(30).ToString("dd.MM.yyyy");

            // the GTIN holds "17250101", which is no expiry date
            Assert.Contains("| (01) GTIN | 05901725010105 | (17) | " + date + " | (10) | LOT4 |", Read(Gs1("05901725010105", 30, "LOT4")));

            // The batch "A10B" contains "10", but it must stay whole and not be split as a new AI.
            Assert.Contains("| (17) | " + date + " | (10) | A10B |", Read(Gs1("05900000000015", 30, "A10B")));
        }

        [Fact]
        public void UnknownCodeAndBadGtinCheckDigitFindNoProduct()
        {
            Open();

            Assert.Contains("[0] 5900000000999 | ? Brak produktu w bazie |", Read("5900000000999"));

            // Same GTIN as the known product but with its last digit changed from 5 to 6, so the
            // check digit fails and no product is found.
            string badCheckDigit = Read(Gs1("05900000000016", 30, "LOT3"));
            Assert.Contains("| ? Brak produktu w bazie | GS1-128 | Brak poprawnego GTIN (01) lub (02) w kodzie GS1-128. |", badCheckDigit);
        }

        [Fact]
        public void DemoModeRefusesReadsAfterTheTenth()
        {
            Open();
            // Ten lookups of the same product are allowed.
            for (int i = 0; i < 10; i++)
                Assert.Contains("| Mleko 2% 1L |", Read("5900000000015"));

            string refused = Read("5900000000022");
            // The eleventh lookup shows a demo message with the scanned code, and the product card
            // is not rendered.
            Assert.Contains("message: DEMO! \n           5900000000022", refused);
            Assert.DoesNotContain("Chleb", refused);
        }
    }
}
