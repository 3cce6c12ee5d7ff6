// Stand-in replacement of the school account web service and the card payment service:
// every path the app's SchoolData posts to, each answered from the request and the in-memory state.
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace SchoolService;

public static class SchoolServer
{
    /// <summary>
    /// Builds the service with fresh state seeded from data.json (or <paramref name="dataPath"/>), or with the state saved
    /// at <paramref name="statePath"/> when that file exists, starts it on the given loopback URL (e.g. http://127.0.0.1:5080)
    /// and returns once it listens. With a state path, the whole state is written there after each call that changes it.
    /// Stop with StopAsync/DisposeAsync.
    /// </summary>
    public static async Task<WebApplication> StartAsync(string url, string? dataPath = null, string? statePath = null)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.WebHost.UseUrls(url);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Services.ConfigureHttpJsonOptions(o =>
        {
            o.SerializerOptions.PropertyNamingPolicy = null;
            o.SerializerOptions.PropertyNameCaseInsensitive = true;
        });
        var app = builder.Build();
        Map(app, Store.Open(statePath, dataPath), statePath);
        await app.StartAsync();
        return app;
    }

    static Dictionary<string, object?> Ok(params (string Name, object? Value)[] fields)
    {
        var reply = new Dictionary<string, object?> { ["ResponseCode"] = "0", ["ResponseMessage"] = "OK" };
        foreach (var (name, value) in fields) reply[name] = value;
        return reply;
    }

    static object Stu(School s, Account a) => new
    {
        a.AccountId, a.AccountNumber, a.BalanceAmount, BirthDate = (DateTime?)a.BirthDate, a.CardNumber,
        a.DailySpendAmount, a.FirstName, a.LastName, a.Mobile, SchoolName = s.Name
    };

    static object Login(Profile p) => Ok(("ProfileId", p.ProfileId), ("AuthKey", p.AuthKey), ("FirstName", p.FirstName),
        ("LastName", p.LastName), ("Email", p.Email), ("Mobile", p.Mobile));

    static object OrderData(Ord o) => new
    {
        o.Id, o.OrderDate, o.Status, o.OptionName, o.Surcharge, Items = o.Lines, o.TotalAmt
    };

    static bool Blank(params string?[] values) => values.Any(string.IsNullOrWhiteSpace);

    static string Money(decimal amount) => amount.ToString("$#,##0.00");

    record Ctx(School S, Profile P, Account A, Req R);

    static void Map(WebApplication app, Store store, string? statePath)
    {
        // With a state file, the state is written there whenever a call leaves it changed.
        var saved = statePath == null ? null : JsonSerializer.Serialize(store);
        void Save()
        {
            if (statePath == null) return;
            var json = JsonSerializer.Serialize(store);
            if (json != saved) File.WriteAllText(statePath, saved = json);
        }

        // One lock keeps every call's read-check-write on the shared state atomic.
        IResult Run(Func<object> f)
        {
            lock (store)
            {
                try { return Results.Ok(f()); }
                catch (Refuse e) { return Results.Ok(new { ResponseCode = "1", ResponseMessage = e.Message }); }
                finally { Save(); }
            }
        }

        Ctx Auth(string siteId, Req r, bool needAccount = true)
        {
            var s = store.School(siteId);
            var p = s.Profiles.FirstOrDefault(x => x.ProfileId == r.ProfileId);
            if (p == null || string.IsNullOrEmpty(r.AuthKey) || p.AuthKey != r.AuthKey)
                throw new Refuse("Invalid login. Please log in to the school again.");
            return new Ctx(s, p, needAccount ? Linked(s, p, r.AccountId) : null!, r);
        }

        Account Linked(School s, Profile p, string? accountId) =>
            p.Linked.Contains(accountId ?? "") && s.Roster.FirstOrDefault(a => a.AccountId == accountId) is { } a
                ? a : throw new Refuse("That student is not linked to your profile.");

        // ---- root: school discovery and the card payment processor ----
        app.MapPost("/api/v1/site/find", (Req r) => Run(() => store.Schools
            .Where(s => string.IsNullOrWhiteSpace(r.Name) || s.Name.Contains(r.Name.Trim(), StringComparison.OrdinalIgnoreCase))
            .Select(s => new { Id = s.SiteId, s.SiteId, s.Name, s.Address, s.TownSuburb, s.State, s.Postcode, s.Country, s.IconUrl })
            .ToList()));

        app.MapPost("/api/v1/site/config", (Req r, HttpRequest http) => Run(() =>
        {
            var s = store.Schools.FirstOrDefault(x => x.SiteId == r.SiteId);
            if (s == null) return new { SiteId = r.SiteId, ServiceUrl = (string?)null, ServiceDisabled = "The school could not be found." };
            return new
            {
                s.SiteId, s.Name, s.Address, s.TownSuburb, s.State, s.Postcode, s.Country, s.Phone, s.Support, s.LogoUrl,
                s.IconUrl, s.WatermarkUrl, s.BackgroundColour, s.ButtonColour, s.ButtonTextColour, s.HeaderColour,
                s.HeaderTextColour, s.TextColour, Hosted = true, ServiceDisabled = (string?)null, LastUpdate = (DateTime?)Store.Today,
                ServiceUrl = $"{http.Scheme}://{http.Host}{http.PathBase}/schools/{Uri.EscapeDataString(s.SiteId)}/"
            };
        }));

        void CheckCard(Req r)
        {
            if (Blank(r.CardType, r.CardName, r.CardNumber, r.CardCVC, r.CardExpiryMonth, r.CardExpiryYear))
                throw new Refuse("Please enter all the card details.");
            var number = r.CardNumber!.Replace(" ", "");
            if (number.Length < 12 || number.Length > 19 || !number.All(char.IsDigit)) throw new Refuse("The card number is not valid.");
            if (r.CardCVC!.Length is < 3 or > 4 || !r.CardCVC.All(char.IsDigit)) throw new Refuse("The card security code is not valid.");
            if (!int.TryParse(r.CardExpiryMonth, out var month) || month is < 1 or > 12 || !int.TryParse(r.CardExpiryYear, out var year))
                throw new Refuse("The card expiry date is not valid.");
            if (year < 100) year += 2000;
            if (new DateTime(year, month, 1).AddMonths(1) <= Store.Today) throw new Refuse("The card has expired.");
        }

        app.MapPost("/api/v1/payment", (Req r) => Run(() =>
        {
            if (r.PaymentAmt <= 0) throw new Refuse("The payment amount must be more than zero.");
            if (Blank(r.AccountNumber)) throw new Refuse("The account to pay is missing.");
            CheckCard(r);
            var receipt = "R" + store.NextId().ToString("D7");
            store.OpenReceipts[receipt] = r.PaymentAmt;
            return Ok(("ReceiptNo", receipt), ("PaymentAmt", r.PaymentAmt), ("PaymentDateTime", Store.Now));
        }));

        app.MapPost("/api/v1/payment/autopayment", (Req r) => Run(() =>
        {
            var (_, a) = store.Account(r.AccountNumber);
            if (r.Interval?.Trim() == "0")
            {
                if (a.Plan == null) throw new Refuse("There is no payment plan to stop.");
                a.Plan = null;
                return Ok(("ResponseMessage", "The payment plan has been stopped."));
            }
            if (!int.TryParse(r.Interval, out var interval) || interval is < 1 or > 4) throw new Refuse("Please choose how often to pay.");
            if (r.PaymentAmt <= 0) throw new Refuse("The payment amount must be more than zero.");
            if (interval == 4 && r.LowBalanceAmt <= 0) throw new Refuse("Please enter the balance below which to pay.");
            if (r.StartDate == null) throw new Refuse("Please enter a start date.");
            CheckCard(r);
            var number = r.CardNumber!.Replace(" ", "");
            a.Plan = new Plan
            {
                Interval = interval, StartDate = r.StartDate.Value.Date, PaymentAmt = r.PaymentAmt,
                LowBalanceAmt = interval == 4 ? r.LowBalanceAmt : 0, CardType = r.CardType, CardLast4 = number[^4..]
            };
            return Ok(("ResponseMessage", "The payment plan has been saved."));
        }));

        app.MapPost("/api/v1/payment/details", (Req r) => Run(() =>
        {
            var (s, a) = store.Account(r.AccountNumber);
            var digits = new string(a.AccountNumber.Where(char.IsDigit).ToArray());
            return Ok(("Interval", a.Plan?.Interval ?? 0), ("StartDate", a.Plan?.StartDate), ("PaymentAmt", a.Plan?.PaymentAmt ?? 0m),
                ("LowBalanceAmt", a.Plan?.LowBalanceAmt ?? 0m), ("BPayBillerCode", s.BPayBillerCode),
                ("BPayReference", digits.Length > 0 ? long.Parse(digits[^Math.Min(digits.Length, 18)..]) : 0L));
        }));

        // ---- each school's own service ----
        var api = app.MapGroup("/schools/{siteId}/api/v1");
        void School(string path, Func<Ctx, object> f, bool needAccount = true) =>
            api.MapPost(path, (string siteId, Req r) => Run(() => f(Auth(siteId, r, needAccount))));

        api.MapPost("/profile/register", (string siteId, Req r) => Run(() =>
        {
            var s = store.School(siteId);
            if (Blank(r.Email) || !r.Email!.Contains('@')) throw new Refuse("Please enter a valid email address.");
            if (Blank(r.Password)) throw new Refuse("Please enter a password.");
            if (Blank(r.FirstName)) throw new Refuse("Please enter your first name.");
            var email = r.Email.Trim();
            if (s.Profiles.Any(p => p.Email.Equals(email, StringComparison.OrdinalIgnoreCase)))
                throw new Refuse("That email address is already registered at this school. Please log in instead.");
            var profile = new Profile
            {
                ProfileId = "P" + store.NextId(), Email = email, Password = r.Password!, FirstName = r.FirstName,
                LastName = r.LastName, Mobile = r.Mobile, AuthKey = Guid.NewGuid().ToString("N")
            };
            s.Profiles.Add(profile);
            return Login(profile);
        }));

        api.MapPost("/profile/login", (string siteId, Req r) => Run(() =>
        {
            var s = store.School(siteId);
            var p = s.Profiles.FirstOrDefault(x => x.Email.Equals(r.Username?.Trim() ?? "", StringComparison.OrdinalIgnoreCase));
            if (p == null || p.Password != r.Password) throw new Refuse("The email or password is not correct.");
            p.AuthKey ??= Guid.NewGuid().ToString("N");
            return Login(p);
        }));

        School("/profile/unregister", c =>
        {
            c.S.Profiles.Remove(c.P);
            return Ok(("ResponseMessage", "Your profile has been removed from the school."));
        }, false);

        School("/account/list", c => Ok(("Accounts", c.P.Linked
            .Select(id => c.S.Roster.FirstOrDefault(a => a.AccountId == id)).OfType<Account>().Select(a => Stu(c.S, a)).ToList())), false);

        School("/account/register", c =>
        {
            var r = c.R;
            var a = c.S.Roster.FirstOrDefault(x =>
                (!Blank(r.CardNumber) && r.BirthDate != null && x.CardNumber == r.CardNumber!.Trim() && x.BirthDate.Date == r.BirthDate.Value.Date) ||
                (!Blank(r.AccountNumber, r.SecurityCode) && x.AccountNumber == r.AccountNumber!.Trim() && x.SecurityCode == r.SecurityCode!.Trim()))
                ?? throw new Refuse("No account matches the details given.");
            if (c.P.Linked.Contains(a.AccountId)) throw new Refuse($"{a.FullName} is already linked to your profile.");
            c.P.Linked.Add(a.AccountId);
            return Ok(("Account", Stu(c.S, a)));
        }, false);

        School("/account/unregister", c =>
        {
            c.P.Linked.Remove(c.A.AccountId);
            return Ok(("ResponseMessage", $"{c.A.FullName} has been removed from your profile."));
        });

        School("/transaction/list", c => Ok(("Transactions", c.A.Transactions
            .OrderByDescending(t => t.TransDateTime).ThenByDescending(t => t.Id)
            .Skip(Math.Max(0, c.R.Offset)).Take(c.R.Fetch > 0 ? c.R.Fetch : int.MaxValue)
            .Select(t => new { t.Id, t.TransDateTime, t.Description, t.CreditAmt, t.DebitAmt, t.BalanceAmt, t.Details }).ToList())));

        School("/transfer", c =>
        {
            var from = Linked(c.S, c.P, c.R.FromAccountId);
            var to = Linked(c.S, c.P, c.R.ToAccountId);
            var amt = c.R.TransferAmt;
            if (from == to) throw new Refuse("Please choose two different accounts.");
            if (amt <= 0) throw new Refuse("The transfer amount must be more than zero.");
            if (amt > from.BalanceAmount)
                throw new Refuse($"Insufficient funds: {from.FullName} has {Money(from.BalanceAmount)} available.");
            store.Post(from, $"Transfer to {to.FullName}", 0, amt, c.R.Comment);
            store.Post(to, $"Transfer from {from.FullName}", amt, 0, c.R.Comment);
            return Ok(("ResponseMessage", $"{Money(amt)} transferred to {to.FullName}."));
        }, false);

        // Routing matches "notification/" (the client's path) as well.
        School("/notification", c =>
        {
            if (c.R.BalanceAmt < 0) throw new Refuse("The low balance amount cannot be negative.");
            c.A.LowBalanceAmt = c.R.BalanceAmt;
            return Ok(("ResponseMessage", $"You will be notified when the balance falls below {Money(c.R.BalanceAmt)}."));
        });

        School("/message/list", c => Ok(("Messages", c.A.Messages
            .Select(m => new { m.MessageId, c.A.AccountId, m.Type, m.Message }).ToList())));

        School("/message/add", c =>
        {
            if (Blank(c.R.Message)) throw new Refuse("Please enter a message.");
            var m = new Msg { MessageId = store.NextId(), Type = c.R.Type, Message = c.R.Message!.Trim() };
            c.A.Messages.Add(m);
            return Ok(("MessageId", m.MessageId));
        });

        School("/message/remove", c =>
        {
            var m = c.A.Messages.FirstOrDefault(x => x.MessageId == c.R.MessageId) ?? throw new Refuse("That message could not be found.");
            c.A.Messages.Remove(m);
            return Ok();
        });

        School("/prohibiteditem/list", c => Ok(("ProhibitedItems", c.S.ProhibitableItems
            .Select(i => new { i.GroupName, ItemId = i.Id.ToString(), i.ItemName, Prohibited = c.A.Prohibited.Contains(i.Id) }).ToList())));

        Func<Ctx, object> Modify(bool add) => c =>
        {
            var ids = c.R.ProhibitedItems ?? new();
            if (ids.Any(id => c.S.ProhibitableItems.All(i => i.Id != id)))
                throw new Refuse("That item cannot be prohibited at this school.");
            foreach (var id in ids)
                if (add && !c.A.Prohibited.Contains(id)) c.A.Prohibited.Add(id);
                else if (!add) c.A.Prohibited.Remove(id);
            return Ok();
        };
        School("/prohibiteditem/add", Modify(true));
        School("/prohibiteditem/remove", Modify(false));

        School("/payment", c =>
        {
            var r = c.R;
            if (r.PaymentAmt <= 0) throw new Refuse("The payment amount must be more than zero.");
            if (Blank(r.ReceiptNo)) throw new Refuse("The payment has no receipt number.");
            if (!store.OpenReceipts.TryGetValue(r.ReceiptNo!.Trim(), out var paid))
                throw new Refuse("The receipt number is unknown or has already been used.");
            if (paid != r.PaymentAmt) throw new Refuse("The payment amount does not match the receipt.");
            store.OpenReceipts.Remove(r.ReceiptNo.Trim());
            store.Post(c.A, "Card top-up", r.PaymentAmt, 0, "Receipt " + r.ReceiptNo.Trim(),
                r.PaymentDateTime is { } when ? "Paid " + when.ToString("yyyy-MM-dd HH:mm") : null);
            return Ok(("ResponseMessage", $"{Money(r.PaymentAmt)} added to {c.A.FullName}'s account."));
        });

        School("/menu/list", c => Ok(("Menus", c.S.Menus.Select(m => new
        {
            m.Id, m.Name, m.RequireDates, m.Availability, m.CutoffDays,
            CutoffTime = Store.Today.Add(TimeSpan.Parse(m.CutoffTime)), m.AdvancedOrderLimit,
            m.Options, MenuItems = Array.Empty<object>()
        }).ToList())));

        School("/menu/items", c => Ok(("Items",
            (c.S.Menus.FirstOrDefault(m => m.Id == c.R.MenuId) ?? throw new Refuse("The menu could not be found.")).Items)));

        School("/order/submit", c =>
        {
            if (c.R.Orders == null || c.R.Orders.Count == 0) throw new Refuse("There are no orders to submit.");
            var orders = c.R.Orders.Select(o =>
            {
                if (!Blank(o.AccountId) && o.AccountId != c.A.AccountId) throw new Refuse("An order is for a different student.");
                var requireDates = c.S.Menus.FirstOrDefault(m => m.Id == o.MenuId)?.RequireDates ?? false;
                return store.Price(c.S, o.MenuId, o.OptionId, o.Items, requireDates && o.OrderDate != default ? o.OrderDate : Store.Today);
            }).ToList();
            var total = orders.Sum(o => o.TotalAmt);
            if (total > c.A.BalanceAmount)
                throw new Refuse($"Insufficient funds: the orders cost {Money(total)} but {c.A.FullName} has {Money(c.A.BalanceAmount)}.");
            foreach (var o in orders)
            {
                c.A.Orders.Add(o);
                var menu = c.S.Menus.First(m => m.Id == o.MenuId);
                store.Post(c.A, $"{menu.Name} order for {o.OrderDate:ddd d MMM}", 0, o.TotalAmt,
                    o.Lines.Select(l => $"{l.Name} {l.Qty} x {Money(l.Price)}").Append(o.OptionName == null ? null : $"{o.OptionName} {Money(o.Surcharge)}").ToArray());
            }
            return Ok(("ResponseMessage", $"{orders.Count} order(s) submitted for {Money(total)}."));
        });

        School("/order/list", c => Ok(("Orders", c.A.Orders
            .Where(o => Blank(c.R.MenuId) || o.MenuId == c.R.MenuId).OrderBy(o => o.OrderDate).Select(OrderData).ToList())));

        School("/order/cancel", c =>
        {
            var o = c.A.Orders.FirstOrDefault(x => x.Id == c.R.OrderId) ?? throw new Refuse("That order could not be found.");
            if (o.Status == 1) throw new Refuse("This order has already been processed by the canteen and cannot be cancelled.");
            c.A.Orders.Remove(o);
            store.Post(c.A, $"Order cancelled for {o.OrderDate:ddd d MMM}", o.TotalAmt, 0, "Refund of order " + o.Id);
            return Ok(("ResponseMessage", $"The order was cancelled and {Money(o.TotalAmt)} refunded."));
        });
    }
}
