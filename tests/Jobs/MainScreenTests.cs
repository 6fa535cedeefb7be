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
    }
}
