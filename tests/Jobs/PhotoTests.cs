/*
 * Tests the photo screen for one product code: a taken photo is saved in DCIM/JMIPhoto, listed and
 * deletable, while a cancelled one leaves no file. Open resets the device and enters the code
 * first.
 */
using System.IO;
using Xunit;

namespace BranoNo.Tests.Jobs
{
    public class PhotoTests
    {
        const string Photos = "/storage/emulated/0/DCIM/JMIPhoto";

        static void Open()
        {
            App.Fresh();
            // The code is typed and confirmed before any photo is taken.
            App.Do("tap btn_foto", "dialog positive", "type txtOdczytanyKod 5900000000015", "tap btnAfterRead");
        }

        [Fact]
        public void PhotoIsNamedForTheCodeListedAndDeleted()
        {
            Open();

            string taken = App.Do("tap btnCamera", "screen");
            string name = Path.GetFileName(Assert.Single(Directory.GetFiles(Photos)));
            // The name is JMI_, the code, a date and a six-digit time; the date digits are checked
            // only by count.
            Assert.Matches(@"^JMI_5900000000015_\d{4}-\d\d-\d\d_\d{6}\.jpg$", name);
            Assert.Contains("[0] " + name, taken);

            string deleted = App.Do("longitem listPhotos 0", "menu 0", "dialog positive", "screen");
            Assert.Contains("listPhotos ListView (0 rows)", deleted);
            // Deleting from the list also deletes the file.
            Assert.Empty(Directory.GetFiles(Photos));
        }

        [Fact]
        public void CancelledPhotoLeavesNoFileAndUsesTheOneDemoPhoto()
        {
            Open();

            App.Do("camera cancel", "tap btnCamera");
            Assert.Empty(Directory.GetFiles(Photos));

            // After the cancelled attempt the next one is refused: the demo allows one photo and
            // the cancel used it.
            Assert.Contains("message: W wersji demo można zrobić tylko jedno zdjęcie.", App.Do("tap btnCamera", "screen"));
            Assert.Empty(Directory.GetFiles(Photos));
        }
    }
}
