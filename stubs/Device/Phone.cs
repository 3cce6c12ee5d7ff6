// Stand-in for the phone (a device and renderer are not rebuilt): starts the Forms platform, runs
// the app on one main thread, sends Appearing/Disappearing as a renderer does, prints the visible
// page once the app has settled and carries out typed commands.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;

namespace DeviceStandIn
{
    public static class Phone
    {
        /// <summary>Settled also needs this long with nothing posted, run, started or ended.</summary>
        public static int QuietMilliseconds = 200;
        /// <summary>After this long the screen is printed even if the app is still busy.</summary>
        public static int MaxWaitMilliseconds = 30000;
        public const string Help = "commands: tap N | type N text | pick N text | date N yyyy-mm-dd | back | quit";
        /// <summary>Exceptions that reached the main loop uncaught (a phone app would have crashed).</summary>
        public static readonly List<Exception> Crashes = new List<Exception>();

        private static MainLoop loop;
        private static HttpWatch http;
        private static readonly Input input = new Input();
        private static TextWriter output = TextWriter.Null;
        private static string screensFolder = ".";
        private static Page shown, printed;
        private static Screen lastScreen;

        /// <summary>Installs the platform (once per process) and sets where this run prints and saves
        /// images; dialogs print there and read their answers from the command input.</summary>
        public static void Start(TextWriter output, string screensFolder)
        {
            Phone.output = TextWriter.Synchronized(output ?? TextWriter.Null);
            Phone.screensFolder = screensFolder ?? ".";
            UserDialogs.Instance = new ConsoleUserDialogs(input, Phone.output);
            if (loop != null) return;
            // The phone's region: the app is Australian (dollars, BPay), so it runs as en-AU.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-AU");
            loop = new MainLoop { AfterEachItem = ShowVisiblePage };
            loop.Crashed = e => { lock (Crashes) Crashes.Add(e); Print("[crash] " + e.GetType().Name + ": " + e.Message); };
            http = new HttpWatch(loop);
            Device.PlatformServices = new PlatformServices(loop, Print);
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<Xamarin.Forms.Internals.ISystemResourcesProvider, SystemResources>();
        }

        /// <summary>Runs the action on the main thread and waits until the app has settled.</summary>
        public static void Run(Action action) => Run(() => { action(); return Task.CompletedTask; });

        /// <summary>Runs the function on the main thread and waits until the app has settled; its
        /// exception, if any, is thrown here.</summary>
        public static void Run(Func<Task> action)
        {
            if (loop == null || loop.IsCurrent) throw new InvalidOperationException("Call Phone.Start first, and not from the main thread.");
            Task task = null;
            loop.Post(_ => { try { task = action(); } catch (Exception e) { task = Task.FromException(e); } }, null);
            var waited = System.Diagnostics.Stopwatch.StartNew();
            while (waited.ElapsedMilliseconds < MaxWaitMilliseconds)
            {
                Thread.Sleep(10);
                if (loop.Queued > 0 || loop.Operations > 0 || loop.Timers > 0 || http.InFlight > 0 || Loading != null) loop.Touch();
                else if (loop.QuietFor >= QuietMilliseconds) break;
            }
            if (task?.IsFaulted == true) task.GetAwaiter().GetResult();
        }

        /// <summary>Reads a value on the main thread now, without waiting to settle.</summary>
        public static T Invoke<T>(Func<T> read)
        {
            T value = default;
            loop.Send(_ => value = read(), null);
            return value;
        }

        /// <summary>Creates the app on the main thread (replacing any earlier one: no message
        /// subscriptions or pages are kept), sends it start and waits until it has settled.</summary>
        public static Application Launch(Func<Application> create)
        {
            Application app = null;
            Run(() =>
            {
                typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.Static | BindingFlags.NonPublic)?.Invoke(null, null);
                shown = printed = null;
                lastScreen = null;
                Application.Current = app = create();
                app.SendStart();
            });
            return app;
        }

        /// <summary>The visible page as text, numbering what can be used.</summary>
        public static string Screen()
        {
            lastScreen = Invoke(() =>
            {
                var (page, modal) = Visible();
                printed = page;
                return DeviceStandIn.Screen.Draw(page, modal ? " (modal)" : "", true, screensFolder);
            });
            return lastScreen + (Loading is string loading ? $"(loading: {loading}){Environment.NewLine}" : "");
        }

