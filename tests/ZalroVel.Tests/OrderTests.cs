using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using DeviceStandIn;
using Xunit;
using ZalroVel.Models;
using ZalroVel.ViewModel;

namespace ZalroVel.Tests
{
    /// <summary>
    /// The menu list, the order calendar's rules, new orders with their totals and
    /// submission, and cancelling existing orders.
    /// </summary>
    public class OrderTests : AppTest
    {
        /// <summary>
        /// Background colours the calendar gives its days, named as the tests use them:
        /// unavailable, already ordered, and chosen in this session. They are compared as the hex
        /// text the screen prints.
        /// </summary>
        private const string Grey = "#FFDCDCDC", Existing = "#FFFFA000", Chosen = "#FF43A047";

        /// <summary>
        /// Each helper returns the screen text after its last tap, so callers can assert on it
        /// directly.
        /// </summary>
        private static string OpenMenus()
        {
            LogIn();
            OpenAccount();
            return Tap("button: Orders");
        }

        private static string OpenCalendar()
        {
            OpenMenus();
            return Tap("row: Lunch Orders");
        }

        /// <summary>The 42 day slots of the calendar month shown: button number, day and colour ("" if none).</summary>
        private static List<(int N, string Day, string Colour)> Slots(string screen) =>
            screen.Split('\n').Where(l => Regex.Matches(l, "button:").Count > 1)
                .SelectMany(l => Regex.Matches(l, @"\[(\d+)\] button: (\d*)(?: \((#[0-9A-F]{8})\))?"))
                .Select(m => (int.Parse(m.Groups[1].Value), m.Groups[2].Value, m.Groups[3].Value)).ToList();

        /// <summary>
        /// Slots keeps only screen lines holding two or more buttons, which are the calendar week
        /// rows, so the one-per-line month buttons are left out. A blank padding slot has an empty
        /// day group. Single fails the test when n is not a day slot.
        /// </summary>
        private static string Colour(string screen, int n) => Slots(screen).Single(s => s.N == n).Colour;

        /// <summary>
        /// Taps by element number, for buttons whose text, such as a day number, can repeat on the
        /// screen.
        /// </summary>
        private static string TapNumber(int n) => Phone.Execute("tap " + n);

        /// <summary>Taps the first element with the text below the lines holding each marker in turn.</summary>
        private static string TapBelow(string text, params string[] markers)
        {
            var lines = Screen.Split('\n');
            // The search for the text starts just after the last marker's line. For example,
            // markers "Paper bag" and "Chicken wrap" find the first + or - under that item within
            // that group.
            var i = Below(lines, markers);
            var line = lines.Skip(i).First(l => l.Contains(text));
            return TapNumber(int.Parse(Regex.Match(line, @"\[(\d+)\] " + Regex.Escape(text)).Groups[1].Value));
        }

        private static int Below(string[] lines, string[] markers)
        {
            var i = 0;
            foreach (var m in markers)
            {
                // Each marker is searched for from just after the previous one, so markers must
                // appear in order. A missing marker makes FindIndex return -1, which turns i into
                // 0 and fails the assert.
                i = Array.FindIndex(lines, i, l => l.Contains(m)) + 1;
                Assert.True(i > 0, $"'{m}' is not on the screen:\n{string.Join("\n", lines)}");
            }
            return i;
        }

        /// <summary>An amount as the screen prints it, whatever the currency sign.</summary>
        private static string Money(decimal amount) => @"[^\d\s]{0,3}" + Regex.Escape(amount.ToString("0.00", CultureInfo.InvariantCulture));

        /// <summary>Emma's Lunch Orders as the school holds them.</summary>
        private static List<LoadOrderData> ServerOrders()
        {
            // Reads the service address, the current profile and that profile's auth key inside
            // Phone.Invoke, from the settings the login stored, so the service is queried as the
            // logged-in parent.
            var (url, profile, key) = Phone.Invoke(() =>
            {
                var s = CurrentSettings.UniqueInstance;
                return (s.CurrentConfig.ServiceUrl, s.CurrentProfileId, s.Schools.First(x => x.ProfileId == s.CurrentProfileId).AuthKey);
            });
            // Blocks on the call. The account and menu ids pick the same menu the summary names.
            return new SchoolData().ListOrders(url, profile, key, "A1001", "M1").GetAwaiter().GetResult();
        }

