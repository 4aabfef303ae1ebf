using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using LormeLin.Modules.CPBO;
using LormeLin.Modules.INFO_D;
using LormeLin.Modules.SYVOLIN;
using LormeLin.Modules.UPAO;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

// J14-J17: CPBO, UPAO, SYVOLIN and INFO-D from the dashboard tiles of a JCO/OR (15581001 has pay, bill and claim
// records in data.json; 15581999 has none). Tiles of GridNormal: stackGrid7 INFO-D, 2 SYVOLIN, 3 CPBO, 4 UPAO.
// Notices and their attachments are data.json's "notices".
public class ModuleTests
{
    const string Member = "15581001", NoRecord = "15581999";

    /// <summary>Clicks the button with this text inside the named layout.</summary>
    static void ClickIn(AppDriver d, string layout, string text) => d.Click(d.ByText<Button>(text, d.Find<Element>(layout)));

    // J14: the pay slip of last month and the Form-16 (Part-B) of the last completed financial year, downloaded.
    [Fact]
    public void CpboDownloadsPaySlipAndForm16()
    {
        using var d = new AppDriver();
        TestAccounts.SignInAndOpenTile<CPBOMain>(d, Member, "stackGrid3");
        d.TapTile("stackGrid1");
        var month = DateTime.Today.AddMonths(-1);
        d.Pick("monthFilter", month.ToString("MMMM-yyyy"));
        ClickIn(d, "cpboMonth", "Submit");
        string slip = d.AnswerPdfSheet("FILE IS READY", "Download", "payslip_" + month.ToString("MMMM", CultureInfo.InvariantCulture) + ".pdf");
        Assert.Contains("(Regimental No: " + Member + ")", slip);
        Assert.Contains("(Net Pay: 51795)", slip);
        // A pay slip reply whose pdfstring is not Base64 gets the error alert.
        Device.BeginInvokeOnMainThread(() => LormeLin.App.ActiveMainLayoutCPB.OnDataReceived(
            "{\"eventTyp\":\"CPBO\",\"type\":\"PAYSLIP\",\"r_code_payslip\":\"0\",\"pdfstring\":\"File not found.\"}"));
        d.Pump();
        d.Alert("Error", "Some error occured");

        d.TapTile("stackGrid2");
        string year = d.Find<Picker>("yearFilter").Items.Last();
        d.Pick("yearFilter", year);
        d.Pick("partFilter", "Part-B");
        ClickIn(d, "cpboYear", "Submit");
        string form16 = d.AnswerPdfSheet("FILE IS READY", "Download", "Form16_PartB_" + year.Remove(5, 2) + ".pdf");
        Assert.Contains("(Gross Salary: ", form16);
    }

    // J14: bill status of a type, the rows of the last six months (a bill of this month entered by the pay office).
    [Fact]
    public void CpboBillStatusListsBillsOfType()
    {
        using var d = new AppDriver();
        TestAccounts.SignInAndOpenTile<CPBOMain>(d, Member, "stackGrid3");
        lock (d.Server.Store.Lock)
            ((JArray)d.Server.Store.Person(Member)["bills"]).Add(new JObject { ["type"] = 2, ["bill_no"] = "AB/1", ["year"] = DateTime.Today.Year,
                ["month"] = DateTime.Today.Month, ["amount"] = 4200, ["status"] = "UNDER AUDIT", ["modified_by"] = "Auditor CPBO", ["modified_on"] = "2026-12-01" });
        d.TapTile("stackGrid3");
        Assert.IsType<BillStatus>(d.Current);
        d.Pick("typeFilter", "Arrear Bill");
        ClickIn(d, "cpboBillStatus", "Submit");
        Assert.Equal("List of Arrear Bill Status (1)", d.Find<Label>("lblListType").Text);
        Assert.Equal(new[] { Member, DateTime.Today.Year.ToString(), DateTime.Today.ToString("MMMM", CultureInfo.InvariantCulture), "UNDER AUDIT", "Auditor CPBO" },
            d.RowTexts("listBillStatus", 0).Where((t, i) => i % 3 == 2));
    }

