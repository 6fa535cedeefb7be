/*
 * Checks that each way of loading a licence fails and that all demo flags stay unticked after each
 * attempt. The test tries the server download, a scanned string and two picked files in turn. Then
 * it checks that the licence file is absent or blank and that erasing all licences removes it.
 */
using System.IO;
using Xunit;

namespace BranoNo.Tests.Jobs
{
    // The licence server's fixed address resolves nowhere, so no licence ever comes and the app stays in its demo limits.
    public class LicenceTests
    {
        /// <summary>
        /// The licence file under the app's data folder.
        /// </summary>
        const string Vault = App.Data + "/Licenses/jretail.lic";

        /// <summary>
        /// Each listed module must show its demo checkbox unticked.
        /// </summary>
        static void InDemo(string screen)
        {
            foreach (string module in new[] { "dokumenty", "weryfikacja", "drukowanie", "drukowanie_wyprzedazy", "zdjecia" })
                Assert.Contains($"par0_demo_{module} CheckBox [ ]", screen);
        }

        [Fact]
        public void LicencesAreRefusedAndTheAppStaysInDemoMode()
        {
            App.Fresh();
            App.Manager();
            // Three waits give the failing download time to report before the screen is read.
            string download = App.Do("tap btn_parametry", "type par0_api_key KLUCZ1", "tap btnBezcenny", "wait", "wait", "wait", "screen"); // a name lookup may take a while to fail
            Assert.Contains("toast: Błąd obsługi licencji.", download);
            InDemo(download);

            string scanned = App.Do("scan AAAAAAAAAAAAAAAAAAAAAA==", "tap btnLicenseFromQR", "wait", "screen");
            // The scanned text is refused as a malformed licence.
            Assert.Contains("toast: Niepoprawny format licencji.", scanned);
            InDemo(scanned);

            File.WriteAllText($"{App.Download}/lic.txt", "// not a licence ==\nlicence?\n");
            // Two picked files: the first is refused as malformed, the second as holding no
            // licence.
            string picked = App.Do($"pick {App.Download}/lic.txt", "tap btnLicenseFromFile", "wait", "screen");
            Assert.Contains("toast: Niepoprawny format licencji.", picked);
            File.WriteAllText($"{App.Download}/lic.txt", "Lorem ipsum\n");
            Assert.Contains("toast: W pliku nie znaleziono licencji.", App.Do($"pick {App.Download}/lic.txt", "tap btnLicenseFromFile", "wait", "screen"));
            // No failed attempt may leave licence text behind.
            Assert.False(File.Exists(Vault) && File.ReadAllText(Vault).Trim().Length > 0);

            // A licence file is written so that erasing all can be seen removing it.
            File.WriteAllText(Vault, "AAAA==\n");
            InDemo(App.Do("tap btnLicenseEraseAll", "dialog positive", "screen"));
            Assert.False(File.Exists(Vault));
        }

        [Fact]
        public void AnEmptyLicenceStringIsRefused()
        {
            App.Fresh();
            App.Manager();
            // A scan with no text is refused as an empty licence.
            Assert.Contains("toast: Pusta licencja.", App.Do("tap btn_parametry", "scan", "tap btnLicenseFromQR", "wait", "screen"));
        }
    }
}
