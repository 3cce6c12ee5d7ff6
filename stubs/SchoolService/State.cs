// Stand-in replacement of the school account web service and the card payment service:
// the request shape, the in-memory state, its seeding from data.json and its loading from a saved state file.
using System.Text.Json;

namespace SchoolService;

/// <summary>Every request body the client posts, folded into one class (unused fields stay null/0).</summary>
public class Req
{
    public string? Name { get; set; }
    public string? SiteId { get; set; }
    public string? Email { get; set; }
    public string? Username { get; set; }
    public string? Password { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? Mobile { get; set; }
    public string? ProfileId { get; set; }
    public string? AuthKey { get; set; }
    public string? AccountId { get; set; }
    public string? AccountNumber { get; set; }
    public string? CardNumber { get; set; }
    public DateTime? BirthDate { get; set; }
    public string? SecurityCode { get; set; }
    public int Offset { get; set; }
    public int Fetch { get; set; }
    public string? FromAccountId { get; set; }
    public string? ToAccountId { get; set; }
    public string? Comment { get; set; }
    public decimal TransferAmt { get; set; }
    public decimal BalanceAmt { get; set; }
    public int Type { get; set; }
    public string? Message { get; set; }
    public long MessageId { get; set; }
    public List<int>? ProhibitedItems { get; set; }
    public string? CardType { get; set; }
    public string? CardName { get; set; }
    public string? CardCVC { get; set; }
    public string? CardExpiryMonth { get; set; }
    public string? CardExpiryYear { get; set; }
    public decimal PaymentAmt { get; set; }
    public DateTime? PaymentDateTime { get; set; }
    public string? ReceiptNo { get; set; }
    public DateTime? StartDate { get; set; }
    public string? Interval { get; set; }
    public decimal LowBalanceAmt { get; set; }
    public string? MenuId { get; set; }
    public string? OrderId { get; set; }
    public List<SaveOrder>? Orders { get; set; }
}

public class SaveOrder
{
    public DateTime OrderDate { get; set; }
    public string? AccountId { get; set; }
    public string? MenuId { get; set; }
    public string? OptionId { get; set; }
    public decimal Surcharge { get; set; }
    public List<SaveItem>? Items { get; set; }
}

public class SaveItem
{
    public string? ItemId { get; set; }
    public int Qty { get; set; }
}

/// <summary>A refusal: answered with ResponseCode "1" and the message.</summary>
class Refuse(string message) : Exception(message);

class School
{
    public string SiteId { get; set; } = "";
    public string Name { get; set; } = "";
    public string? Address { get; set; }
    public string? TownSuburb { get; set; }
    public string? State { get; set; }
    public string? Postcode { get; set; }
    public string? Country { get; set; }
    public string? Phone { get; set; }
    public string? Support { get; set; }
    public string? LogoUrl { get; set; }
    public string? IconUrl { get; set; }
    public string? WatermarkUrl { get; set; }
    public string? BackgroundColour { get; set; }
    public string? ButtonColour { get; set; }
    public string? ButtonTextColour { get; set; }
    public string? HeaderColour { get; set; }
    public string? HeaderTextColour { get; set; }
    public string? TextColour { get; set; }
    public string? BPayBillerCode { get; set; }
    public List<Account> Roster { get; set; } = new();
    public List<Profile> Profiles { get; set; } = new();
    public List<Menu> Menus { get; set; } = new();
    public List<ProhibitableItem> ProhibitableItems { get; set; } = new();
}

class Account
{
    public string AccountId { get; set; } = "";
    public string AccountNumber { get; set; } = "";
    public string CardNumber { get; set; } = "";
    public string SecurityCode { get; set; } = "";
    public DateTime BirthDate { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? Mobile { get; set; }
    public decimal BalanceAmount { get; set; }
    public decimal DailySpendAmount { get; set; }
    public decimal LowBalanceAmt { get; set; }
    public List<int> Prohibited { get; set; } = new();
    public List<Trans> Transactions { get; set; } = new();
    public List<Msg> Messages { get; set; } = new();
    public List<Ord> Orders { get; set; } = new();
    public Plan? Plan { get; set; }
    public string FullName => $"{FirstName} {LastName}".Trim();
}

class Trans
{
    public int Day { get; set; }
    public long Id { get; set; }
    public DateTime TransDateTime { get; set; }
    public string? Description { get; set; }
    public decimal CreditAmt { get; set; }
    public decimal DebitAmt { get; set; }
    public decimal BalanceAmt { get; set; }
    public List<string> Details { get; set; } = new();
}

class Msg
{
    public long MessageId { get; set; }
    public int Type { get; set; }
    public string? Message { get; set; }
}

class Plan
{
    public int Interval { get; set; }
    public DateTime? StartDate { get; set; }
    public decimal PaymentAmt { get; set; }
    public decimal LowBalanceAmt { get; set; }
    public string? CardType { get; set; }
    public string? CardLast4 { get; set; }
}

class Profile
{
    public string ProfileId { get; set; } = "";
    public string Email { get; set; } = "";
    public string Password { get; set; } = "";
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? Mobile { get; set; }
    public string? AuthKey { get; set; }
    public List<string> Linked { get; set; } = new();
}

class Menu
{
    public string Id { get; set; } = "";
    public string? Name { get; set; }
    public bool RequireDates { get; set; }
    public int Availability { get; set; }
    public int CutoffDays { get; set; }
    public string CutoffTime { get; set; } = "00:00";
    public int AdvancedOrderLimit { get; set; }
    public List<MenuOption> Options { get; set; } = new();
    public List<MenuItem> Items { get; set; } = new();
}

class MenuOption
{
    public string Id { get; set; } = "";
    public string? Name { get; set; }
    public decimal Surcharge { get; set; }
}

class MenuItem
{
    public string Id { get; set; } = "";
    public string? GroupName { get; set; }
    public string? ItemName { get; set; }
    public decimal Price { get; set; }
}

class ProhibitableItem
{
    public int Id { get; set; }
    public string? GroupName { get; set; }
    public string? ItemName { get; set; }
}

class Ord
{
    public string Id { get; set; } = "";
    public int Day { get; set; }
    public DateTime OrderDate { get; set; }
    public int Status { get; set; }
    public string MenuId { get; set; } = "";
    public string? OptionId { get; set; }
    public string? OptionName { get; set; }
    public decimal Surcharge { get; set; }
    public List<Line> Lines { get; set; } = new();
    public decimal TotalAmt => Surcharge + Lines.Sum(l => l.Qty * l.Price);
}

class Line
{
    public string Id { get; set; } = "";
    public string? Name { get; set; }
    public string? GroupName { get; set; }
    public int Qty { get; set; }
    public decimal Price { get; set; }
}

class Store
{
    public List<School> Schools { get; set; } = new();
    /// <summary>Card receipts issued by the card payment stand-in and not yet posted to a school.</summary>
    public Dictionary<string, decimal> OpenReceipts { get; set; } = new();
    /// <summary>The next id to hand out; saved with the rest of the state.</summary>
    public long Next { get; set; } = 10000;

