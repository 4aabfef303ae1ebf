using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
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

    // The user's touches go through the phone's touch screen (stubs/Forms), the same one the host reads its lines into.
    public Page Current => Touchscreen.Current;
    public T Find<T>(string name) where T : class => Touchscreen.Find<T>(name);
    public void Type(string name, string text) => Touchscreen.Type(name, text);
    public void Click(string name) => Touchscreen.Click(name);
    public void Click(View button) => Touchscreen.Click(button);
    public void Tap(string name) => Touchscreen.Tap(name);
    public void Tap(View view) => Touchscreen.Tap(view);
    public void TapTile(string name) => Touchscreen.TapTile(name);
    public T ByText<T>(string text, Element within = null) where T : View => Touchscreen.ByText<T>(text, within);
    public static IEnumerable<T> Descendants<T>(Element root) where T : Element => Touchscreen.Descendants<T>(root);
    public void PressHardwareBack() => Touchscreen.PressHardwareBack();
    public void Pick(string name, string item) => Touchscreen.Pick(name, item);
    public void Pump() => Touchscreen.Settle();
    public void Answer(bool accept) => Touchscreen.Answer(accept);
    public void Answer(string button) => Touchscreen.Answer(button);
    public List<Cell> Cells(string listName) => Touchscreen.Cells(Find<ListView>(listName));
    public void TapRow(string listName, int index) => Touchscreen.TapRow(listName, index);
    public static string[] Texts(Element root) => Touchscreen.Texts(root);

    /// <summary>The entries of the dashboard's side menu.</summary>
    public List<DashboardMenuItem> MenuItems => Find<ListView>("MenuItemsListView").ItemsSource.Cast<DashboardMenuItem>().ToList();

    /// <summary>Taps the first side-menu entry that matches.</summary>
    public void ChooseMenuItem(Predicate<DashboardMenuItem> match) => Touchscreen.ChooseMenuItem(MenuItems.Find(match).Title);

    public IReadOnlyList<Dialog> Dialogs => Platform.Dialogs;
    public Dialog LastDialog => Platform.Dialogs.LastOrDefault();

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

    public IList<Uri> OpenedUris => Platform.OpenedUris;
    public IList<string> OpenedFiles => Startup.OpenedFiles;

    /// <summary>The texts of the list's row at index.</summary>
    public string[] RowTexts(string listName, int index) => Texts(Cells(listName)[index]);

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
