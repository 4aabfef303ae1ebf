// The program's start, standing in for the phone's platform head (MainActivity): sets up the platform, starts the app
// against the given backend and runs its main thread; the screen is text: each line read is one user action.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using HeadlessForms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace LormeLin.Host
{
    /// <summary>
    /// Drives the app from text: Main reads the backend address and starts the platform. Run then
    /// turns each input line into one touch action through Do and prints what appears. Show renders
    /// the front page as text.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The usage text, also printed when a line matches no action; a new verb added in Do needs
        /// to be listed here too.
        /// </summary>
        const string Actions = "show | type NAME TEXT | tap TEXT-OR-NAME [N] | pick NAME ITEM | back | answer BUTTON";

        /// <summary>
        /// Returns 2 when no address is found (usage printed), otherwise 0 once standard input
        /// ends.
        /// </summary>
        public static int Main(string[] args)
        {
            int i = Array.IndexOf(args, "--server");
            string url = i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable("LORMELIN_REST_URL");
            if (string.IsNullOrEmpty(url))
            {
                Console.Error.WriteLine("usage: LormeLin.Host --server http://HOST:PORT/app_service/appindex.php  (or set LORMELIN_REST_URL)");
                Console.Error.WriteLine("Each line on standard input is one action on the front page: " + Actions);
                return 2;
            }
            // Init has to come first: it registers the file services and sets App.RestUrl, which
            // the app's backend calls read once StartApp creates it.
            Startup.Init(url);
            Run(Console.In, Console.Out);
            return 0;
        }

        /// <summary>Starts the app, then does each line of input as a user action on the front page, the next one once the
        /// effects of the last have settled; prints each page that comes to the front, each dialog and each opened link.</summary>
        public static void Run(TextReader input, TextWriter output)
        {
            // The handlers are kept in locals so the finally block can remove these exact
            // delegates; without that a second Run would print every event twice.
            Action<Page> page = p => output.WriteLine("PAGE " + p.GetType().FullName);
            // A dialog of kind "alert" titled "Error", message "x" and buttons OK and Cancel
            // prints as "ALERT Error | x | [OK] [Cancel]".
            Action<Dialog> dialog = d => output.WriteLine($"{d.Kind.ToUpper()} {d.Title} | {d.Message} | [{string.Join("] [", d.Buttons)}]");
            Action<Uri> uri = u => output.WriteLine("URI " + u);
            // Subscribed before StartApp so the first page the app shows is printed too.
            Platform.PageShown += page;
            Platform.DialogShown += dialog;
            Platform.UriOpened += uri;
            try
            {
                Startup.StartApp();
                Touchscreen.Settle();
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    // Only InvalidOperationException and ArgumentException become a "CANNOT" line
                    // and reading goes on; any other exception leaves Run, still unsubscribing in
                    // finally.
                    try { Do(line.Trim(), output); }
                    catch (Exception e) when (e is InvalidOperationException || e is ArgumentException) { output.WriteLine("CANNOT " + e.Message); }
                }
                // Runs after input ends but before the handlers are removed, so anything it lets
                // appear is still printed.
                Platform.Settle(TimeSpan.FromMilliseconds(500), TimeSpan.FromSeconds(10));
            }
            finally
            {
                Platform.PageShown -= page;
                Platform.DialogShown -= dialog;
                Platform.UriOpened -= uri;
            }
        }

        /// <summary>
        /// The order of the tests matters: a line equal to a button of the first unanswered dialog
        /// answers it before any verb is tried, so a button labelled "back" or "show" is pressed,
        /// not treated as a command.
        /// </summary>
        static void Do(string line, TextWriter output)
        {
            // At most three parts, so the third keeps its spaces: "type Name hello world" gives
            // "type", "Name" and "hello world".
            string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            // Everything after the verb, e.g. "tap Sign in" gives "Sign in"; empty when the line
            // is one word.
            string rest = words.Length > 1 ? line.Substring(words[0].Length).Trim() : "";
            var open = Platform.Dialogs.FirstOrDefault(d => !d.Answered);
            if (line == "") return;
            else if (open != null && open.Buttons.Contains(line)) Touchscreen.Answer(line);
            else if (line == "show") Show(output);
            else if (line == "back") Touchscreen.PressHardwareBack();
            else if (words[0] == "answer" && rest != "") Touchscreen.Answer(rest);
            else if (words[0] == "type" && words.Length > 1) Touchscreen.Type(words[1], words.Length > 2 ? words[2] : "");
            else if (words[0] == "pick" && words.Length > 2) Touchscreen.Pick(words[1], words[2]);
            else if (words[0] == "tap" && rest != "")
            {
                // The whole rest is tried as a text first; only if that fails and its last word is
                // a number is it split, so "tap Open 2" retries as the second "Open". A label that
                // really ends in a number is tapped as it is. When the last word is not a number
                // the filter is false and the first failure propagates.
                int cut = rest.LastIndexOf(' '), n = 1;
                try { Touchscreen.TapText(rest); }
                catch (InvalidOperationException) when (cut > 0 && int.TryParse(rest.Substring(cut + 1), out n)) { Touchscreen.TapText(rest.Substring(0, cut), n); }
            }
            else throw new InvalidOperationException($"'{line}' is not an action: {Actions}");
        }

        /// <summary>Prints the front page as a user sees it, top to bottom; a drawn canvas or a picture the page was sent
        /// is saved as a PNG under the storage folder.</summary>
        static void Show(TextWriter output)
        {
            // Name prefers the element's StyleId, then the name from Touchscreen.Names(), else
            // null.
            var page = Touchscreen.Current;
            var names = Touchscreen.Names();
            string Name(Element e) => e.StyleId ?? (names.TryGetValue(e, out var name) ? name : null);
            var bar = Touchscreen.TitleBar(page);
            output.WriteLine("PAGE " + page.GetType().FullName);
            // "< " marks a back button; the page title is left out when a title view is set,
            // because that view's own elements are listed below.
            if (bar.Shown) output.WriteLine($"  BAR {(bar.Back != null ? "< " : "")}{(bar.TitleView == null ? page.Title : "")}");
            var lines = new List<string>();
            int row = 0;
            bool fresh = false;
            var menu = Touchscreen.SideMenu;
            // Elements come from the title view, then the page, then the side menu, in that order.
            // When the menu element itself comes up, it only writes a "MENU" header before its
            // contents.
            foreach (var e in new Element[] { bar.TitleView, page, menu }.SelectMany(Touchscreen.Seen))
            {
                if (e == menu) { lines.Add("MENU"); continue; }
                string text = Touchscreen.Shows(e);
                // The first matching case wins, so an image set from a stream is saved before the
                // general image case is reached. Password entries print one asterisk per
                // character. A picker with no selection prints "-". Elements with no text print
                // nothing.
                string said = e is ListView ? $"LIST {Name(e)}"
                    : e is Button ? $"BUTTON {text}"
                    : e is Image img && img.Source is StreamImageSource sent ? $"IMAGE {Name(e)}: {SavePicture(Decode(sent), Name(e) ?? "image")}"
                    : e is Image ? (text == null ? null : $"IMAGE {Name(e) ?? text}")
                    : e is TextCell cell && !string.IsNullOrWhiteSpace(cell.Detail) ? $"{text?.Trim()} | {cell.Detail.Trim()}"
                    : e is DatePicker date ? $"DATE {Name(e)}: {date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}"
                    : e is InputView input ? $"{(e is Editor ? "EDITOR" : "ENTRY")} {Name(e)}: {(e is Entry entry && entry.IsPassword ? new string('*', input.Text?.Length ?? 0) : input.Text)}"
                    : e is Picker p ? $"PICKER {Name(e)} \"{p.Title}\": {(p.SelectedIndex >= 0 ? p.Items[p.SelectedIndex] : "-")} [{string.Join(" | ", p.Items)}]"
                    : e is SKCanvasView canvas && canvas.Picture != null ? $"CANVAS {Name(e)}: {SavePicture(canvas.Picture, Name(e) ?? "canvas")}"
                    : string.IsNullOrWhiteSpace(text) ? null : text.Trim();
                // Each list restarts its row numbers at 1.
                if (e is ListView) row = 0;
                // Each cell opens a numbered line, e.g. "    1.", and "fresh" makes the next text
                // in it follow after a plain space.
                if (e is Cell) { lines.Add($"    {++row}."); fresh = true; }
                // Text of anything inside a cell joins that row: a cell with labels "A" and "B"
                // prints "    1. A | B". Text outside cells gets its own line, indented two
                // spaces.
                if (said != null && InRow(e)) { lines[^1] += (fresh ? " " : " | ") + said; fresh = false; }
                else if (said != null) lines.Add("  " + said);
            }
            foreach (var l in lines) output.WriteLine(l);
        }

        /// <summary>
        /// True when the element or any of its ancestors is a Cell.
        /// </summary>
        static bool InRow(Element e) { for (; e != null; e = e.Parent) if (e is Cell) return true; return false; }

        /// <summary>The picture of an image set from a stream, as the page set it.</summary>
        static SKImage Decode(StreamImageSource source)
        {
            // Blocks until the stream is ready, then decodes the bytes into an image.
            using (var stream = source.Stream(CancellationToken.None).GetAwaiter().GetResult())
            using (var bitmap = SKBitmap.Decode(stream)) return SKImage.FromBitmap(bitmap);
        }

        /// <summary>
        /// Writes Screen/NAME.png under the storage folder and returns the path that Show prints.
        /// Two pictures with the same name, such as two unnamed canvases both saved as
        /// "canvas.png", overwrite each other.
        /// </summary>
        static string SavePicture(SKImage picture, string name)
        {
            string dir = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "Screen");
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name + ".png");
            using (var png = picture.Encode(SKEncodedImageFormat.Png, 100)) File.WriteAllBytes(path, png.ToArray());
            return path;
        }
    }
}
