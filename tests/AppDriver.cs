using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using HeadlessForms;
using LormeLin.Host;
using LormeLin.Pages;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the app as a user does: a fresh backend and storage, the app started behind its checks, pages read and touched by name.</summary>
public sealed class AppDriver : IDisposable
{
    public AppService.Server Server;
    public LormeLin.App App;
    public bool Killed;
    public string Storage;

    public AppDriver()
    {
        Server = AppService.Server.Start("http://127.0.0.1:0", DataFile());
        Storage = Path.Combine(Path.GetTempPath(), "lormelin-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Storage);
        Environment.SetEnvironmentVariable("LORMELIN_STORAGE", Storage);
        Startup.Init(Server.Url);
        Android.OS.Process.OnKill = pid => Killed = true;
        App = Startup.StartApp();
        Pump();
    }

    static string DataFile()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            string file = Path.Combine(dir.FullName, "stubs", "AppService", "data.json");
            if (File.Exists(file)) return file;
        }
        return null;
    }

    /// <summary>The page at the front: top modal, else the navigation's current page, descending into a flyout's Detail.</summary>
    public Page Current => Platform.FrontPage;

    /// <summary>A view of the front page by x:Name, else a field of that name on the page; then the pages holding it (and a side menu).</summary>
    public T Find<T>(string name) where T : class
    {
        foreach (var page in Pages())
        {
            try { if (page.FindByName<object>(name) is T found) return found; } catch (InvalidOperationException) { }
            for (var t = page.GetType(); t != null; t = t.BaseType)
                if (t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)?.GetValue(page) is T field)
                    return field;
        }
        throw new InvalidOperationException($"No {typeof(T).Name} '{name}' on {Current?.GetType().Name}");
    }

    IEnumerable<Page> Pages()
    {
        yield return Current;
        for (var e = Current?.Parent; e != null; e = e.Parent)
        {
            if (e is MasterDetailPage m) yield return m.Master;
            if (e is FlyoutPage f) yield return f.Flyout;
            if (e is Page p) yield return p;
        }
    }

    void Act(Action action) { Platform.Run(action); Pump(); }

    /// <summary>Focus the field, type the text, leave the field.</summary>
    public void Type(string name, string text)
    {
        var input = Find<InputView>(name);
        Act(() =>
        {
            input.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            input.Text = text;
            input.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        });
    }

    public void Click(string name) => Click(Find<View>(name));

    /// <summary>Clicks a button (also one inside a list row); a disabled button does nothing.</summary>
    public void Click(View button)
    {
        if (button.IsEnabled) Act(() => ((IButtonController)button).SendClicked());
    }

    public void Tap(string name) => Tap(Find<View>(name));

    /// <summary>Taps a view with a tap gesture (also one inside a list row); a disabled view does nothing.</summary>
    public void Tap(View view)
    {
        var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().First();
        if (view.IsEnabled) Act(() => tap.SendTapped(view));
    }

    /// <summary>Taps a dashboard tile: the named StackLayout holds the Frame that takes the tap.</summary>
    public void TapTile(string name) => Tap(Find<StackLayout>(name).Children[0]);

    /// <summary>The first visible button or label of type T showing this text, on the front page or inside within.</summary>
    public T ByText<T>(string text, Element within = null) where T : View
    {
        T Walk(Element e) =>
            e is VisualElement v && !v.IsVisible ? null
            : e is T found && (e is Button b && b.Text == text || e is Label l && l.Text == text) ? found
            : ((IElementController)e).LogicalChildren.Select(Walk).FirstOrDefault(x => x != null);
        var root = within ?? Current;
        return Walk(root) ?? throw new InvalidOperationException($"No {typeof(T).Name} '{text}' on {root}");
    }

    /// <summary>The element and everything inside it (shown or not) that is a T, in order.</summary>
    public static IEnumerable<T> Descendants<T>(Element root) where T : Element =>
        new[] { root }.Concat(((IElementController)root).LogicalChildren.SelectMany(Descendants<Element>)).OfType<T>();

    /// <summary>The entries of the dashboard's side menu.</summary>
    public List<DashboardMenuItem> MenuItems => Find<ListView>("MenuItemsListView").ItemsSource.Cast<DashboardMenuItem>().ToList();

    /// <summary>Taps the first side-menu entry that matches.</summary>
    public void ChooseMenuItem(Predicate<DashboardMenuItem> match) => TapRow("MenuItemsListView", MenuItems.FindIndex(match));

    /// <summary>The device's hardware back button.</summary>
    public void PressHardwareBack() => Act(() => Application.Current.MainPage.SendBackButtonPressed());

    public void Pick(string name, string item)
    {
        var picker = Find<Picker>(name);
        int index = picker.Items.IndexOf(item);
        if (index < 0) throw new ArgumentException($"'{item}' is not in {name}: {string.Join(", ", picker.Items)}");
        Act(() => picker.SelectedIndex = index);
    }

    /// <summary>Runs the main thread until it is idle and no reply is still on its way.</summary>
    public void Pump() => Platform.Settle(TimeSpan.FromMilliseconds(50), TimeSpan.FromSeconds(10));

    public IReadOnlyList<Dialog> Dialogs => Platform.Dialogs;
    public Dialog LastDialog => Platform.Dialogs.LastOrDefault();

    public void Answer(bool accept) { Open().Answer(accept); Pump(); }
    public void Answer(string button) { Open().Answer(button); Pump(); }

    /// <summary>The newest alert waits with this title (and message); the user presses its accept button.</summary>
    public void Alert(string title, string message = null)
    {
        var alert = LastDialog;
        Assert.True(alert != null && !alert.Answered, "no alert waiting");
        Assert.Equal(title, alert.Title);
        if (message != null) Assert.Equal(message, alert.Message);
        Answer(true);
    }

    /// <summary>Answers the PDF sheet with choice; returns the saved file's text (Download: GALVAVEL/Documents after the
    /// "Downloaded" alert, View: GALVAVEL/Temp, the file opened).</summary>
    public string AnswerPdfSheet(string sheet, string choice, string file)
    {
        Assert.Equal(sheet, LastDialog.Title);
        Answer(choice);
        string path = Path.Combine(Storage, "GALVAVEL", choice == "View" ? "Temp" : "Documents", file);
        if (choice == "View") Assert.Equal(path, OpenedFiles.Last());
        else Alert("Downloaded");
        string text = File.ReadAllText(path);
        Assert.StartsWith("%PDF", text);
        return text;
    }

    Dialog Open() => Platform.Dialogs.FirstOrDefault(d => !d.Answered) ?? throw new InvalidOperationException("No dialog is waiting for an answer");

    public IList<Uri> OpenedUris => Platform.OpenedUris;
    public IList<string> OpenedFiles => Startup.OpenedFiles;

    /// <summary>The list's rows as realised cells (bound to their items).</summary>
    public List<Cell> Cells(string listName)
    {
        var list = Find<ListView>(listName);
        var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
        var cells = new List<Cell>();
        Platform.Run(() => { for (int i = 0; i < ((ICollection)items).Count; i++) cells.Add(items[i]); });
        return cells;
    }

    /// <summary>The texts of the list's row at index.</summary>
    public string[] RowTexts(string listName, int index) => Texts(Cells(listName)[index]);

    public void TapRow(string listName, int index)
    {
        var list = Find<ListView>(listName);
        Act(() => list.NotifyRowTapped(index, null));
    }

    /// <summary>The texts a user reads inside an element or cell: its visible labels (and text cells), in order.</summary>
    public static string[] Texts(Element root)
    {
        var texts = new List<string>();
        void Walk(Element e)
        {
            if (e is VisualElement v && !v.IsVisible) return;
            if (e is Label l && (l.Text ?? l.FormattedText?.ToString()) is string s) texts.Add(s);
            if (e is TextCell t) texts.AddRange(new[] { t.Text, t.Detail }.Where(x => x != null));
            foreach (var child in ((IElementController)e).LogicalChildren) Walk(child);
        }
        Walk(root);
        return texts.ToArray();
    }

    /// <summary>Sends a request to the backend as the app sends it; returns the reply's text.</summary>
    public string PostToServer(JObject request) =>
        new HttpClient().PostAsync(Server.Url, new StringContent(request.ToString())).Result.Content.ReadAsStringAsync().Result;

    /// <summary>Puts a small teal PNG as the device's newest picture, &lt;storage&gt;/Pictures/fileName; returns its bytes.</summary>
    public byte[] AddPicture(string fileName, int width, int height)
    {
        using var bitmap = new SKBitmap(width, height);
        bitmap.Erase(SKColors.Teal);
        byte[] png = bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray();
        Directory.CreateDirectory(Path.Combine(Storage, "Pictures"));
        File.WriteAllBytes(Path.Combine(Storage, "Pictures", fileName), png);
        return png;
    }

    public void Dispose()
    {
        Server.Dispose();
        try { Directory.Delete(Storage, true); } catch (IOException) { }
    }
}
