/*
 * Drives the DG and vigilance grievance pages from a JCO/OR dashboard through AppDriver, with a
 * fresh driver and server in each test that is disposed at its end. Grievances are filed either
 * through the form (notice, checks, photo, submit) or straight to the backend with File, and the
 * tests then read list rows, progress rows, status colours and the server's stored records.
 * ListAndRefresh and Progress hold the steps shared by both kinds, and the Fact methods pass in
 * the tile, event type, account, date prefix and authority that differ. The server store is
 * changed only under Store.Lock.
 */
using System.Collections.Generic;
using System.Linq;
using LormeLin.Modules.GRIEVANCEDG;
using LormeLin.Pages;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

/// <summary>J12 DG grievances and J13 vigilance grievances: filed, listed and followed on their pages, reached from the
/// dashboard tiles of a JCO/OR.</summary>
public class DgVigilanceTests
{
    /// <summary>
    /// Names of the GridNormal tile layouts that TestAccounts and TapTile find by StyleId.
    /// </summary>
    const string DgTile = "stackGrid8", VigilanceTile = "stackGrid20";

    /// <summary>
    /// Finds the one label styled "lbl_status" anywhere under the i-th cell of the named list and
    /// returns its colour: green for an open grievance, red once it is closed.
    /// </summary>
    static Color StatusColor(AppDriver d, string list, int i) =>
        AppDriver.Descendants<Label>(d.Cells(list)[i]).Single(l => l.StyleId == "lbl_status").TextColor;

    /// <summary>Files a grievance for icno through the backend, as the form sends it (no photo).</summary>
    static void File(AppDriver d, string icno, string eventTyp, string details, int complaintId = 10)
    {
        // The uid comes from the store's user with this icno, so that account must already be
        // signed in or registered. An empty attach object sends no photo.
        var q = new JObject
        {
            ["srvcID"] = "F100", ["eventTyp"] = eventTyp, ["details"] = details, ["complaintId"] = complaintId,
            ["uid"] = d.Server.Store.FindUser(icno).Uid, ["regtlno"] = icno, ["attach"] = new JObject(), ["type"] = "3"
        };
        // A reply r_code other than "0" fails the test before the page is touched.
        Assert.Equal("0", (string)JObject.Parse(d.PostToServer(q))["r_code"]);
    }

    /// <summary>Answers the notice of the form just opened by "Add New" and checks its question.</summary>
    static void AnswerNotice(AppDriver d, string question, string answer)
    {
        // Add New opens the notice overlay "ForAlert" with its question in "alertLblQ". The answer
        // is clicked by its button text.
        d.Click("btnaddnewgrievance");
        Assert.Equal(question, d.Find<Label>("alertLblQ").Text);
        Assert.True(d.Find<View>("ForAlert").IsVisible);
        d.Click(d.ByText<Button>(answer));
    }

    // J12 file: the notice (No leads to the dashboard, Yes to the form), content missing, type, photo, submit, list.
    [Fact]
    public void FileDgGrievanceWithPhoto()
    {
        using var d = new AppDriver();
        TestAccounts.SignInToDashboard(d, "DG0101", 1);
        d.TapTile(DgTile);
        AnswerNotice(d, "Do you agree that you have used the Normal Grievance?", "No");
        Assert.IsType<MainCustomDashboard>(d.Current);

        d.TapTile(DgTile);
        AnswerNotice(d, "Do you agree that you have used the Normal Grievance?", "Yes");
        // Yes hides the overlay and leaves the form on the same page.
        Assert.False(d.Find<View>("ForAlert").IsVisible);
        d.Click("btnsavegrievance");
        Assert.Equal("Please Enter Grievance", d.LastDialog.Message);
        d.Answer(true);

        d.Pick("pickerTypeOfComplaint", "Suggestion");
        d.Type("txtdetails", "Canteen hours at the depot");
        // AddPicture returns the bytes of the 8 by 8 PNG it puts in the picker. btnsavegrievance1
        // attaches it and btnsavegrievance then submits.
        byte[] png = d.AddPicture("IMG_7.png", 8, 8);
        d.Click("btnsavegrievance1");
        d.Click("btnsavegrievance");
        d.Alert("Success");

        Assert.IsType<ListGrievanceDG>(d.Current);
        // The DATE text changes from run to run, so it is left out. The ID is 1 because this is
        // the only grievance in the store.
        Assert.Equal(new[] { "ID : 1", "TYPE : Suggestion", "Canteen hours at the depot", "DG", "OPEN" },
            d.RowTexts("listGrievances", 0).Where(t => !t.StartsWith("DATE")));
        var stored = d.Server.Store.DgGrievances.Single();
        // The stored attachment keeps the file name and extension apart, and its bytes must match
        // the picked image exactly.
        Assert.Equal(("IMG_7", "png"), (stored.Attachments.Single().Name, stored.Attachments.Single().Extension));
        Assert.Equal(png, stored.Attachments.Single().Bytes);
    }

