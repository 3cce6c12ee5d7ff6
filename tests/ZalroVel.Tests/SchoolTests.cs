/*
 * Exercises the school and account screens end to end. Each test starts from a fresh app and data
 * folder, logs in or registers against the loopback school service, and checks the rendered screen
 * and the dialog transcript. Some tests also check the JSON files the app writes under the data
 * folder's storage directory. The private Registration method restarts the app on the same folder,
 * so a test can check what survives a relaunch.
 */
using System.IO;
using System.Linq;
using DeviceStandIn;
using Xunit;

namespace ZalroVel.Tests
{
    /// <summary>
    /// Adding, switching and deleting schools, the account list, settings and info pages.
    /// </summary>
    public class SchoolTests : AppTest
    {
        [Fact]
        public void SearchPickerFindsPicksClearsAndCancels()
        {
            Tap("Log In");
            Tap("Select a school");
            var found = Type("School name", "RIVER");
            // Typing alone does not search; results appear only after Search.
            Assert.DoesNotContain("row:", found);
            found = Tap("button: Search");
            // Matching ignores case: 'RIVER' finds the Riverside school and not the other one.
            Assert.Contains("row: Riverside College | Riverside VIC 3121", found);
            Assert.DoesNotContain("Greenfield", found);

            // Picking a row returns to the form with the school's name on the select button.
            Assert.Contains("button: Riverside College", Tap("row: Riverside College"));
            Tap("button: Riverside College");
            // Cancel on the reopened picker keeps the earlier choice, while Clear resets the
            // button to its prompt.
            Assert.Contains("button: Riverside College", Tap("button: Cancel"));
            Tap("button: Riverside College");
            Assert.Contains("button: Select a school", Tap("button: Clear"));
        }

        [Fact]
        public void LoginValidatesThenStoresTheSchoolAndReloadsOnIt()
        {
            Tap("Log In");
            Tap("button: Log In");
            // All three errors come in one dialog, and the modal stays open. Replace drops
            // carriage returns so the check holds whatever line endings the dialog writer uses.
            Assert.Contains("Cannot save because of errors:\nMust select a school.\nMust enter a login code.\nMust enter a password.", Dialogs.Replace("\r", ""));
            Assert.StartsWith("==== Log In (modal) ====", Screen);

            Tap("button: Cancel");
            var screen = LogIn();
            Assert.Contains("[Welcome] Hello Sarah Walker.", Dialogs);
            Assert.StartsWith("==== Accounts ====", screen);
            // The login stores the school in storage/Schools as JSON, with the profile id and
            // school name the service returned.
            var schools = File.ReadAllText(Path.Combine(Data, "storage", "Schools"));
            Assert.Contains("\"ProfileId\":\"P1\"", schools);
            Assert.Contains("\"SchoolName\":\"Greenfield Primary School\"", schools);
        }

        [Fact]
        public void RegisterChecksConfirmationAndPasswordRuleThenReloadsOnTheNewSchool()
        {
            Tap("Register");
            Tap("Select a school");
            Type("School name", "Riverside");
            Tap("button: Search");
            Tap("row: Riverside College");
            Type("Email", "new@example.com");
            Type("Confirm email", "other@example.com");
            Type("First name", "Tom");
            Type("Last name", "Lee");
            Type("Password", "abcdef");
            Type("Confirm password", "abcdef");
            Tap("button: Register");
            // Both errors come in one dialog, and the form stays open so the same fields can be
            // corrected.
            Assert.Contains("Emails must be the same.\nPassword must be at least six characters long and contain numbers and letters.", Dialogs.Replace("\r", ""));

            Type("Confirm email", "new@example.com");
            Type("Password", "abc123");
            Type("Confirm password", "abc123");
            var screen = Tap("button: Register");
            Assert.Contains("Thank you for registering Tom Lee.", Dialogs);
            Assert.StartsWith("==== Accounts ====", screen);
            // A newly registered school has no accounts. It becomes the school button and the
            // stored CurrentConfig.
            Assert.Contains("No accounts have been added to this school yet.", screen);
            Assert.Contains("button: Riverside College", screen);
            Assert.Contains("Riverside College", File.ReadAllText(Path.Combine(Data, "storage", "CurrentConfig")));
        }

        [Fact]
        public void ServerRefusalsOfLoginAndRegistrationAreShown()
        {
            LogIn(password: "wrong1");
            // For a wrong password the service's own message is shown, the modal stays, and no
            // Schools file is written.
            Assert.Contains("Could not log in.\nError : The email or password is not correct.", Dialogs.Replace("\r", ""));
            Assert.StartsWith("==== Log In (modal) ====", Screen);
            Assert.False(File.Exists(Path.Combine(Data, "storage", "Schools")));

            Tap("button: Cancel");
            Tap("Register");
            Tap("Select a school");
            Type("School name", "Green");
            Tap("button: Search");
            Tap("row: Greenfield");
            foreach (var (field, value) in new[] { ("Email", "parent@example.com"), ("Confirm email", "parent@example.com"), ("First name", "Sue"), ("Password", "abc123"), ("Confirm password", "abc123") })
                Type(field, value);
            Tap("button: Register");
            // Registering an email the service already holds shows the service's refusal.
            Assert.Contains("Could not register account.\nError : That email address is already registered", Dialogs.Replace("\r", ""));
        }

