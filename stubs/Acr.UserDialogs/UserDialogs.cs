// Replacement of the Acr.UserDialogs library (not served by NuGet here): the members the app
// calls, shown on the console. A confirm or action sheet reads its answer from the next input line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        void Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);
        void ShowLoading(string title = null);
        void HideLoading();
        IDisposable ActionSheet(ActionSheetConfig config);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new ConsoleUserDialogs(Console.In, Console.Out);
    }

    public class ActionSheetOption
    {
        public string Text { get; set; }
        public Action Action { get; set; }
    }

    public class ActionSheetConfig
    {
        public string Title { get; private set; }
        public List<ActionSheetOption> Options { get; } = new List<ActionSheetOption>();
        public ActionSheetOption Cancel { get; private set; }

        public ActionSheetConfig SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public ActionSheetConfig Add(string text, Action action = null)
        {
            Options.Add(new ActionSheetOption { Text = text, Action = action });
            return this;
        }

        public ActionSheetConfig SetCancel(string text = "Cancel", Action action = null)
        {
            Cancel = new ActionSheetOption { Text = text, Action = action };
            return this;
        }
    }

    /// <summary>
    /// Writes each dialog to the output where it opens; a confirm takes "y", "yes" or its OK text
    /// as yes, an action sheet takes an option's number or text, anything else cancels.
    /// </summary>
    public class ConsoleUserDialogs : IUserDialogs
    {
        private readonly TextReader input;
        private readonly TextWriter output;

        public ConsoleUserDialogs(TextReader input, TextWriter output)
        {
            this.input = input;
            this.output = output;
        }

        /// <summary>The title of the loading indicator while one is shown, else null.</summary>
        public string Loading { get; private set; }

        /// <summary>
        /// This stub only writes one line and ignores okText, whereas the library shows the text on
        /// a dialog button.
        /// </summary>
        public void Alert(string message, string title = null, string okText = null)
        {
            output.WriteLine($"[{title ?? "Alert"}] {message}");
        }

        public Task AlertAsync(string message, string title = null, string okText = null)
        {
            Alert(message, title, okText);
            return Task.CompletedTask;
        }

        /// <summary>
        /// In this stub the answer is read at once from the next input line; an empty or missing
        /// line counts as cancel.
        /// </summary>
        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            output.WriteLine($"[{title ?? "Confirm"}] {message} ({okText ?? "Ok"}/{cancelText ?? "Cancel"})");
            var answer = (input.ReadLine() ?? string.Empty).Trim();
            var yes = answer.Equals("y", StringComparison.OrdinalIgnoreCase) || answer.Equals("yes", StringComparison.OrdinalIgnoreCase)
                || answer.Equals(okText ?? "Ok", StringComparison.OrdinalIgnoreCase);
            return Task.FromResult(yes);
        }

        /// <summary>
        /// This stub only records the title in Loading and displays nothing, unlike the library,
        /// which shows a progress overlay.
        /// </summary>
        public void ShowLoading(string title = null)
        {
            Loading = title ?? string.Empty;
        }

        public void HideLoading()
        {
            Loading = null;
        }

        /// <summary>
        /// Here the call blocks on the next input line and runs the chosen action before returning,
        /// and the returned handle's Dispose does nothing. The library instead shows a sheet and
        /// runs the action later, on a tap.
        /// </summary>
        public IDisposable ActionSheet(ActionSheetConfig config)
        {
            output.WriteLine($"[{config.Title}]");
            for (int i = 0; i < config.Options.Count; i++)
                output.WriteLine($"  {i + 1}. {config.Options[i].Text}");
            if (config.Cancel != null)
                output.WriteLine($"  0. {config.Cancel.Text}");
            var answer = (input.ReadLine() ?? string.Empty).Trim();
            var chosen = config.Options.Find(o => o.Text.Equals(answer, StringComparison.OrdinalIgnoreCase));
            if (int.TryParse(answer, out int n) && n >= 1 && n <= config.Options.Count)
                chosen = config.Options[n - 1];
            (chosen ?? config.Cancel)?.Action?.Invoke();
            return new Closed();
        }

        private class Closed : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