    public long NextId() => Next++;
    public static DateTime Now => DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified);
    public static DateTime Today => Now.Date;

    /// <summary>The state saved at <paramref name="statePath"/> as it was saved, when that file exists; else seeded from data.json.</summary>
    public static Store Open(string? statePath, string? dataPath) =>
        statePath != null && File.Exists(statePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(statePath))! : Load(dataPath);

    public static Store Load(string? path = null)
    {
        path ??= new[] { Path.Combine(AppContext.BaseDirectory, "data.json"), Path.Combine("stubs", "SchoolService", "data.json"), "data.json" }
            .FirstOrDefault(File.Exists) ?? throw new FileNotFoundException("data.json of the school service stand-in not found");
        var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true })!;
        foreach (var s in store.Schools)
            foreach (var a in s.Roster)
            {
                // Seeded transactions end at the current balance, so running balances are worked backwards.
                var list = a.Transactions.OrderBy(t => t.Day).ToList();
                var balance = a.BalanceAmount;
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    list[i].BalanceAmt = balance;
                    balance -= list[i].CreditAmt - list[i].DebitAmt;
                }
                foreach (var (t, i) in list.Select((t, i) => (t, i)))
                {
                    t.Id = store.NextId();
                    t.TransDateTime = Today.AddDays(t.Day).AddHours(8).AddMinutes(i);
                }
                a.Transactions = list;
                a.Orders = a.Orders.Select(o =>
                {
                    var priced = store.Price(s, o.MenuId, o.OptionId, o.Lines.Select(l => new SaveItem { ItemId = l.Id, Qty = l.Qty }).ToList(), SchoolDay(Today.AddDays(o.Day), Math.Sign(o.Day)));
                    priced.Id = o.Id;
                    priced.Status = o.Status;
                    return priced;
                }).ToList();
            }
        return store;
    }

    /// <summary>The date itself when a weekday, else the nearest weekday in the given direction.</summary>
    static DateTime SchoolDay(DateTime d, int dir)
    {
        while (d.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday) d = d.AddDays(dir == 0 ? 1 : dir);
        return d;
    }

    public School School(string? siteId) =>
        Schools.FirstOrDefault(s => s.SiteId == siteId) ?? throw new Refuse("The school could not be found.");

    public (School School, Account Account) Account(string? accountId)
    {
        foreach (var s in Schools)
            if (s.Roster.FirstOrDefault(a => a.AccountId == accountId) is { } a) return (s, a);
        throw new Refuse("The student account could not be found.");
    }

    /// <summary>Changes the balance and records the transaction.</summary>
    public void Post(Account a, string description, decimal credit, decimal debit, params string?[] details)
    {
        a.BalanceAmount += credit - debit;
        a.Transactions.Add(new Trans
        {
            Id = NextId(), TransDateTime = Now, Description = description, CreditAmt = credit, DebitAmt = debit,
            BalanceAmt = a.BalanceAmount, Details = details.Where(d => !string.IsNullOrWhiteSpace(d)).Select(d => d!).ToList()
        });
    }

    /// <summary>Builds an order priced from the menu's own items and option, refusing what the menu lacks.</summary>
    public Ord Price(School s, string? menuId, string? optionId, List<SaveItem>? items, DateTime date)
    {
        var menu = s.Menus.FirstOrDefault(m => m.Id == menuId) ?? throw new Refuse("The menu could not be found.");
        MenuOption? option = null;
        if (!string.IsNullOrEmpty(optionId))
            option = menu.Options.FirstOrDefault(o => o.Id == optionId) ?? throw new Refuse($"The option is not on the {menu.Name} menu.");
        if (items == null || items.Count == 0) throw new Refuse("An order must have at least one item.");
        var order = new Ord
        {
            Id = NextId().ToString(), OrderDate = date.Date, MenuId = menu.Id, OptionId = option?.Id,
            OptionName = option?.Name, Surcharge = option?.Surcharge ?? 0m
        };
        foreach (var i in items)
        {
            var item = menu.Items.FirstOrDefault(m => m.Id == i.ItemId) ?? throw new Refuse($"Item {i.ItemId} is not on the {menu.Name} menu.");
            if (i.Qty <= 0) throw new Refuse($"The quantity of {item.ItemName} must be at least 1.");
            order.Lines.Add(new Line { Id = item.Id, Name = item.ItemName, GroupName = item.GroupName, Qty = i.Qty, Price = item.Price });
        }
        return order;
    }
}