        [Fact]
        public void MenuWithDatesOpensTheCalendarOtherwiseTodaysOrder()
        {
            var screen = OpenMenus();
            // Two menus, in this order: one with order dates and one for today only.
            Assert.Equal(new[] { "row: Lunch Orders", "row: Recess Today" },
                screen.Split('\n').Where(l => l.Contains("row:")).Select(l => l.Substring(l.IndexOf("row:")).Trim()));

            screen = Tap("row: Recess Today");
            Assert.StartsWith("==== New Orders ====", screen);
            // A menu without dates skips the calendar and opens a single new order dated today.
            Assert.Single(Regex.Matches(screen, "row:"));
            Assert.Contains($"row: {DateTime.Today:ddd d MMM yyyy} |", screen);

            // Back returns to the menu list, from which the dated menu opens the calendar instead.
            Assert.StartsWith("==== Menus ====", Phone.Execute("back"));
            Assert.StartsWith("==== Order Calendar ====", Tap("row: Lunch Orders"));
        }

        [Fact]
        public void CalendarFollowsTheMenuRulesPagesThreeMonthsAndTakesUpToFiveDays()
        {
            var screen = OpenCalendar();
            var now = DateTime.Now;
            var today = now.Date;
            // Dates that already hold an order on the service; Rule colours these Existing before
            // any other check.
            var ordered = ServerOrders().Select(o => o.OrderDate.Date).ToList();
            var first = new DateTime(today.Year, today.Month, 1);
            string Name(int i) => CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(first.AddMonths(i).Month);
            string Abbr(int i) => Name(i).Substring(0, 3);
            // Mon-Fri (mask 31), from cutoff 1 day at 09:30, up to 30 days ahead; an order's colour wins.
            string Rule(DateTime d) => ordered.Contains(d) ? Existing
                : d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday && d > today && d <= today.AddDays(30)
                  && !(d == today.AddDays(1) && now.TimeOfDay > new TimeSpan(9, 30, 0)) ? "" : Grey;

            // Collects (month index, button number) for every open day across the three months, in
            // screen order, for the picking steps below.
            var free = new List<(int Month, int N)>();
            for (int i = 0; i < 3; i++)
            {
                // Page 0 is the calendar as first opened; each later page is reached by tapping
                // the next month's three-letter button.
                if (i > 0) screen = Tap("button: " + Abbr(i));
                var lines = screen.Split('\n').Select(l => l.Trim()).ToList();
                // The third screen line holds the shown month's full name.
                Assert.Equal(Name(i), lines[2]);
                // The navigation buttons are the next month only on the first page, previous and
                // next on the second, and previous only on the third, so paging stops at three
                // months.
                Assert.Equal(new[] { i > 0 ? Abbr(i - 1) : null, i < 2 ? Abbr(i + 1) : null }.Where(x => x != null),
                    lines.Skip(3).TakeWhile(l => !l.StartsWith("Sun")).Select(l => Regex.Match(l, "button: (.*)$").Groups[1].Value));
                var month = first.AddMonths(i);
                var slots = Slots(screen);
                // The grid starts on the Sunday on or before the 1st. For a month whose 1st is a
                // Wednesday (DayOfWeek 3), slot 0 is the 1st minus 3 days, so slots 0-2 are blank
                // and slot 3 is day 1. Days outside the month show neither number nor colour.
                Assert.Equal(Enumerable.Range(0, 42).Select(k => month.AddDays(k - (int)month.DayOfWeek))
                        .Select(d => d.Month == month.Month ? $"{d.Day} {Rule(d)}".Trim() : ""),
                    slots.Select(s => $"{s.Day} {s.Colour}".Trim()));
                free.AddRange(slots.Where(s => s.Day != "" && s.Colour == "").Select(s => (i, s.N)));
            }
            // The existing orders show as a count on a button below the calendar.
            Assert.Contains("button: 2 current orders", screen);

            // Tracks the page on screen; after the loop it is the third, index 2. Show taps month
            // buttons one page at a time to reach page i.
            var shown = 2;
            void Show(int i)
            {
                while (shown > i) screen = Tap("button: " + Abbr(--shown));
                while (shown < i) screen = Tap("button: " + Abbr(++shown));
                Assert.Equal(Name(i), screen.Split('\n')[2].Trim());
            }

            Show(0);
            // Today never passes Rule, which needs d > today. Tapping it therefore warns and
            // leaves it Unavailable.
            screen = TapNumber(Slots(screen).Single(s => s.Day == today.Day.ToString()).N);
            Assert.Contains("[Warning] Cannot order on this day.", Dialogs);
            Assert.Equal(Grey, Colour(screen, Slots(screen).Single(s => s.Day == today.Day.ToString()).N));

            // Up to six open days. A sixth, when there is one, tests the limit of five.
            var pick = free.Take(6).ToList();
            foreach (var (m, n) in pick.Take(5))
            {
                Show(m);
                screen = TapNumber(n);
                Assert.Equal(Chosen, Colour(screen, n));
            }
            Assert.DoesNotContain("Cannot place more than five orders at a time.", Dialogs);
            if (pick.Count == 6)
            {
                Show(pick[5].Month);
                screen = TapNumber(pick[5].N);
                Assert.Contains("[Warning] Cannot place more than five orders at a time.", Dialogs);
                // The refused day keeps its earlier colour.
                Assert.NotEqual(Chosen, Colour(screen, pick[5].N));
            }

            // Tapping a chosen day again frees it, and with it a place for another day.
            var last = pick[Math.Min(4, pick.Count - 1)];
            // last is the fifth pick, or the final one when fewer than five days are open.
            Show(last.Month);
            screen = TapNumber(last.N);
            Assert.NotEqual(Chosen, Colour(screen, last.N));
            if (pick.Count == 6)
            {
                Show(pick[5].Month);
                screen = TapNumber(pick[5].N);
                // With four days chosen, the sixth day is now accepted.
                Assert.Equal(Chosen, Colour(screen, pick[5].N));
            }
        }

