// Stand-in for the phone (a device and renderer are not rebuilt): draws the visible page as text
// and numbers every element that can be used, so the commands can name them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DeviceStandIn
{
    /// <summary>A list row: its ListView, group and index in the group, and its cell.</summary>
    internal sealed record Row(ListView List, int Group, int Index, Cell Cell);

    internal sealed class Screen
    {
        private static readonly ConditionalWeakTable<ImageSource, string> images = new ConditionalWeakTable<ImageSource, string>();
        private static int imageCount;
        private readonly StringBuilder text = new StringBuilder();
        private readonly bool numbered;
        private readonly string screensFolder;
        private string indent = "";

        /// <summary>What each number names: a view, a MenuItem or a Row.</summary>
        public readonly List<object> Targets = new List<object>();

        private Screen(bool numbered, string screensFolder)
        {
            this.numbered = numbered;
            this.screensFolder = screensFolder;
        }

        public static Screen Draw(Page page, string note, bool numbered, string screensFolder)
        {
            var s = new Screen(numbered, screensFolder);
            if (page == null) { s.Line("(no page)"); return s; }
            s.Line($"==== {page.Title}{note} ====");
            if (page.Parent is NavigationPage nav) s.Line("bar: " + (nav.BarBackgroundColor.IsDefault ? "default" : nav.BarBackgroundColor.ToHex()));
            foreach (var item in page.ToolbarItems) s.Line(s.N(item) + "toolbar: " + item.Text + Off(item.IsEnabled));
            if (page is ContentPage content) s.View(content.Content);
            return s;
        }

        public override string ToString() => text.ToString();

        /// <summary>A line of text; each line of a text of several is indented alike.</summary>
        private void Line(string line)
        {
            foreach (var part in line.Split('\n')) text.Append(indent).AppendLine(part.TrimEnd('\r'));
        }

        private string N(object target)
        {
            if (!numbered) return "";
            Targets.Add(target);
            return $"[{Targets.Count}] ";
        }

        private static string Off(bool enabled) => enabled ? "" : " (disabled)";

        private void View(Element e)
        {
            if (e == null || e is VisualElement ve && !ve.IsVisible) return;
            switch (e)
            {
                case Label l: var t = l.FormattedText?.ToString() ?? l.Text; if (!string.IsNullOrEmpty(t)) Line(t); break;
                case Entry en: Line(N(en) + $"entry {en.Placeholder}: {(en.IsPassword ? new string('*', en.Text?.Length ?? 0) : en.Text)}" + Off(en.IsEnabled)); break;
                case Switch sw: Line(N(sw) + "switch: " + (sw.IsToggled ? "on" : "off") + Off(sw.IsEnabled)); break;
                case Picker p: Line(N(p) + $"picker {p.Title}: {(p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "")}" + Off(p.IsEnabled)); break;
                case DatePicker d: Line(N(d) + "date: " + d.Date.ToString("yyyy-MM-dd") + Off(d.IsEnabled)); break;
                case TimePicker tp: Line(N(tp) + "time: " + tp.Time.ToString(@"hh\:mm")); break;
                case Button b: Line(N(b) + "button: " + b.Text + (b.BackgroundColor.IsDefault ? "" : " (" + b.BackgroundColor.ToHex() + ")") + Off(b.IsEnabled)); break;
                case Image i: if (i.Source != null) Line("image: " + Image(i.Source)); break;
                case WebView w: Line("web: " + (w.Source is UrlWebViewSource u ? u.Url : (w.Source as HtmlWebViewSource)?.Html)); break;
                case ListView lv: List(lv); break;
                case ScrollView sv: View(sv.Content); break;
                case ContentView cv: View(cv.Content); break;
                case Grid g:
                    // Row by row, column by column; a row of several children is printed on one line.
                    foreach (var row in g.Children.Select((c, i) => (c, i)).GroupBy(x => Grid.GetRow(x.c)).OrderBy(r => r.Key))
                    {
                        int start = text.Length;
                        foreach (var x in row.OrderBy(x => Grid.GetColumn(x.c)).ThenBy(x => x.i)) View(x.c);
                        if (row.Count() < 2) continue;
                        var parts = text.ToString(start, text.Length - start).Split('\n').Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
                        text.Length = start;
                        if (parts.Count > 0) Line(string.Join("  ", parts));
                    }
                    break;
                case Layout<View> layout: foreach (var child in layout.Children) View(child); break;
            }
        }

        private void List(ListView lv)
        {
            if (lv.Header is View header) View(header); else if (lv.Header is string hs) Line(hs);
            var items = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
            if (lv.IsGroupingEnabled)
                for (int g = 0; g < items.Count; g++)
                {
                    var group = items.GetGroup(g);
                    var head = Texts(group.HeaderContent);
                    if (head.Length > 0) Line("# " + head);
                    for (int i = 0; i < group.Count; i++) Cell(group[i], new Row(lv, g, i, group[i]));
                }
            else
                for (int i = 0; i < items.Count; i++) Cell(items[i], new Row(lv, -1, i, items[i]));
            if (lv.Footer is View footer) View(footer); else if (lv.Footer is string fs) Line(fs);
        }

        /// <summary>A row, then its view's elements and its context actions, indented.</summary>
        private void Cell(Cell cell, Row row)
        {
            var tc = cell as TextCell;
            Line(N(row) + "row:" + (tc == null ? "" : " " + tc.Text + (string.IsNullOrEmpty(tc.Detail) ? "" : " | " + tc.Detail)));
            indent += "    ";
            if (cell is ViewCell vc) View(vc.View);
            foreach (var action in cell.ContextActions) Line(N(action) + "action: " + action.Text);
            indent = indent.Substring(4);
        }

        /// <summary>The texts of a cell on one line (group headers).</summary>
        private string Texts(Cell cell)
        {
            if (cell is TextCell tc) return tc.Text ?? "";
            var s = new Screen(false, screensFolder);
            if (cell is ViewCell vc) s.View(vc.View);
            return string.Join(" ", s.ToString().Split('\n').Select(x => x.Trim()).Where(x => x.Length > 0));
        }

        /// <summary>A file or address as it is; a stream is read once per ImageSource and saved.</summary>
        private string Image(ImageSource source)
        {
            switch (source)
            {
                case null: return "";
                case FileImageSource f: return f.File;
                case UriImageSource u: return u.Uri?.ToString();
                case StreamImageSource s:
                    return images.GetValue(s, _ =>
                    {
                        var bytes = new MemoryStream();
                        using (var stream = s.Stream(CancellationToken.None).GetAwaiter().GetResult()) stream?.CopyTo(bytes);
                        var data = bytes.ToArray();
                        var ext = data.Length > 1 && data[0] == 'B' && data[1] == 'M' ? ".bmp"
                            : data.Length > 3 && data[1] == 'P' && data[2] == 'N' ? ".png" : data.Length > 1 && data[0] == 0xFF ? ".jpg" : ".bin";
                        Directory.CreateDirectory(screensFolder);
                        var path = Path.GetFullPath(Path.Combine(screensFolder, $"image{Interlocked.Increment(ref imageCount)}{ext}"));
                        File.WriteAllBytes(path, data);
                        return path;
                    });
                default: return source.ToString();
            }
        }
    }
}
