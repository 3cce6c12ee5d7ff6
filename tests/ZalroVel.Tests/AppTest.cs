using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using DeviceStandIn;
using Microsoft.AspNetCore.Builder;
using Xunit;
using ZalroVel.Head;

namespace ZalroVel.Tests
{
    /// <summary>
    /// Runs the app as the head joins it, on the phone stand-in, against a fresh school service on a
    /// loopback port and a fresh data folder; the test drives it through the screen's commands.
    /// </summary>
    public abstract class AppTest : IAsyncLifetime
    {
        protected string Data;
        protected string ApiUri;
        protected StringWriter Out;
        private WebApplication server;

        public async Task InitializeAsync()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            server = await SchoolService.SchoolServer.StartAsync($"http://127.0.0.1:{port}");
            ApiUri = $"http://127.0.0.1:{port}/";
            Environment.SetEnvironmentVariable("ZALROVEL_API_URI", ApiUri);
            Data = Path.Combine(Path.GetTempPath(), "zalrovel-test-" + Guid.NewGuid().ToString("N"));
            Registration.Register(Data);
            Out = new StringWriter();
            Phone.Start(Out, Path.Combine(Data, "screens"));
            Phone.Launch(() => new App());
        }

        public async Task DisposeAsync()
        {
            await server.DisposeAsync();
            Directory.Delete(Data, true);
        }

        protected static string Screen => Phone.Screen();

        /// <summary>The number of the first line on the screen that holds the text.</summary>
        protected static int Find(string text, int skip = 0)
        {
            var lines = Phone.Screen().Split('\n').Where(l => l.Contains(text)).ToList();
            Assert.True(lines.Count > skip, $"'{text}' is not on the screen:\n{Phone.Screen()}");
            return int.Parse(Regex.Match(lines[skip], @"\[(\d+)\][^\[]*" + Regex.Escape(text)).Groups[1].Value);
        }

        protected static string Tap(string text, int skip = 0) => Phone.Execute($"tap {Find(text, skip)}");

        protected static string Type(string field, string value) => Phone.Execute($"type {Find("entry " + field + ":")} {value}");

        /// <summary>The dialogs that follow read these answers, one a line.</summary>
        protected void Answer(params string[] lines)
        {
            UserDialogs.Instance = new ConsoleUserDialogs(new StringReader(string.Join("\n", lines)), Out);
        }

        protected string Dialogs => Out.ToString();

        /// <summary>Picks an entry from a list picker page opened by the field's button.</summary>
        protected static string Pick(string button, string row)
        {
            Tap(button);
            return Tap("row: " + row);
        }

        /// <summary>Logs in with the seeded parent at the first school, from the Add School page.</summary>
        protected static string LogIn(string school = "Greenfield", string email = "parent@example.com", string password = "abc123")
        {
            Tap("Log In");
            Tap("Select a school");
            Type("School name", school);
            Tap("button: Search");
            Tap("row: " + school);
            Type("Email", email);
            Type("Password", password);
            return Tap("button: Log In");
        }

        /// <summary>Opens an account's page from the account list.</summary>
        protected static string OpenAccount(string name = "Emma Walker") => Tap("row: " + name);

        /// <summary>Chooses from the account page's More or Top Up action sheet.</summary>
        protected string Choose(string button, string option)
        {
            Answer(option);
            return Tap("button: " + button);
        }
    }
}
