using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HeadlessForms;
using LormeLin;
using LormeLin.Modules.ARCADRE;
using LormeLin.Modules.ARCAMS;
using LormeLin.Modules.ARGIS;
using LormeLin.Modules.CPBO;
using LormeLin.Modules.GRIEVANCEDG;
using LormeLin.Modules.INFO_D;
using LormeLin.Modules.SYVOLIN;
using LormeLin.Modules.UPAO;
using LormeLin.Modules.VIGILANCE;
using LormeLin.Pages;
using Xamarin.Forms;
using Xunit;

public class DashboardTests
{
    /// <summary>What each tile and side-menu entry opens, by the title the user reads.</summary>
    static readonly Dictionary<string, Type> Opens = new Dictionary<string, Type>
    {
        ["INFO/NOTICE DISSEMINATOR"] = typeof(INFODMain),
        ["INFO/NOTICE DISS. (OTHERS)"] = typeof(InfoDOthers),
        ["ARGIS"] = typeof(ARGISMain),
        ["SYVOLIN"] = typeof(SYVOLINMain),
        ["CPBO"] = typeof(CPBOMain),
        ["UPAO"] = typeof(UPAOMain),
        ["AR-CADRE OFFICER"] = typeof(ARCADREMain),
        ["RECORD BRANCH"] = typeof(ARCAMSMain),
        ["NORMAL GRIEVANCE"] = typeof(ListOfGrievance),
        ["VIGILANCE GRIEVANCE"] = typeof(ListGrievanceVigilance),
        ["DG GRIEVANCE"] = typeof(ListGrievanceDG),
        ["CHANGE PASSWORD"] = typeof(ChangePassword),
        ["FAQs"] = typeof(MainCustomDashboard),
    };

    // J10: tiles and side menu by user type, FAQs and user manual saved, share, links, log out.
    [Fact]
    public void DashboardOpensSectionsDocumentsAndLogsOut()
    {
        using var d = new AppDriver();
        TestAccounts.SignInToDashboard(d, "DB30001", 3);
        Assert.DoesNotContain(d.Dialogs, x => x.Title == "UPDATE AVAILABLE");
        string[] officerTiles = { "INFO/NOTICE DISSEMINATOR", "ARGIS", "SYVOLIN", "CPBO", "UPAO", "AR-CADRE OFFICER",
            "NORMAL GRIEVANCE", "VIGILANCE GRIEVANCE", "DG GRIEVANCE", "CHANGE PASSWORD" };
        Assert.Equal(officerTiles, Tiles(d));
        foreach (var title in officerTiles) Opened(d, () => d.Tap(Tile(d, title)), Opens[title]);
        var menu = Menu(d);
        Assert.Contains("INFO/NOTICE DISS. (OTHERS)", menu);
        Assert.DoesNotContain("RECORD BRANCH", menu);
        foreach (var title in menu.Where(Opens.ContainsKey)) Opened(d, () => Choose(d, title), Opens[title]);

        // The FAQs label and the user manual entry: "FILE IS READY" -> Download -> saved under GALVAVEL/Documents.
        d.Tap(d.Find<StackLayout>("stackChoice").Children.OfType<Label>().Single(l => l.Text == "FAQs"));
        d.AnswerPdfSheet("FILE IS READY", "Download", "FAQs.pdf");
        Choose(d, "USER MANUAL");
        Assert.IsType<MainCustomDashboard>(d.Current);
        d.AnswerPdfSheet("FILE IS READY", "Download", "User Manual.pdf");

        var said = new StringWriter();
        var console = Console.Out;
        Console.SetOut(said);
        try { Choose(d, "SHARE APP LINK"); } finally { Console.SetOut(console); }
        Assert.Contains("Link of AR QUARENEX App: https://play.google.com/store/apps/details?id=com.example.mobileapp", said.ToString());
        foreach (var link in new[] { "AR-WEBSITE", "AR-TWITTER", "AR-FACEBOOK", "ARPS", "BHAVISHYA PORTAL", "NPS" }) Choose(d, link);
        Assert.Equal(6, d.OpenedUris.Count);
        Assert.Equal("https://bhavishya.nic.in/Index.aspx", d.OpenedUris[4].ToString());

        Choose(d, "LOGOUT");
        Assert.Equal("Are you sure?", d.LastDialog.Message);
        d.Answer(true);
        Assert.IsType<Login>(d.Current);

        // Others (JCO/OR): RECORD BRANCH in place of AR-CADRE OFFICER, in the grid and the menu.
        TestAccounts.SignInToDashboard(d, "DB10001", 1);
        var otherTiles = officerTiles.Select(t => t == "AR-CADRE OFFICER" ? "RECORD BRANCH" : t).ToArray();
        Assert.Equal(otherTiles, Tiles(d));
        Opened(d, () => d.Tap(Tile(d, "RECORD BRANCH")), typeof(ARCAMSMain));
        Assert.DoesNotContain("AR-CADRE OFFICER", Menu(d));
        Opened(d, () => Choose(d, "RECORD BRANCH"), typeof(ARCAMSMain));
    }

