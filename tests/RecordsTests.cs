using System.Linq;
using LormeLin.Modules.ARCADRE;
using LormeLin.Modules.ARCAMS;
using Xamarin.Forms;
using Xunit;

/// <summary>The record offices: AR-CADRE OFFICER for officers (IC70101 has records, IC70102 none) and RECORD BRANCH
/// for the others (15570101 has records, 15570102 none).</summary>
public class RecordsTests
{
    // J18: posting and promotion of an AR cadre officer, values from the data, an empty one shown "NA".
    [Fact]
    public void OfficerSeesPostingAndPromotion()
    {
        using var d = new AppDriver();
        int seen = Enter(d, "IC70101", 3);
        Assert.IsType<ARCADREMain>(d.Current);

        d.TapTile("stackGrid1");
        Assert.IsType<LormeLin.Modules.ARCADRE.Posting>(d.Current);
        Assert.Equal(new[] { "Test User IC70101", "IC70101", "Lt Col", "HQ DGAR", "9 AR", "2025-08-01", "NA" },
            Read(d, "lblName", "lblARNo", "lblRank", "lblPresent", "lblPostedTo", "lblDtOfRpt", "lblRemarks"));
        Back(d);

        d.TapTile("stackGrid2");
        Assert.IsType<LormeLin.Modules.ARCADRE.Promotion>(d.Current);
        Assert.Equal(new[] { "HQ DGAR", "Colonel", "2025-01-01", "MS Branch letter 12/2024" },
            Read(d, "lblPresent", "lblPromotedTo", "lblDtOfPro", "lblAuthority"));
        Assert.Equal(seen, d.Dialogs.Count);
    }

    // J18: the CR options sub-menu opens, shows CR due, observation, gap and receipt, and closes with Back.
    [Fact]
    public void OfficerSeesCrOptions()
    {
        using var d = new AppDriver();
        int seen = Enter(d, "IC70101", 3);
        d.TapTile("stackGrid3");
        Assert.True(d.Find<View>("stackChoiceCR").IsVisible);
        Assert.False(d.Find<View>("stackChoice").IsVisible);

        d.TapTile("stackGridCR1");
        Assert.Equal(new[] { "Annual CR", "2024-06-01 to 2025-05-31", "2025-06-30" }, Read(d, "lblTypeOfCr", "lblDuration", "lblDueDate"));
        Back(d);
        d.TapTile("stackGridCR2");
        Assert.Equal(new[] { "Annual CR", "2023-06-01 to 2024-05-31", "2024-07-15", "NA" },
            Read(d, "lblTypeofCr", "lblDuration", "lblDate", "lblObservation"));
        Back(d);
        d.TapTile("stackGridCR3");
        Assert.Equal(new[] { "2021-01-01 - 2021-05-31", "5 months" }, Read(d, "lblFrmTo", "lblGap"));
        Back(d);
        d.TapTile("stackGridCR4");
        Assert.Equal("Your Annual CR for 2023-24 was received by MS Branch on 2024-07-15", Read(d, "lblMessage")[0]);
        Back(d);
        Assert.Equal(seen, d.Dialogs.Count);

        d.Click(d.Find<StackLayout>("stackBack").Children[0]);
        Assert.False(d.Find<View>("stackChoiceCR").IsVisible);
        Assert.True(d.Find<View>("stackChoice").IsVisible);
    }

    // J18: an officer without records gets "No Record" and is back on the menu.
    [Fact]
    public void OfficerWithoutRecordsGetsNoRecord()
    {
        using var d = new AppDriver();
        int seen = Enter(d, "IC70102", 3);
        d.TapTile("stackGrid1");
        Assert.Equal("No Record", d.LastDialog.Title);
        Assert.IsType<ARCADREMain>(d.Current);
        d.TapTile("stackGrid3");
        d.TapTile("stackGridCR1");
        Assert.Equal(new[] { "No Record", "No Record" }, d.Dialogs.Skip(seen).Select(x => x.Title));
        Assert.IsType<ARCADREMain>(d.Current);
    }

