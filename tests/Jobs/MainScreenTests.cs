/*
 * Checks that manager mode opens only for the manager's password, 3214 on a fresh device. The
 * second test shows that the password is read from app_cfg, so changing that file and restarting
 * changes it.
 */
using System.IO;
using Xunit;

namespace BranoNo.Tests.Jobs
{
    public class MainScreenTests
    {
        [Fact]
        public void ManagerModeNeedsTheManagersPassword()
        {
            App.Fresh();

            string refused = App.Do("tap btn_pracownik", "type editTextDocNr 1111", "dialog positive", "screen");
            Assert.Contains("Dostęp niedozwolony", refused);
            Assert.DoesNotContain("Tryb kierownika", refused);

            string granted = App.Do("dialog positive", "type editTextDocNr 3214", "dialog positive", "screen");
            Assert.Contains("app_version_text TextView \"Jretail Mobile - Tryb kierownika", granted);
        }

        [Fact]
        public void TheManagersPasswordIsASetting()
        {
            App.Fresh();
            App.Manager();
            // The option is ticked and unticked, so its value ends unchanged, before the screen is
            // left and app_cfg is read.
            App.Do("tap btn_parametry", "tap par3_extend_info", "tap par3_extend_info", "back");
            string cfg = App.Data + "/app_cfg";
            string[] lines = File.ReadAllLines(cfg);
            // Index 47, the 48th line, holds the password; 5678 written there replaces 3214 after
            // a restart.
            Assert.Equal("3214", lines[47]);
            lines[47] = "5678";
            File.WriteAllLines(cfg, lines);
            App.Restart();

            Assert.Contains("Dostęp niedozwolony", App.Do("tap btn_pracownik", "type editTextDocNr 3214", "dialog positive", "screen"));
            Assert.Contains("Tryb kierownika", App.Do("dialog positive", "type editTextDocNr 5678", "dialog positive", "screen"));
        }
    }
}