    // J13 file: the confidentiality notice (No leads to the dashboard), content missing, photo, submit, dashboard.
    [Fact]
    public void FileVigilanceGrievanceWithPhoto()
    {
        using var d = new AppDriver();
        TestAccounts.SignInToDashboard(d, "VG0101", 1);
        d.TapTile(VigilanceTile);
        AnswerNotice(d, "Do you agree to continue with VIGILANCE GRIEVANCE?", "No");
        Assert.IsType<MainCustomDashboard>(d.Current);

        d.TapTile(VigilanceTile);
        AnswerNotice(d, "Do you agree to continue with VIGILANCE GRIEVANCE?", "Yes");
        d.Click("btnsavegrievance");
        d.Alert("CONTENT MISSING", "Please Enter Grievance");

        d.Type("txtdetails", "Stores issued against a false demand");
        byte[] png = d.AddPicture("IMG_7.png", 8, 8);
        d.Click("btnsavegrievance1");
        d.Click("btnsavegrievance");
        d.Alert("Success");
        // After a vigilance grievance the app returns to the dashboard, where a DG grievance lands
        // on its list.
        Assert.IsType<MainCustomDashboard>(d.Current);

        var stored = d.Server.Store.VigilanceGrievances.Single();
        Assert.Equal(("Stores issued against a false demand", "VG0101"), (stored.Details, stored.Icno));
        Assert.Equal(png, stored.Attachments.Single().Bytes);
    }

    [Fact]
    public void ListDgGrievances() => ListAndRefresh(DgTile, "NEW_GRIEVANCES_DG", "DG0201", "TYPE : Ideas", "DG");

    [Fact]
    public void ListVigilanceGrievances() =>
        ListAndRefresh(VigilanceTile, "NEW_GRIEVANCES_VIGILANCE", "VG0201", "TYPE : VIGILANCE GRIEVANCE", "VIGILANCE BRANCH");

    // J12/J13 list: none yet (the placeholder row can be tapped), then the user's own grievances, newest first, on refresh.
    static void ListAndRefresh(string tile, string eventTyp, string icno, string type, string authority)
    {
        using var d = new AppDriver();
        TestAccounts.SignInToDashboard(d, icno, 1);
        // A second account, whose icno has "9" appended, files a grievance that must never show in
        // the first user's list.
        TestAccounts.Register(d, icno + "9", 1, "97" + icno.Substring(2) + "0000");
        d.TapTile(tile);
        // With no grievances the list holds one placeholder row. Its blank texts are dropped
        // before comparing.
        Assert.Equal(new[] { "No Grievance Found", "You have not submitted any grievance yet !!" }, d.RowTexts("listGrievances", 0).Where(t => t != ""));
        d.TapRow("listGrievances", 0);
        // Tapping the placeholder opens no progress panel.
        Assert.False(d.Find<View>("panlistProgress").IsVisible);

        // The store numbers grievances in filing order, so these get IDs 1, 2 (the other user's)
        // and 3.
        File(d, icno, eventTyp, "Leave not credited", 11);
        File(d, icno + "9", eventTyp, "Someone else's grievance");
        File(d, icno, eventTyp, "Quarter allotment delayed", 12);
        d.Click("btnrefresh");
        var cells = d.Cells("listGrievances");
        // Only 2 of the 3 rows show, because the other user's grievance is left out.
        Assert.Equal(2, cells.Count);
        string today = System.DateTime.Now.ToString("yyyy-MM-dd");
        // Newest first, so ID 3 leads. The date text is cut to 22 characters: "DATE/TIME : " is
        // 12, plus 10 for yyyy-MM-dd, which drops the time.
        Assert.Equal(new[] { "ID : 3", "DATE/TIME : " + today, type, "Quarter allotment delayed", authority, "OPEN" },
            d.RowTexts("listGrievances", 0).Select(t => t.StartsWith("DATE") ? t.Substring(0, 22) : t));
        Assert.Equal("Leave not credited", d.RowTexts("listGrievances", 1)[3]);
        // The older row is still open and so green.
        Assert.Equal(Color.Green, StatusColor(d, "listGrievances", 1));
    }

