using LormeLin.Modules.ARGIS;
using LormeLin.Pages;
using Xamarin.Forms;
using Xunit;

// J20 ARGIS: the four tiles of the ARGIS page, filled from the member's ARGIS record (15570001 has one, 15570002 none).
public class ArgisTests
{
    const string Member = "15570001", NoRecord = "15570002";
    static readonly string[] Tiles = { "Annual Statement", "Payment Status", "HBA Update", "EMI Status" };

    /// <summary>Signs in as a JCO/OR and taps the ARGIS tile of the dashboard: only the four tiles show.</summary>
    static void OpenArgis(AppDriver d, string icno)
    {
        TestAccounts.SignInAndOpenTile<ARGISMain>(d, icno, "stackGrid1");
        Assert.Equal(Tiles, AppDriver.Texts(d.Current));
    }

    [Fact]
    public void AnnualStatementShowsBalances()
    {
        using var d = new AppDriver();
        OpenArgis(d, Member);
        d.Tap("stackGrid1");
        Assert.False(d.Find<StackLayout>("stackChoice").IsVisible);
        Assert.Equal(new[] { "Regimental Number : " + Member, "Opening Balance As On 1st of April " + (System.DateTime.Now.Year - 1),
            "Closing Balance As On 31st of March " + System.DateTime.Now.Year, "184250", "36000", "14740", "234990" },
            AppDriver.Texts(d.Current));
    }

    [Fact]
    public void PaymentStatusShowsPaymentsByDate()
    {
        using var d = new AppDriver();
        OpenArgis(d, Member);
        d.Tap("stackGrid2");
        Assert.Equal(new[] { "Regimental Number : " + Member, "HBA 1st Instalment", "1000000", "15-02-2024",
            "HBA 2nd Instalment", "1000000", "20-03-2024", "HBA 3rd Instalment", "500000", "06-05-2024" },
            AppDriver.Texts(d.Current));
    }

    [Fact]
    public void HbaUpdateShowsApproval()
    {
        using var d = new AppDriver();
        OpenArgis(d, Member);
        d.Tap("stackGrid3");
        Assert.Equal(new[] { "Regimental Number : " + Member, "08-01-2024", "2500000", "APPROVED on 12-02-2024", "Sanctioned in full" },
            AppDriver.Texts(d.Current));
    }

    [Fact]
    public void EmiStatusShowsTotalsOfPickedLoan()
    {
        using var d = new AppDriver();
        OpenArgis(d, Member);
        d.Tap("stackGrid4");
        Assert.True(d.Find<Picker>("loanPicker").IsVisible);
        d.Pick("loanPicker", "CAR");
        Assert.False(d.Find<StackLayout>("stackButtons").IsVisible);
        Assert.Equal(new[] { "Regimental Number: " + Member, "CAR", "600000", "36000", "564000" }, AppDriver.Texts(d.Current));
    }

    // A member without ARGIS records gets the no-record view, for a section and for a loan; the title-bar back
    // (after "Confirm Exit") returns to the dashboard.
    [Fact]
    public void NoRecordShowsNoRecordViewAndBackReturnsToDashboard()
    {
        using var d = new AppDriver();
        OpenArgis(d, NoRecord);
        d.Tap("stackGrid1");
        Assert.Equal(new[] { "No Data Found", "No Loan Record Found" }, AppDriver.Texts(d.Current));

        var back = (View)((StackLayout)NavigationPage.GetTitleView(d.Current)).Children[0];
        d.Tap(back);
        d.Alert("Confirm Exit");
        Assert.IsType<MainCustomDashboard>(d.Current);

        d.TapTile("stackGrid1");
        d.Tap("stackGrid4");
        d.Pick("loanPicker", "HBA");
        Assert.Equal(new[] { "No Data Found", "No Loan Record Found" }, AppDriver.Texts(d.Current));
    }
}
