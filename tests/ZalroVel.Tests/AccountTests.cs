/*
 * Each test drives the app through the text commands of Phone and the AppTest helpers: it logs in,
 * opens the account page, then taps, types and picks. It asserts on the screen text those calls
 * return and on the Dialogs log. Some tests also call SchoolData directly, either to set up server
 * state before acting (a payment plan) or to check that a change reached the server (plan
 * interval, prohibited items).
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DeviceStandIn;
using Xunit;
using ZalroVel.Models;

namespace ZalroVel.Tests
{
    /// <summary>The account page and what its Top Up and More buttons open.</summary>
    public class AccountTests : AppTest
    {
        /// <summary>
        /// The card expiry year is always one ahead of the run's year, so the card FillCard enters
        /// has not expired whatever month the test runs in; a run in year Y picks Y+1.
        /// </summary>
        private static readonly string NextYear = (DateTime.Today.Year + 1).ToString();

        /// <summary>
        /// The tests treat the string Execute returns as the screen shown after going back.
        /// </summary>
        private static string Back() => Phone.Execute("back");

        /// <summary>Taps the switch of a row whose text comes before it (a ViewCell row's switch).</summary>
        private static string TapSwitchOf(string rowText)
        {
            var lines = Screen.Split('\n');
            // The row is matched by its whole trimmed line. If no line matches, FindIndex gives -1
            // and Skip(0) searches from the top, so the first switch on the screen is tapped
            // instead. First throws when no switch line follows.
            var row = Array.FindIndex(lines, l => l.Trim() == rowText);
            var sw = lines.Skip(row + 1).First(l => l.Contains("switch:"));
            // The bracketed number on the switch line is what the tap command takes; a switch line
            // holding [7] becomes "tap 7".
            return Phone.Execute("tap " + Regex.Match(sw, @"\[(\d+)\]").Groups[1].Value);
        }

        /// <summary>The card fields every top-up form has, a card that has not expired.</summary>
        private static void FillCard()
        {
            Type("Card number", "4111111111111111");
            Type("Name on card", "Sarah Walker");
            Type("CVC", "123");
            // Month 12 of NextYear keeps the expiry in the future even in December.
            Pick("Select expiry month", "12");
            Pick("Select expiry year", NextYear);
        }

        [Fact]
        public void AccountPageShowsTheAccountAndItsCardBarcode()
        {
            LogIn();
            var screen = OpenAccount();

            Assert.StartsWith("==== Emma Walker ====", screen);
            Assert.Contains("Account number: 100101", screen);
            Assert.Contains("Card number: 6001000100", screen);
            Assert.Contains("Balance: $25.50", screen);
            // The screen shows the barcode as a file path after "image: ", so the test reads that
            // file from disk.
            var image = Regex.Match(screen, @"image: (.+)").Groups[1].Value.Trim();
            Assert.True(File.Exists(image), screen);
            var bytes = File.ReadAllBytes(image);
            // A real BMP starts with the bytes 'B','M'; requiring more than 1000 bytes also
            // rejects a near-empty file.
            Assert.True(bytes.Length > 1000 && bytes[0] == 'B' && bytes[1] == 'M', $"{image} is no BMP");
        }

        [Fact]
        public void OneOffTopUpValidatesThenPaysAndTheBalanceGoesUp()
        {
            LogIn();
            OpenAccount();
            Assert.StartsWith("==== Top Up (modal) ====", Choose("Top Up", "One Off Payment"));

            // Pay on an empty form must be refused by validation before any payment is made.
            Tap("button: Pay");
            Assert.Contains("[Error] Cannot save because of errors:", Dialogs);

            Pick("button: Mastercard", "Visa");
            FillCard();
            Type("Amount", "10");
            var screen = Tap("button: Pay");

            Assert.Matches(@"\[Thank You\] Your payment is completed\. Receipt# is R\d+\.", Dialogs);
            Assert.StartsWith("==== Emma Walker ====", screen);
            screen = Back();
            // The seeded 25.50 plus the 10 paid gives 35.50.
            Assert.Contains("row: Emma Walker | $35.50", screen);
            // Jack stays at 12.00, showing that only the selected account is credited.
            Assert.Contains("row: Jack Walker | $12.00", screen);
        }

        [Fact]
        public void AutomaticTopUpShowsThePlanValidatesSavesAndOpensTheTerms()
        {
            LogIn();
            OpenAccount();
            Assert.Contains("You do not currently have a payment plan.", Choose("Top Up", "Set Up Automatic Payments"));

            // An empty save must report both the card type and the terms errors together.
            Tap("button: Save");
            Assert.Contains("Must select a card type.", Dialogs);
            Assert.Contains("Must agree to the terms.", Dialogs);

            Pick("Select card type", "Visa");
            FillCard();
            Pick("Select frequency", "Monthly");
            var start = DateTime.Today.AddDays(9);
            // The date button is labelled with today in "d MMM yyyy" until a start date is chosen;
            // the date command then sets the picker that Find locates, and Select confirms it.
            Tap("button: " + DateTime.Today.ToString("d MMM yyyy"));
            Phone.Execute($"date {Find("date:")} {start:yyyy-MM-dd}");
            Tap("button: Select");
            Type("Amount", "20");
            // This taps the switch that Find returns, which the save needs so the terms count as
            // agreed.
            Phone.Execute("tap " + Find("switch:"));
            Assert.StartsWith("==== Emma Walker ====", Tap("button: Save"));
            Assert.Contains("[Thank You] Your automatic payments have been set up.", Dialogs);

            var screen = Choose("Top Up", "Set Up Automatic Payments");
            // Both {start:d} and {20m:C} follow the test machine's culture, the same culture the
            // page formats with.
            Assert.Contains($"You have a payment plan in place. It was started on {start:d} for {20m:C} to be paid monthly.", screen);

            screen = Tap("button: View Terms");
            Assert.StartsWith("==== Terms", screen);
            Assert.Contains("web: https://secure.campuswallet.example/terms.html", screen);
        }

        [Fact]
        public async Task StoppingAutomaticPaymentsAsksFirst()
        {
            LogIn();
            OpenAccount();
            // Sets up a plan with interval "3" straight on the server, so the Top Up button meets
            // an existing plan and asks to stop it.
            await new SchoolData().AutoPayment("A1001", "VISA", "Sarah Walker", "4111111111111111", "123", "12", NextYear, 20m, DateTime.Today, "3", 0m);

            // The reply is given before the tap that raises the confirm; the "n" answer must leave
            // the plan untouched, and the line that checks Interval is still 3 proves it.
            Answer("Stop Automatic Payments", "n");
            Tap("button: Top Up");
            Assert.Contains("[Confirm] Do you wish to stop your auto payment arrangement?", Dialogs);
            Assert.DoesNotContain("stopped", Dialogs);
            Assert.Equal(3, (await new SchoolData().PaymentDetail("A1001")).Interval);

            Answer("Stop Automatic Payments", "y");
            Tap("button: Top Up");
            Assert.Contains("[Thank You] Your automatic payment has been stopped.", Dialogs);
            Assert.DoesNotContain("[Error]", Dialogs);
            // After the "y" answer, an Interval of 0 on the server shows the plan was removed.
            Assert.Equal(0, (await new SchoolData().PaymentDetail("A1001")).Interval);
        }

        [Fact]
        public void BPayShowsTheBillerCodeAndReference()
        {
            LogIn();
            OpenAccount();
            var screen = Choose("Top Up", "BPay");

            Assert.StartsWith("==== BPay ====", screen);
            // Carriage returns are stripped so the line-break checks hold with either newline
            // style.
            Assert.Contains("Biller code\n123456\n", screen.Replace("\r", ""));
            Assert.Contains("Reference\n100101\n", screen.Replace("\r", ""));
        }

        [Fact]
        public void TransactionsAreListedNewestFirst()
        {
            LogIn();
            OpenAccount();
            var screen = Choose("More", "Transactions");

            Assert.StartsWith("==== Transactions ====", screen);
            var amounts = Regex.Matches(screen, @"Amount (\S+)").Select(m => m.Groups[1].Value);
            // The amounts are checked in screen order, so this order proves newest first.
            Assert.Equal(new[] { "-$7.30", "+$20.00", "-$8.50", "-$6.50", "+$30.00" }, amounts);
            Assert.Contains("Lunch order\n    Order 5002", screen.Replace("\r", ""));
            Assert.Contains("Balance $25.50", screen);
        }

        [Fact]
        public void TransferIsCappedAtTheBalanceAndMovesTheMoney()
        {
            LogIn();
            OpenAccount();
            Choose("More", "Transfer");
            Pick("Select account", "Jack Walker");

            Type("Amount", "30");
            Tap("button: Save");
            // 30 exceeds the balance of 25.50, so the save is refused with the cap formatted in
            // the current culture's currency.
            Assert.Contains(string.Format("Transfer amount must be less than or equal to {0:C}.", 25.50m), Dialogs);

            Type("Amount", "5");
            Assert.StartsWith("==== Emma Walker ====", Tap("button: Save"));
            Assert.Contains("[Info] Transfer completed", Dialogs);
            var screen = Back();
            // 25.50 - 5 = 20.50 for Emma.
            Assert.Contains("row: Emma Walker | $20.50", screen);
            // 12.00 + 5 = 17.00 for Jack, so the money moved between the accounts.
            Assert.Contains("row: Jack Walker | $17.00", screen);
        }

        [Fact]
        public void LowBalanceNotificationNeedsAnAmount()
        {
            LogIn();
            OpenAccount();
            Choose("More", "Low Balance Notify");

            // An amount of 0 is treated as no amount entered.
            Type("Notify below amount", "0");
            Tap("button: Save");
            Assert.Contains("[Error] Must enter a balance.", Dialogs);

            Type("Notify below amount", "5");
            Assert.StartsWith("==== Emma Walker ====", Tap("button: Save"));
            Assert.Contains("[Info] Balance updated!", Dialogs);
        }

        [Fact]
        public void MessagesAreListedAddedEditedAndDeleted()
        {
            LogIn();
            OpenAccount();
            Assert.Contains("row: Emma is allergic to peanuts.", Choose("More", "Messages"));

            Assert.StartsWith("==== Add Message (modal) ====", Tap("button: Add"));
            Pick("button: General Message", "Alert Message");
            Type("Message", "Emma needs her hat.");
            var screen = Tap("button: Save");
            Assert.StartsWith("==== Messages ====", screen);
            // The message added on this visit is listed above the older one.
            Assert.True(screen.IndexOf("row: Emma needs her hat.") < screen.IndexOf("row: Emma is allergic to peanuts."), screen);

            // An edit keeps the message's type and replaces it, also one added in this visit.
            screen = Tap("action: Edit", 1);
            // Index 1 is the older allergy message, because the new one sits at index 0.
            Assert.StartsWith("==== Edit Message (modal) ====", screen);
            Assert.Contains("button: Alert Message", screen);
            Assert.Contains("entry Message: Emma is allergic to peanuts.", screen);
            Type("Message", "Emma is allergic to nuts.");
            screen = Tap("button: Save");
            Assert.StartsWith("==== Messages ====", screen);
            Assert.Contains("row: Emma is allergic to nuts.", screen);
            // Index 0 is the message added on this visit, which checks that editing works on a
            // message that was never loaded from the server.
            screen = Tap("action: Edit", 0);
            Assert.StartsWith("==== Edit Message (modal) ====", screen);
            Assert.Contains("button: Alert Message", screen);
            Type("Message", "Emma needs her sun hat.");
            // A single match shows the edit replaced the message rather than adding a second one.
            Assert.Single(Regex.Matches(Tap("button: Save"), "row: Emma needs"));

            // Index 1 is the edited allergy message, so it is the one deleted.
            screen = Tap("action: Delete", 1);
            Assert.DoesNotContain("allergic", screen);
            Back();
            screen = Choose("More", "Messages");
            // Leaving and reopening the page reloads the list, so only the edited hat message
            // remaining shows that the edit and the delete both persisted.
            Assert.Equal(new[] { "row: Emma needs her sun hat." }, screen.Split('\n').Where(l => l.Contains("row:")).Select(l => l.Substring(l.IndexOf("row:")).Trim()));
        }

        [Fact]
        public async Task ProhibitedItemsSaveTheTickedDifferences()
        {
            LogIn();
            OpenAccount();
            var screen = Choose("More", "Prohibited Items");
            Assert.Contains("# Drinks", screen);
            Assert.Contains("row: Soft drink", screen);

            Tap("button: Edit");
            // Chocolate bar starts unticked and Soft drink ticked, so tapping both switches flips
            // each of them.
            TapSwitchOf("Chocolate bar");
            TapSwitchOf("Soft drink");
            screen = Tap("button: Save");

            Assert.StartsWith("==== Prohibited Items ====", screen);
            Assert.Contains("# Sweets", screen);
            Assert.Contains("row: Chocolate bar", screen);
            // The saved list shows only prohibited items, so the Drinks group disappears with Soft
            // drink.
            Assert.DoesNotContain("Drinks", screen);
            Assert.DoesNotContain("Soft drink", screen);
            var settings = CurrentSettings.UniqueInstance;
            // The server is asked with the logged-in profile's service URL, profile id and the
            // auth key of its only school, so the check fails if the save never reached the
            // server.
            var onServer = await new SchoolData().ProhibitedItems(settings.CurrentConfig.ServiceUrl, settings.CurrentProfileId,
                settings.Schools.Single().AuthKey, "A1001");
            Assert.Equal(new[] { "Chocolate bar" }, onServer.Where(x => x.Prohibited).Select(x => x.ItemName));
        }
    }
}