        /// <summary>Carries out one command on the main thread (the answers answer dialogs it opens),
        /// waits until the app has settled and returns the new screen, or a short error.</summary>
        public static string Execute(string command, params string[] answers)
        {
            var parts = (command ?? "").Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return Screen();
            if (lastScreen == null) Screen();
            var word = parts[0].ToLowerInvariant();
            var arg = parts.Length > 2 ? parts[2] : "";
            object target = null;
            if (!new[] { "tap", "type", "pick", "date", "back" }.Contains(word)) return Help + Environment.NewLine;
            if (word != "back" && (parts.Length < 2 || !int.TryParse(parts[1], out int n) || n < 1 || n > lastScreen.Targets.Count))
                return "no such number" + Environment.NewLine;
            if (word != "back") target = lastScreen.Targets[int.Parse(parts[1]) - 1];
            foreach (var a in answers) input.Answers.Enqueue(a);
            string error = null;
            Run(async () =>
            {
                switch (word, target)
                {
                    case ("back", _): await Back(); break;
                    case ("tap", Button b): if (b.IsEnabled) b.SendClicked(); else error = "disabled"; break;
                    case ("tap", MenuItem m): if (m.IsEnabled) ((IMenuItemController)m).Activate(); else error = "disabled"; break;
                    case ("tap", Switch s): s.IsToggled = !s.IsToggled; break;
                    case ("tap", Row r): if (r.Group < 0) r.List.NotifyRowTapped(r.Index, r.Cell); else r.List.NotifyRowTapped(r.Group, r.Index, r.Cell); break;
                    case ("type", Entry e): e.Text = arg; e.SendCompleted(); break;
                    case ("pick", Picker p):
                        int i = p.Items.ToList().FindIndex(x => string.Equals(x?.Trim(), arg.Trim(), StringComparison.OrdinalIgnoreCase));
                        if (i < 0) error = "no such item; items: " + string.Join(", ", p.Items); else p.SelectedIndex = i;
                        break;
                    case ("date", DatePicker d):
                        if (DateTime.TryParseExact(arg.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)) d.Date = date;
                        else error = "date as yyyy-mm-dd";
                        break;
                    default: error = $"cannot {word} that"; break;
                }
            });
            input.Answers.Clear();
            return error != null ? error + Environment.NewLine : Screen();
        }

        /// <summary>Prints the screen, then reads commands line by line until "quit" or the end of
        /// input, printing the screen after each. With echo, each line read is printed too.</summary>
        public static void RunLoop(TextReader commands, bool echo = false)
        {
            input.Source = commands;
            input.Echo = echo ? output : null;
            output.Write(Screen());
            string line;
            while ((line = input.ReadLine()?.Trim()) != null && !line.Equals("quit", StringComparison.OrdinalIgnoreCase))
            {
                if (line.Length == 0) continue;
                try { output.Write(Execute(line)); }
                catch (Exception e) { Print("[crash] " + e.GetType().Name + ": " + e.Message); }
            }
            input.Source = null;
            input.Echo = null;
        }

        private static void Print(string line) => output.WriteLine(line);

        private static string Loading => (UserDialogs.Instance as ConsoleUserDialogs)?.Loading;

        /// <summary>The top modal, else the main page; a navigation page shows its current page.</summary>
        private static (Page Page, bool Modal) Visible()
        {
            var main = Application.Current?.MainPage;
            var modal = main?.Navigation.ModalStack.LastOrDefault();
            var page = modal ?? main;
            while (page is IPageContainer<Page> c && c.CurrentPage != null) page = c.CurrentPage;
            return (page, modal != null);
        }

        /// <summary>Runs after each piece of main-thread work: a renderer's Disappearing/Appearing
        /// for a changed visible page. A page left before it was printed is printed without numbers.</summary>
        private static void ShowVisiblePage()
        {
            for (int i = 0; i < 10 && Visible().Page is var page && page != shown; i++)
            {
                var old = shown;
                shown = page;
                if (old != null && old != printed) output.Write(DeviceStandIn.Screen.Draw(old, " (shown, then left)", false, screensFolder));
                old?.SendDisappearing();
                page?.SendAppearing();
            }
        }

        /// <summary>The phone's back button: the page or navigation page handles it, else the top
        /// modal is popped.</summary>
        private static async Task Back()
        {
            var main = Application.Current?.MainPage;
            var modal = main?.Navigation.ModalStack.LastOrDefault();
            if (main == null || (modal ?? main).SendBackButtonPressed()) return;
            if (modal != null) await main.Navigation.PopModalAsync();
            else Print("(the first page: back would close the app)");
        }

        /// <summary>The command input: answers queued by Execute first, then the current source.</summary>
        private sealed class Input : TextReader
        {
            public readonly ConcurrentQueue<string> Answers = new ConcurrentQueue<string>();
            public TextReader Source;
            public TextWriter Echo;

            public override string ReadLine()
            {
                if (!Answers.TryDequeue(out var line)) line = Source?.ReadLine();
                if (line != null) Echo?.WriteLine("> " + line);
                return line;
            }
        }
    }
}