    // GET_VERSION: a newer version in the data brings a notice that does not block; the document dashboard shows the
    // user's own grid; back asks before closing the app.
    [Fact]
    public void DashboardVersionUnitGridAndClose()
    {
        using var d = new AppDriver();
        TestAccounts.SignInToDashboard(d, "DB30001", 3);
        lock (d.Server.Store.Lock) d.Server.Store.Data["version"] = "2.2";
        Opened(d, () => d.Tap(Tile(d, "UPAO")), typeof(UPAOMain), answer: false);
        d.PressHardwareBack(); // UPAO's back builds a new dashboard, which asks GET_VERSION again
        Assert.Equal("Please update your app !!", d.LastDialog.Message);
        d.Answer(true);
        Assert.IsType<MainCustomDashboard>(d.Current);
        Assert.False(d.Killed);
        lock (d.Server.Store.Lock) d.Server.Store.Data["version"] = "2.1";

        // An ex-serviceman gets GridNormal on the user manual's dashboard too.
        Choose(d, "LOGOUT");
        d.Answer(true);
        TestAccounts.SignInToDashboard(d, "DB20001", 2);
        Choose(d, "USER MANUAL");
        Assert.Equal("FILE IS READY", d.LastDialog.Title);
        d.Answer(false);
        Assert.Contains("RECORD BRANCH", Tiles(d));
        Assert.DoesNotContain("AR-CADRE OFFICER", Tiles(d));

        d.PressHardwareBack();
        Assert.Equal("CLOSE THE APP", d.LastDialog.Title);
        d.Answer("NO");
        Assert.False(d.Killed);
        d.PressHardwareBack();
        d.Answer("YES");
        Assert.True(d.Killed);
    }

    /// <summary>The titles of the tiles the user sees on the dashboard at the front.</summary>
    static string[] Tiles(AppDriver d) =>
        new[] { "GridAR", "GridNormal" }.Select(d.Find<Grid>).Where(g => g.IsVisible)
            .SelectMany(g => g.Children).Select(t => AppDriver.Texts(t).Last()).ToArray();

    static View Tile(AppDriver d, string title) =>
        new[] { "GridAR", "GridNormal" }.Select(d.Find<Grid>).Single(g => g.IsVisible)
            .Children.Cast<StackLayout>().Single(t => AppDriver.Texts(t).Contains(title)).Children[0];

    static string[] Menu(AppDriver d) => d.MenuItems.Select(i => i.Title).ToArray();

    /// <summary>Taps the side-menu entry with this title.</summary>
    static void Choose(AppDriver d, string title) => d.ChooseMenuItem(i => i.Title == title);

    /// <summary>Does the action and checks the page came to the front; then back to a dashboard with the hardware
    /// back button (the modules' own back), the module's own alerts dismissed.</summary>
    static void Opened(AppDriver d, Action act, Type page, bool answer = true)
    {
        var shown = new List<Page>();
        Action<Page> seen = shown.Add;
        Platform.PageShown += seen;
        try { act(); } finally { Platform.PageShown -= seen; }
        Assert.Contains(page, shown.Select(p => p.GetType()));
        if (!answer) return;
        Dismiss(d);
        if (!(d.Current is MainCustomDashboard)) d.PressHardwareBack();
        Dismiss(d);
        Assert.IsType<MainCustomDashboard>(d.Current);
    }

    static void Dismiss(AppDriver d)
    {
        while (d.Dialogs.Any(x => !x.Answered)) d.Answer(false);
    }
}