        [Fact]
        public void CalendarLabelsMonthsWithShortNamesWhole()
        {
            // Saved so the finally block can restore it; the other tests build month names in the
            // default culture.
            var region = CultureInfo.DefaultThreadCurrentCulture;
            // Applies to every thread that has not set its own culture, so the app launched after
            // this point renders zh-CN month names.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("zh-CN");
            try
            {
                // 一月 to 十月: month names shorter than three characters.
                string Name(int i) => CultureInfo.DefaultThreadCurrentCulture.DateTimeFormat.GetMonthName(DateTime.Today.AddMonths(i).Month);
                OpenCalendar();
                // The button label is the whole month name, not a three-character prefix.
                var screen = Tap("button: " + Name(1));
                Assert.Equal(Name(1), screen.Split('\n')[2].Trim());
                Assert.Contains("button: " + Name(0), screen);
                Assert.Contains("button: " + Name(2), screen);
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentCulture = region;
            }
        }

        [Fact]
        public void NewOrderTotalsItemsPerOptionGroupWithSurchargeAndIsSubmitted()
        {
            var screen = OpenCalendar();
            var month = 0;
            // Pages forward until a month has an open day; month counts the pages turned.
            while (!Slots(screen).Any(s => s.Day != "" && s.Colour == ""))
                screen = Tap("button: " + CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(DateTime.Today.AddMonths(++month).Month).Substring(0, 3));
            var day = Slots(screen).First(s => s.Day != "" && s.Colour == "");
            // Only the year and month of this date are used, combined with the day read from the
            // slot.
            var first = DateTime.Today.AddMonths(month);
            var date = new DateTime(first.Year, first.Month, int.Parse(day.Day));
            // Selecting marks the day chosen; Start Orders then lists a single row, for this day.
            TapNumber(day.N);

            screen = Tap("button: Start Orders");
            Assert.StartsWith("==== New Orders ====", screen);
            Assert.Single(Regex.Matches(screen, "row:"));

            screen = Tap($"row: {date:ddd d MMM yyyy}");
            Assert.StartsWith("==== Order Items (modal) ====", screen);
            var lines = screen.Split('\n').Select(l => l.Trim()).ToArray();
            // Each option group's heading line shows its surcharge. Below returns the index after
            // the marker, so minus one is the marker line itself.
            Assert.Matches($@"^Paper bag \(\+{Money(0.50m)}\)$", lines[Below(lines, new[] { "Paper bag" }) - 1]);
            Assert.Matches($@"^Lunch box \(\+{Money(1.00m)}\)$", lines[Below(lines, new[] { "Lunch box" }) - 1]);
            foreach (var (item, price) in new[] { ("Chicken wrap", 5.50m), ("Beef pie", 4.80m), ("Apple juice", 2.50m), ("Water", 1.50m), ("Fruit cup", 2.00m) })
                foreach (var group in new[] { "Paper bag", "Lunch box" })
                {
                    // Group then item finds the price line right after the item's name within that
                    // group, followed by its quantity, which starts at 0.
                    var i = Below(lines, new[] { group, item });
                    Assert.Matches("^" + Money(price) + "$", lines[i]);
                    Assert.Equal("0", lines[i + 1]);
                }

            screen = TapBelow("button: -", "Paper bag", "Chicken wrap");
            lines = screen.Split('\n').Select(l => l.Trim()).ToArray();
            // Minus at zero leaves the quantity at 0 rather than going negative.
            Assert.Equal("0", lines[Below(lines, new[] { "Paper bag", "Chicken wrap" }) + 1]);

            // Saved with nothing ordered: still nothing to submit.
            screen = Tap("button: Save");
            // A saved order with a total of 0 keeps Submit disabled.
            Assert.Contains("button: Submit (disabled)", screen);
            Assert.Matches($@"\nTotal {Money(0m)}\r?\n", screen);

            Tap($"row: {date:ddd d MMM yyyy}");
            TapBelow("button: +", "Paper bag", "Chicken wrap");
            TapBelow("button: +", "Paper bag", "Chicken wrap");
            screen = TapBelow("button: +", "Lunch box", "Water");
            // Worked total: Paper bag 2 × 5.50 + 0.50 = 11.50, Lunch box 1 × 1.50 + 1.00 = 2.50,
            // together 14.00. The earlier zero total shows that an empty group adds no surcharge.
            Assert.Matches($@"\nTotal {Money(14.00m)}\r?\n", screen);

            screen = Tap("button: Save");
            Assert.StartsWith("==== New Orders ====", screen);
            Assert.Matches($@"row: {date:ddd d MMM yyyy} \| {Money(14.00m)}", screen);
            Assert.Matches($@"\nTotal {Money(14.00m)}\r?\n", screen);

            // Queues 'y' for the confirmation dialog that Submit raises.
            Answer("y");
            screen = Tap("button: Submit");
            Assert.Contains("[Confirm] These orders will be submitted for processing. Continue?", Dialogs);
            Assert.StartsWith("==== Order Calendar ====", screen);
            // The service holds one order per option group, each with its own total, surcharge
            // included, and its item quantities.
            Assert.Equal(new[] { "Paper bag 11.50 Chicken wrap x2", "Lunch box 2.50 Water x1" },
                ServerOrders().Where(o => o.OrderDate.Date == date).Select(o =>
                    $"{o.OptionName} {o.TotalAmt.ToString("0.00", CultureInfo.InvariantCulture)} " + string.Join(", ", o.Items.Select(x => $"{x.Name} x{x.Qty}"))));
        }