    // J14 checks: nothing picked ("No Month Selected", "Selection Error"), and a number without pay or bill records.
    [Fact]
    public void CpboChecksSelectionsAndMissingRecords()
    {
        using var d = new AppDriver();
        TestAccounts.SignInAndOpenTile<CPBOMain>(d, NoRecord, "stackGrid3");
        d.TapTile("stackGrid1");
        ClickIn(d, "cpboMonth", "Submit");
        d.Alert("No Month Selected");
        d.Pick("monthFilter", d.Find<Picker>("monthFilter").Items[0]);
        ClickIn(d, "cpboMonth", "Submit");
        d.Alert("Error", "Pay Slip not found for the selected month!!");

        d.TapTile("stackGrid2");
        d.Pick("yearFilter", d.Find<Picker>("yearFilter").Items[0]);
        ClickIn(d, "cpboYear", "Submit");
        d.Alert("Selection Error");
        d.Pick("partFilter", "Part-A");
        ClickIn(d, "cpboYear", "Submit");
        d.Alert("Error", "Form-16 not found for the selected year!!");

        d.TapTile("stackGrid3");
        ClickIn(d, "cpboBillStatus", "Submit");
        d.Alert("Selection Error", "Please select the BILL TYPE!!");
        d.Pick("typeFilter", "Salary Bill");
        ClickIn(d, "cpboBillStatus", "Submit");
        Assert.IsType<BillStatus>(d.Current);
        d.Alert("STATUS NOT AVAILABLE");
        Assert.IsType<CPBOMain>(d.Current);
    }

    // J15: the pension calculator, then procedure documents 12 (viewed) and 13 (downloaded).
    [Fact]
    public void UpaoCalculatesPensionAndOpensProcedures()
    {
        using var d = new AppDriver();
        TestAccounts.SignInAndOpenTile<UPAOMain>(d, Member, "stackGrid4");
        d.TapTile("stackGrid1");
        d.Type("txtbasicPay", "");
        ClickIn(d, "stackOuter", "Calculate");
        d.Alert("Error", "Some error occured");
        d.Type("txtbasicPay", "40000");
        d.Type("txtPcDisability", "60");
        ClickIn(d, "stackOuter", "Calculate");
        Assert.Equal(new[] { "20000", "12000", "7200" },
            new[] { "txtServicePension", "txtFamilyPension", "txtDisabilityPension" }.Select(n => d.Find<Label>(n).Text));
        ClickIn(d, "stackBack", "Back");
        Assert.True(d.Find<StackLayout>("stackChoice").IsVisible);

        d.TapTile("stackGrid2");
        Assert.Contains("(Procedure for forwarding pension claims:)", d.AnswerPdfSheet("PDF: What would you like to do?", "View", "Pension Procedures.pdf"));
        d.TapTile("stackGrid5");
        d.AnswerPdfSheet("PDF: What would you like to do?", "Download", "Constant Attendance Allowance.pdf");
        // A document reply whose pdf is not Base64 gets the error alert.
        Device.BeginInvokeOnMainThread(() => LormeLin.App.ActiveMainLayoutUPAO.OnDataReceived(
            "{\"r_code\":\"0\",\"eventTyp\":\"GETPDF\",\"pdf\":\"File not found.\",\"filename\":\"Pension Procedures\"}"));
        d.Pump();
        d.Alert("Error", "Some error occured");
    }

    // J16: documents of a claim type from the list (viewed) and the rally updates (downloaded).
    [Fact]
    public void SyvolinOpensClaimDocumentsAndRallyUpdates()
    {
        using var d = new AppDriver();
        TestAccounts.SignInAndOpenTile<SYVOLINMain>(d, Member, "stackGrid2");
        d.TapTile("stackGrid1");
        Assert.Equal(new[] { "5", "Medical Grant" }, d.RowTexts("PdfListView", 4));
        d.TapRow("PdfListView", 4);
        Assert.Contains("(Documents required for the Medical Grant:)", d.AnswerPdfSheet("PDF: What would you like to do?", "View", "Medical Grant.pdf"));
        ClickIn(d, "stackBack", "Back");
        d.TapTile("stackGrid3");
        d.AnswerPdfSheet("PDF: What would you like to do?", "Download", "Forthcoming ESM Rally Updates.pdf");
    }

