using System.IO;
using System.Linq;
using System.Threading;
using LormeLin.Pages;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;

/// <summary>J11: normal grievances, from the dashboard tile.</summary>
public class GrievanceTests
{
    static void OpenGrievances(AppDriver d, string icno)
    {
        TestAccounts.SignInToDashboard(d, icno, 1);
        d.Tap(d.Find<StackLayout>("stackGrid6").Children[0]);
        Assert.IsType<ListOfGrievance>(d.Current);
    }

    static T[] InRow<T>(Element e) where T : Element =>
        new[] { e as T }.Where(x => x != null)
            .Concat(((IElementController)e).LogicalChildren.SelectMany(InRow<T>)).ToArray();

    static bool Shown(string name, AppDriver d) => d.Find<StackLayout>(name).IsVisible;

    // J11: an empty list, the checks of the new-grievance form, filing with a company and a photo, the new row,
    // its progress (refresh, back to the list) and its stored image.
    [Fact]
    public void FileGrievanceWithPhotoSeeItListedAndViewAttachment()
    {
        using var d = new AppDriver();
        OpenGrievances(d, "NG1001");
        var empty = d.Cells("listGrievances").Single();
        Assert.Equal(new[] { "No Grievance Found", "You have not submitted any grievance yet !!" }, AppDriver.Texts(empty));
        Assert.False(InRow<Button>(empty).Single().IsVisible);
        d.TapRow("listGrievances", 0);
        Assert.False(Shown("panlistProgress", d));

        d.Click("btnaddnewgrievance");
        Assert.IsType<NewGrievance>(d.Current);
        Assert.Equal(new[] { "Welfare", "Posting", "Promotion/MACP", "Pay and Allce", "Misc.", "Mobile App Issue" },
            d.Find<Picker>("pickerTypeOfComplaint").Items);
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

        byte[] png;
        using (var bitmap = new SKBitmap(6, 4))
        {
            bitmap.Erase(SKColors.Teal);
            png = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Png, 100).ToArray();
        }
        Directory.CreateDirectory(Path.Combine(d.Storage, "Pictures"));
        File.WriteAllBytes(Path.Combine(d.Storage, "Pictures", "quarter.png"), png);
        d.Click("btnsavegrievance1");
        Assert.Equal("You have successfully attached 1 image.", d.LastDialog.Message);
        d.Answer(true);
        d.Click("btnsavegrievance");
        Assert.Equal("SUCCESS", d.LastDialog.Title);
        d.Answer(true);

        Assert.IsType<ListOfGrievance>(d.Current);
        var row = d.Cells("listGrievances").Single();
        var texts = AppDriver.Texts(row);
        Assert.StartsWith("ID : ", texts[0]);
        Assert.Equal(new[] { "TYPE : Welfare", "Quarter allotment pending since March.", "WELFARE CELL", "PENDING" }, texts.Skip(2));
        Assert.Equal(Color.Green, InRow<Label>(row).Single(l => l.Text == "PENDING").TextColor);

        d.TapRow("listGrievances", 0);
        Assert.True(Shown("panlistProgress", d));
        Assert.False(Shown("panNewRating", d));
        Assert.Equal("Back To List", d.Find<Button>("btnaddnewgrievance").Text);
        d.Click("btnrefresh");
        var progress = d.Cells("listProgress").Single();
        Assert.Equal("Grievance received and forwarded to WELFARE CELL", AppDriver.Texts(progress)[1]);
        Assert.True(Shown("panlistProgress", d));
        d.Click("btnaddnewgrievance");
        Assert.True(Shown("panListViewInner", d));
        Assert.Equal("Add New", d.Find<Button>("btnaddnewgrievance").Text);

        d.Click(InRow<Button>(d.Cells("listGrievances").Single()).Single());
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
        OpenGrievances(d, "NG1002");
        var rows = d.Cells("listGrievances");
        Assert.Equal(new[] { "ID : 7002", "ID : 7001" }, rows.Select(r => AppDriver.Texts(r)[0]));
        Assert.Equal(Color.Red, InRow<Label>(rows[1]).Single(l => l.Text == "REPLIED").TextColor);

        d.TapRow("listGrievances", 0);
        Assert.True(Shown("panlistProgress", d));
        Assert.False(Shown("panNewRating", d));
        d.Click("btnaddnewgrievance");

        d.TapRow("listGrievances", 1);
        Assert.True(Shown("panNewRating", d));
        Assert.Equal("Posting order issued on 28 Feb 2024.", AppDriver.Texts(d.Cells("listProgress")[1])[1]);
        d.Click("btnaddrating");
        Assert.Equal("RESPONSE MISSING", d.LastDialog.Title);
        d.Answer(true);
        d.Tap("img1");
        d.Click("btnaddrating");
        Assert.Equal("ALERT", d.LastDialog.Title);
        Assert.Equal("Thank you, your response is recorded.", d.LastDialog.Message);
        d.Answer(true);
        Assert.True(Shown("panListViewInner", d));
        Assert.False(Shown("panlistProgress", d));

        d.TapRow("listGrievances", 1);
        Assert.True(Shown("panlistProgress", d));
        Assert.False(Shown("panNewRating", d));
        d.Click("btnaddnewgrievance");

        d.Click(InRow<Button>(d.Cells("listGrievances")[1]).Single());
        Assert.Equal("No attachments", d.LastDialog.Message);
        Assert.IsType<ListOfGrievance>(d.Current);
    }
}
