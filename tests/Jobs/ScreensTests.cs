using System.Linq;
using Android.App;
using Android.Content;
using AndroidStandIn;
using Xunit;

namespace BranoNo.Tests.Jobs
{
    public class ScreensTests
    {
        [Fact]
        public void EveryScreenOpensFromItsIntentWithEveryViewItLooksUp()
        {
            // Only concrete types that carry [Activity] are screens the app can open.
            var screens = typeof(ActivityMain).Assembly.GetTypes()
                .Where(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract && t.GetCustomAttributes(typeof(ActivityAttribute), false).Any());
            App.Fresh();
            App.Screen();
            // the locating screen works on the reader of the RFID screen and the tag chosen there, so it opens after it
            ActivityRfidLocate.RfidInventoryTable = new DataStructures.RfidSearchProductsTable { Epc = "3074257BF7194E4000001A85" };
            // false sorts before true, so ActivityRfidLocate opens last.
            foreach (var screen in screens.OrderBy(t => t == typeof(ActivityRfidLocate)))
            {
                Device.WaitFor(() => { Application.Context.StartActivity(new Intent(Application.Context, screen)); return true; }, 1000);

                string shown = App.Do("wait", "screen");
                // \b stops a name from matching a screen whose name only starts with it.
                Assert.Matches($@"activity: {screen.Name}\b", shown);
                Assert.DoesNotContain("missing view", shown);
                Assert.DoesNotContain("app exception", shown);
            }
        }
    }
}
