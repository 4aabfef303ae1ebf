/*
 * Drives the normal grievance page, opened from the stackGrid6 tile, through AppDriver with a
 * fresh driver per test. One test files a grievance on NewGrievance: it passes the form's checks
 * in their order, fails once against an unreachable server and then succeeds, and checks the list
 * row, the progress panel and the stored image on the attachment page. The other uses grievances
 * already held for NG1002 to check the rating panel, its checks, a failed and then a recorded
 * rating, and the alert shown for a grievance without images.
 */
using System.IO;
using System.Linq;
using System.Threading;
using LormeLin.Pages;
using Xamarin.Forms;
using Xunit;

/// <summary>J11: normal grievances, from the dashboard tile.</summary>
public class GrievanceTests
{
    static bool Shown(string name, AppDriver d) => d.Find<StackLayout>(name).IsVisible;

    // J11: an empty list, the checks of the new-grievance form, filing with a company and a photo, the new row,
    // its progress (refresh, back to the list) and its stored image.
    [Fact]
    public void FileGrievanceWithPhotoSeeItListedAndViewAttachment()
    {
        using var d = new AppDriver();
        TestAccounts.SignInAndOpenTile<ListOfGrievance>(d, "NG1001", "stackGrid6");
        // An empty list shows one placeholder cell whose attachment button is hidden.
        var empty = d.Cells("listGrievances").Single();
        Assert.Equal(new[] { "No Grievance Found", "You have not submitted any grievance yet !!" }, AppDriver.Texts(empty));
        Assert.False(AppDriver.Descendants<Button>(empty).Single().IsVisible);
        d.TapRow("listGrievances", 0);
        Assert.False(Shown("panlistProgress", d));

        d.Click("btnaddnewgrievance");
        Assert.IsType<NewGrievance>(d.Current);
        Assert.Equal(new[] { "Welfare", "Posting", "Promotion/MACP", "Pay and Allce", "Misc.", "Mobile App Issue" },
            d.Find<Picker>("pickerTypeOfComplaint").Items);
        // The save checks run in order: complaint type, then details, then company, with one alert
        // for each missing value.
        d.Click("btnsavegrievance");
        Assert.Equal("Please select a complaint type", d.LastDialog.Message);
        d.Answer(true);
        d.Pick("pickerTypeOfComplaint", "Welfare");
        d.Click("btnsavegrievance");
        Assert.Equal("Please Enter Grievance", d.LastDialog.Message);
        d.Answer(true);
        d.Type("txtdetails", "Quarter allotment pending since March.");
        d.Click("btnsavegrievance");
        Assert.Equal("Please select your Company (COY).", d.LastDialog.Message);
        d.Answer(true);
        d.Pick("pickerCoy", "B COY");

        byte[] png = d.AddPicture("quarter.png", 6, 4);
        d.Click("btnsavegrievance1");
        // The alert counts the attached images.
        Assert.Equal("You have successfully attached 1 image.", d.LastDialog.Message);
        d.Answer(true);
        // The disposed server leaves RestUrl pointing where nothing listens. The submit fails, and
        // the page stays on NewGrievance with its values kept, so a second submit after RestUrl is
        // restored resends them.
        using (var gone = AppService.Server.Start()) LormeLin.App.RestUrl = gone.Url;   // the server can't be reached
        d.Click("btnsavegrievance");
        d.Alert("ERROR");
        Assert.IsType<NewGrievance>(d.Current);
        LormeLin.App.RestUrl = d.Server.Url;
        d.Click("btnsavegrievance");
        d.Alert("SUCCESS");

        Assert.IsType<ListOfGrievance>(d.Current);
        var row = d.Cells("listGrievances").Single();
        var texts = AppDriver.Texts(row);
        Assert.StartsWith("ID : ", texts[0]);
        // Skip(2) drops the ID and date texts, whose values vary.
        Assert.Equal(new[] { "TYPE : Welfare", "Quarter allotment pending since March.", "WELFARE CELL", "PENDING" }, texts.Skip(2));
        Assert.Equal(Color.Green, AppDriver.Descendants<Label>(row).Single(l => l.Text == "PENDING").TextColor);

        d.TapRow("listGrievances", 0);
        Assert.True(Shown("panlistProgress", d));
        Assert.False(Shown("panNewRating", d));
        Assert.Equal("Back To List", d.Find<Button>("btnaddnewgrievance").Text);
        d.Click("btnrefresh");
        var progress = d.Cells("listProgress").Single();
        // Refresh loads the single progress entry, which names the cell the grievance went to.
        Assert.Equal("Grievance received and forwarded to WELFARE CELL", AppDriver.Texts(progress)[1]);
        Assert.True(Shown("panlistProgress", d));
        d.Click("btnaddnewgrievance");
        Assert.True(Shown("panListViewInner", d));
        Assert.Equal("Add New", d.Find<Button>("btnaddnewgrievance").Text);

        // The row's only button opens the attachment page. The image stream read back must equal
        // the PNG bytes picked earlier.
        d.Click(AppDriver.Descendants<Button>(d.Cells("listGrievances").Single()).Single());
        Assert.IsType<GrievanceAttachment>(d.Current);
        var source = Assert.IsType<StreamImageSource>(d.Find<Image>("xfImage").Source);
        using var shown = new MemoryStream();
        source.Stream(CancellationToken.None).Result.CopyTo(shown);
        Assert.Equal(png, shown.ToArray());
    }