        [Fact]
        public void QuantityStopsAtNinetyNine()
        {
            var item = new OrderItem { Name = "Chicken wrap", Price = 5.50m };
            var order = new Order { OrderMenus = { new OrderMenu { Name = "Paper bag", Surcharge = 0.50m, OrderItems = { item } } } };
            // The view model is created and driven inside Phone.Run, with the order given straight
            // to LoadData.
            Phone.Run(async () =>
            {
                var vm = new OrderItemsVM();
                await vm.LoadData(order, null);
                for (int i = 0; i < 100; i++) vm.IncQtyCmd.Execute(item);
            });
            // 100 increments stop at 99.
            Assert.Equal(99, item.Qty);
            // 99 × 5.50 = 544.50, plus the 0.50 surcharge = 545.00.
            Assert.Equal(99 * 5.50m + 0.50m, order.TotalAmt);
        }

        [Fact]
        public void OutstandingOrdersCancelUnlessProcessed()
        {
            OpenCalendar();
            var screen = Tap("button: 2 current orders");
            Assert.StartsWith("==== Orders ====", screen);
            Assert.Equal(2, Regex.Matches(screen, "row:").Count);
            // Going by the messages below, Status 1 is the processed order and Status 0 the
            // outstanding one.
            Assert.Contains("Status 1", screen);
            Assert.Contains("Status 0", screen);

            // TapBelow finds the Delete action under each status line.
            screen = TapBelow("action: Delete", "Status 1");
            Assert.Contains("[Error] Order has been processed. Cannot delete.", Dialogs);
            Assert.Equal(2, Regex.Matches(screen, "row:").Count);

            screen = TapBelow("action: Delete", "Status 0");
            Assert.Single(Regex.Matches(screen, "row:"));
            Assert.DoesNotContain("Status 0", screen);
            // Only the processed order remains on the service.
            Assert.Equal(new[] { "5001" }, ServerOrders().Select(o => o.Id));
        }
    }
}
