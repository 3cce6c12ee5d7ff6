/*
 * Checks what the app shows and keeps at start-up, using the `AppTest` base class's `Dialogs`,
 * `Screen`, `LogIn`, `Data` and `Phone`. The tests cover three cases: no school is registered, a
 * school stored in one run is read back in the next, and a new install has only stored settings
 * left.
 */
using System.IO;
using System.Linq;
using DeviceStandIn;
using Xamarin.Forms;
using Xunit;
using ZalroVel.Head;

namespace ZalroVel.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void WithoutASchoolTheMessageShowsAndAddSchoolOpens()
        {
            // Nothing is launched in this test, so these checks see the state the shared setup
            // leaves behind.
            Assert.Contains("You must register a school before you can add any accounts.", Dialogs);
            Assert.StartsWith("==== Add School ====", Screen);
        }

        [Fact]
        public void StoredSchoolIsReadBackOnTheNextStartInTheSchoolsColours()
        {
            LogIn();
            Registration.Register(Data);
            // A second launch acts as the next start and must read the school that `LogIn` stored.
            var app = Phone.Launch(() => new App());

            var screen = Screen;
            Assert.StartsWith("==== Accounts ====", screen);
            Assert.Contains("row: Emma Walker | $25.50", screen);
            // The cast throws if the root page is not a `NavigationPage`, which fails the test.
            var nav = (NavigationPage)app.MainPage;
            Assert.Equal(Color.FromHex("#1B5E20"), nav.BarBackgroundColor);
            Assert.Equal(Color.FromHex("#FFFFFF"), nav.BarTextColor);
        }

        [Fact]
        public void FirstRunClearsWhatAnEarlierInstallStored()
        {
            LogIn();
            var storage = Path.Combine(Data, "storage");
            var kept = Directory.GetFiles(storage).ToDictionary(Path.GetFileName, File.ReadAllBytes);
            // Keys are sorted so the check does not depend on the order of `GetFiles`.
            Assert.Equal(new[] { "CurrentConfig", "CurrentProfileId", "Schools" }, kept.Keys.OrderBy(x => x));

            // A new install: a data folder that holds only the stored settings.
            foreach (var entry in Directory.GetFileSystemEntries(Data).Where(x => x != storage))
                if (File.Exists(entry)) File.Delete(entry); else Directory.Delete(entry, true);
            Registration.Register(Data);
            Phone.Launch(() => new App());

            Assert.StartsWith("==== Add School ====", Screen);
            // The first run must empty the storage folder, not just skip reading it.
            Assert.Empty(Directory.GetFiles(storage));
        }
    }
}