    // J11: answered grievances from the administration; category 9 can't be rated; a rating needs an answer, is
    // stored, and the list reloads; a grievance without images has "No attachments".
    [Fact]
    public void RateRepliedGrievance()
    {
        using var d = new AppDriver();
        TestAccounts.SignInAndOpenTile<ListOfGrievance>(d, "NG1002", "stackGrid6");
        var rows = d.Cells("listGrievances");
        // The held grievances come newest first, and the replied one is shown in red.
        Assert.Equal(new[] { "ID : 7002", "ID : 7001" }, rows.Select(r => AppDriver.Texts(r)[0]));
        Assert.Equal(Color.Red, AppDriver.Descendants<Label>(rows[1]).Single(l => l.Text == "REPLIED").TextColor);

        d.TapRow("listGrievances", 0);
        Assert.True(Shown("panlistProgress", d));
        // A grievance that has not been replied to shows its progress without the rating panel.
        Assert.False(Shown("panNewRating", d));
        d.Click("btnaddnewgrievance");

        d.TapRow("listGrievances", 1);
        Assert.True(Shown("panNewRating", d));
        Assert.Equal("Posting order issued on 28 Feb 2024.", d.RowTexts("listProgress", 1)[1]);
        d.Click("btnaddrating");
        // A rating with no choice made gives RESPONSE MISSING. Tapping img1 makes a choice.
        d.Alert("RESPONSE MISSING");
        d.Tap("img1");
        using (var gone = AppService.Server.Start()) LormeLin.App.RestUrl = gone.Url;   // the server can't be reached
        d.Click("btnaddrating");
        // A failed send must not leave the progress overlay showing.
        Assert.False(Shown("ForProgress", d));
        LormeLin.App.RestUrl = d.Server.Url;
        d.Click("btnaddrating");
        d.Alert("ALERT", "Thank you, your response is recorded.");
        // A recorded rating returns to the list with the progress panel closed.
        Assert.True(Shown("panListViewInner", d));
        Assert.False(Shown("panlistProgress", d));

        d.TapRow("listGrievances", 1);
        Assert.True(Shown("panlistProgress", d));
        // Once rated, the grievance no longer shows the rating panel.
        Assert.False(Shown("panNewRating", d));
        d.Click("btnaddnewgrievance");

        d.Click(AppDriver.Descendants<Button>(d.Cells("listGrievances")[1]).Single());
        Assert.IsType<GrievanceAttachment>(d.Current);
        // A grievance without images gives the alert, and the app goes back to the list.
        d.Alert("Attachment", "No attachments");
        Assert.IsType<ListOfGrievance>(d.Current);
    }
}