    // J16: claim status of a claim on record, "Claim Type" when none is picked, "No record found!" for another.
    [Fact]
    public void SyvolinShowsClaimStatus()
    {
        using var d = new AppDriver();
        TestAccounts.SignInAndOpenTile<SYVOLINMain>(d, Member, "stackGrid2");
        d.TapTile("stackGrid2");
        ClickIn(d, "stackProformaButtons", "Submit");
        d.Alert("Claim Type");
        d.Pick("claimPicker", "Medical Grant");
        ClickIn(d, "stackProformaButtons", "Submit");
        Assert.Equal(new[] { Member, "Havildar", "Ram Bahadur Thapa", "05-03-2026" },
            new[] { "txtRegtlNo", "txtRank", "txtName", "txtDtSubmission" }.Select(n => d.Find<Label>(n).Text));

        d.TapTile("stackGrid2");
        d.Pick("claimPicker", "Funeral Grant");
        ClickIn(d, "stackProformaButtons", "Submit");
        Assert.Equal(new[] { "No record found!" }, AppDriver.Texts(d.Find<StackLayout>("stackNoRecord")));
    }

    // J17: notices newest first; a notice's image shown, another's PDF viewed, one without attachments.
    [Fact]
    public void InfoShowsNoticesAndOpensAttachments()
    {
        using var d = new AppDriver();
        TestAccounts.SignInAndOpenTile<INFODMain>(d, Member, "stackGrid7");
        Assert.Equal(4, d.Cells("infoDList").Count); // the oldest has id 40104
        Assert.Equal(new[] { "1", "Date: 2026-12-01", "The parade ground is closed for levelling. The plan of the area in use is attached.",
            "Message by: Quartermaster, Directorate" }, d.RowTexts("infoDList", 0));
        d.TapRow("infoDList", 0);
        Assert.IsType<InfoAttachmentList>(d.Current);
        Assert.True(d.Find<StackLayout>("imageViewer").IsVisible);
        var image = new byte[8];
        ((StreamImageSource)d.Find<Image>("img1").Source).Stream(CancellationToken.None).Result.Read(image, 0, 8);
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, image);
        d.PressHardwareBack();
        Assert.IsType<INFODMain>(d.Current);
        d.TapRow("infoDList", 0);
        Assert.IsType<InfoAttachmentList>(d.Current);
        d.PressHardwareBack();

        d.TapRow("infoDList", 1);
        Assert.IsType<InfoAttachmentList>(d.Current);
        Assert.Contains("(9 January: finals and prize distribution.)", d.AnswerPdfSheet("PDF: What would you like to do?", "View", "Sports Meet Schedule.pdf"));
        Assert.IsType<INFODMain>(d.Current);
        d.TapRow("infoDList", 2);
        d.Alert("Attachment", "No attachments");
        Assert.IsType<INFODMain>(d.Current);
    }

    // J17: notices from others, from the side menu, and the attachment downloaded.
    [Fact]
    public void InfoOthersFromMenuDownloadsAttachment()
    {
        using var d = new AppDriver();
        TestAccounts.SignInToDashboard(d, Member, 1);
        d.ChooseMenuItem(i => i.Id == 19);
        Assert.IsType<InfoDOthers>(d.Current);
        Assert.Equal(2, d.Cells("infoDList").Count); // the older has id 40202
        Assert.Equal(new[] { "1", "Date: 2026-11-28", "An ex-servicemen rally is planned for February. Details of the registration are attached.",
            "Message by: Zila Sainik Welfare Office" }, d.RowTexts("infoDList", 0));
        d.TapRow("infoDList", 0);
        Assert.Contains("(Bring the discharge book, PPO and two photographs.)",
            d.AnswerPdfSheet("PDF: What would you like to do?", "Download", "ESM Rally Registration.pdf"));
        d.TapRow("infoDList", 0);
        Assert.IsType<InfoAttachmentList>(d.Current);
        d.Answer("Cancel");
        Assert.IsType<InfoDOthers>(d.Current);
    }
}