    // J19: posting profile, MACP/ACP, promotion, PTO and leave lists, dates shown dd-MM-yyyy, empty ones "NA".
    [Fact]
    public void OtherRanksSeeServiceLists()
    {
        using var d = new AppDriver();
        int seen = Enter(d, "15570101", 1);
        Assert.IsType<ARCAMSMain>(d.Current);

        d.TapTile("stackGrid1");
        Assert.Equal(new[] { "5 AR|01-03-2015|28-02-2018|Field|NA", "HQ 21 Sector AR|15-03-2018|NA|Peace|Present unit" }, Rows(d));
        Back(d);
        d.TapTile("stackGrid2");
        Assert.Equal(new[] { "MACP-I|01-07-2018|PTO 45/2018|NA" }, Rows(d));
        Back(d);
        d.TapTile("stackGrid3");
        Assert.Equal(new[] { "Naik|01-04-2012|PTO 12/2012|NA", "Havildar|13-10-2019|PTO 88/2019|Substantive" }, Rows(d));
        Back(d);
        d.TapTile("stackGrid4");
        Assert.Equal(new[] { "1|Posted to HQ 21 Sector AR|PTO 30/2018|20-03-2018" }, Rows(d));
        Back(d);
        d.TapTile("stackGrid5");
        Assert.Equal(new[] { "Annual Leave|01-04-2024|30-05-2024|60" }, Rows(d));
        Assert.Equal(seen, d.Dialogs.Count);
    }

    // J19: the Service Record tile gives the sheet-roll PDF to view, then to download.
    [Fact]
    public void OtherRanksGetServiceRecordPdf()
    {
        using var d = new AppDriver();
        Enter(d, "15570101", 1);
        d.TapTile("stackGrid6");
        string pdf = d.AnswerPdfSheet("PDF: What would you like to do?", "View", "sheetroll.pdf");
        Assert.Single(d.OpenedFiles);
        Assert.Contains("Regimental No: 15570101", pdf);
        Assert.Contains("HQ 21 Sector AR, 2018-03-15, , Peace, Present unit", pdf);

        d.TapTile("stackGrid6");
        d.AnswerPdfSheet("PDF: What would you like to do?", "Download", "sheetroll.pdf");

        // A success reply whose pdfstring is not Base64 gets the error alert.
        Device.BeginInvokeOnMainThread(() => LormeLin.App.ActiveMainLayoutARCMAIN.OnDataReceived(
            "{\"r_code\":\"0\",\"eventTyp\":\"ARCAMSSERVICE\",\"pdfstring\":\"File not found.\"}"));
        d.Pump();
        d.Alert("Error", "Some Unexpected error occured. Please try again");
    }

    // J19: without records a list page says "No Data" and goes back; the service record answers "Error".
    [Fact]
    public void OtherRanksWithoutRecordsGetNoData()
    {
        using var d = new AppDriver();
        Enter(d, "15570102", 1);
        d.TapTile("stackGrid5");
        Assert.Equal("No Data", d.LastDialog.Title);
        Assert.IsType<ARCAMSMain>(d.Current);
        d.TapTile("stackGrid6");
        Assert.Equal("Error", d.LastDialog.Title);
        Assert.Empty(d.OpenedFiles);
    }

    /// <summary>Signs in and taps the dashboard's AR-CADRE OFFICER (officers) or RECORD BRANCH tile; returns the
    /// number of dialogs seen so far.</summary>
    static int Enter(AppDriver d, string icno, int type)
    {
        TestAccounts.SignInToDashboard(d, icno, type);
        d.TapTile(type == 3 ? "stackGridC9" : "stackGrid5");
        return d.Dialogs.Count;
    }

    /// <summary>The navigation bar's back arrow.</summary>
    static void Back(AppDriver d)
    {
        HeadlessForms.Platform.Run(() => d.Current.Navigation.PopAsync());
        d.Pump();
    }

    static string[] Read(AppDriver d, params string[] names) =>
        names.Select(n => d.Find<object>(n) is Label l ? l.Text : d.Find<InputView>(n).Text).ToArray();

    /// <summary>The list's rows, each the values beside its captions joined by "|".</summary>
    static string[] Rows(AppDriver d) =>
        d.Cells("infoDList").Select(c => string.Join("|", AppDriver.Texts(c).Where((_, i) => i % 2 == 1))).ToArray();
}