    [Fact]
    public void DgGrievanceProgress() =>
        Progress(DgTile, "NEW_GRIEVANCES_DG", "DG0301", d => d.Server.Store.DgGrievances, "DATE/TIME : ", "DG");

    [Fact]
    public void VigilanceGrievanceProgress() =>
        Progress(VigilanceTile, "NEW_GRIEVANCES_VIGILANCE", "VG0301", d => d.Server.Store.VigilanceGrievances, "DATE / TIME : ", "VIGILANCE BRANCH");

    // J12/J13 progress: a tap shows the grievance's progress; when its authority closes it, Refresh shows that; back to
    // the list, which shows it closed.
    static void Progress(string tile, string eventTyp, string icno, System.Func<AppDriver, List<AppService.DgGrievance>> store, string datePrefix, string authority)
    {
        using var d = new AppDriver();
        TestAccounts.SignInToDashboard(d, icno, 1);
        // Filing before the tile is tapped means the list holds exactly one row when it first
        // loads.
        File(d, icno, eventTyp, "Pension papers pending");
        d.TapTile(tile);
        d.TapRow("listGrievances", 0);
        // The progress panel replaces the list. Its header carries the ID and details, and the Add
        // New button turns into Back To List.
        Assert.False(d.Find<View>("panListViewInner").IsVisible);
        Assert.Equal("Grievance Progress (ID : 1-Pension papers pending)", d.Find<Label>("lblprogressheader").Text);
        Assert.Equal("Back To List", d.Find<Button>("btnaddnewgrievance").Text);
        string today = System.DateTime.Now.ToString("yyyy-MM-dd");
        Assert.Equal(new[] { datePrefix + today, "Grievance received", authority, "OPEN" },
            d.RowTexts("listProgress", 0).Select(t => t.StartsWith(datePrefix) ? t.Substring(0, datePrefix.Length + 10) : t));

        // Adds a progress entry as the authority closing the grievance. The page shows the status
        // "Closed" in upper case.
        lock (d.Server.Store.Lock)
            store(d).Single().Progress.Add(new AppService.DgProgress { Authority = authority, Date = System.DateTime.Now, Remarks = "Papers sent to the record office", Status = "Closed" });
        d.Click("btnrefresh");
        // Skip(1) drops the row's date.
        Assert.Equal(new[] { "Papers sent to the record office", authority, "CLOSED" }, d.RowTexts("listProgress", 1).Skip(1));
        Assert.Equal(Color.Red, StatusColor(d, "listProgress", 1));

        // The same button now leads back, and the list reloads with the grievance closed and red.
        d.Click("btnaddnewgrievance");
        Assert.True(d.Find<View>("panListViewInner").IsVisible);
        Assert.False(d.Find<View>("panlistProgress").IsVisible);
        Assert.Equal("Add New", d.Find<Button>("btnaddnewgrievance").Text);
        Assert.Equal("CLOSED", d.RowTexts("listGrievances", 0).Last());
        Assert.Equal(Color.Red, StatusColor(d, "listGrievances", 0));
    }
}