        [Fact]
        public void AccountListShowsTheSchoolsAccountsBalancesAndButtons()
        {
            var screen = LogIn();
            Assert.Contains("image: https://greenfield.example.org/logo.png", screen);
            // Each account row shows the name and balance as the service returned them.
            Assert.Contains("row: Emma Walker | $25.50", screen);
            Assert.Contains("row: Jack Walker | $12.00", screen);
            Assert.DoesNotContain("No accounts", screen);
            foreach (var button in new[] { "Add Account", "Greenfield Primary School", "Info", "Settings" })
                Assert.Contains("button: " + button, screen);
        }

        [Fact]
        public void SchoolButtonSwitchesToThatSchool()
        {
            LogIn();
            Tap("button: Settings");
            Tap("button: Add School");
            Tap("Register");
            Tap("Select a school");
            Type("School name", "Riverside");
            Tap("button: Search");
            Tap("row: Riverside College");
            foreach (var (field, value) in new[] { ("Email", "sarah@example.com"), ("Confirm email", "sarah@example.com"), ("First name", "Sarah"), ("Password", "abc123"), ("Confirm password", "abc123") })
                Type(field, value);
            var screen = Tap("button: Register");
            // After the second school is registered, it becomes current and has no accounts.
            Assert.DoesNotContain("row:", screen);

            // Tapping the other school's button switches back to it and stores it as current.
            screen = Tap("button: Greenfield Primary School");
            Assert.Contains("row: Emma Walker | $25.50", screen);
            Assert.Contains("button: Riverside College", screen);
            Assert.Contains("Greenfield Primary School", File.ReadAllText(Path.Combine(Data, "storage", "CurrentConfig")));
        }

        [Fact]
        public void AddAccountTakesBirthDateFromThePickerAndReloadsTheList()
        {
            LogIn();
            Tap("button: Add Account");
            Type("First name", "Olivia");
            Type("Last name", "Chen");
            Type("Card number", "6001000102");
            Tap("button: Select birth date");
            // The date command sets the picker found by its 'date:' element.
            Phone.Execute($"date {Find("date:")} 2015-11-21");
            Tap("button: Select");
            Tap("button: Save");
            // The service refuses this birth date for the card, so the account is not added.
            Assert.Contains("Could not register account.\nError : No account matches", Dialogs.Replace("\r", ""));

            // After Select, the button shows the chosen date in the current culture's short date
            // pattern, so it is tapped by that text.
            Tap(System.DateTime.Parse("2015-11-21").ToString("d"));
            Phone.Execute($"date {Find("date:")} 2015-11-20");
            Tap("button: Select");
            var screen = Tap("button: Save");
            Assert.Contains("Olivia Chen is now added", Dialogs);
            Assert.Contains("row: Olivia Chen | $30.00", screen);
        }

        [Fact]
        public void DeleteActionRemovesTheAccount()
        {
            LogIn();
            // skip 1 taps the second Delete action, on the second account row.
            var screen = Tap("action: Delete", 1);
            Assert.DoesNotContain("Jack Walker", screen);
            // The deleted account is still absent after a relaunch, while the other remains.
            Registration();
            var remaining = Screen;
            Assert.DoesNotContain("Jack Walker", remaining);
            Assert.Contains("Emma Walker", remaining);
            Assert.Matches(@"image: .*\.bmp", remaining);
        }

        [Fact]
        public void SettingsListsSchoolsAndVersionAndDeletingTheLastSchoolLeadsToAddSchool()
        {
            LogIn();
            var screen = Tap("button: Settings");
            Assert.Contains("row: Greenfield Primary School", screen);
            // The settings page lists the stored schools and shows the app version.
            Assert.Contains("Version 1.2.2.0", screen);

            screen = Tap("action: Delete");
            Assert.Contains("No schools have been added.", screen);
            Assert.Equal("[]", File.ReadAllText(Path.Combine(Data, "storage", "Schools")));
            // Deleting the only school writes an empty Schools array and an empty JSON string as
            // the current profile. Back then leads to Add School.
            Assert.Equal("\"\"", File.ReadAllText(Path.Combine(Data, "storage", "CurrentProfileId")));
            Assert.StartsWith("==== Add School ====", Phone.Execute("back"));
        }

        [Fact]
        public void ActivityLogShowsTheLog()
        {
            LogIn();
            Tap("button: Settings");
            var screen = Tap("button: View Log");
            Assert.StartsWith("==== Activity Log ====", screen);
            // The log opened from Settings includes the start-up entry.
            Assert.Contains("Application started", screen);
        }

        [Fact]
        public void InfoMenuOpensTermsAndFees()
        {
            LogIn();
            Tap("button: Info");
            Assert.Contains("web: https://secure.campuswallet.example/terms.html", Tap("button: Terms"));
            // Terms and Fees each open a web view; back returns to the info menu between them.
            Phone.Execute("back");
            Assert.Contains("web: http://www.campuswallet.example", Tap("button: Fees"));
        }

        /// <summary>Starts the app again on the same data folder.</summary>
        private void Registration()
        {
            // Registers the app's services again on Data without clearing it, then launches a new
            // App so it starts from what the earlier run stored.
            ZalroVel.Head.Registration.Register(Data);
            Phone.Launch(() => new App());
        }
    }
}
