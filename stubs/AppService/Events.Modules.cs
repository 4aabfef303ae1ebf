// Stand-in for the app's backend server: the CPBO (pay slips, Form-16, bill status), SYVOLIN claim status and
// INFO-D notice events, answered from the records in data.json ("personnel" by regimental number, "notices").
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace AppService;

public partial class Events
{
    /// <summary>CPBO by request type: "MPS" (answered as "PAYSLIP"), "FORM16", "BILL_STATUS".</summary>
    public JObject CPBO(JObject q)
    {
        var person = Store.Person((string)q["icno"]);
        switch ((string)q["type"])
        {
            case "MPS": return PaySlip(q, person);
            case "FORM16": return Form16(q, person);
            case "BILL_STATUS": return BillStatus(q, person);
        }
        return Reply("102", "r_message", "Unknown type");
    }

    /// <summary>The pay period (person.pay, newest "from" last) in force in the given month, or null.</summary>
    static JObject PayIn(JObject person, DateTime month) =>
        person?["pay"]?.OfType<JObject>().LastOrDefault(p => DateTime.Parse((string)p["from"]) < month.AddMonths(1));

    static int Sum(JToken map) => ((JObject)map).Properties().Sum(p => (int)p.Value);

    /// <summary>The slip of a month that has ended and that the person's pay records cover; else "101".</summary>
    JObject PaySlip(JObject q, JObject person)
    {
        var month = new DateTime(int.Parse((string)q["year"]), int.Parse((string)q["month"]), 1);
        var pay = month < new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1) ? PayIn(person, month) : null;
        var reply = new JObject { ["r_code"] = "0", ["type"] = "PAYSLIP" };
        if (pay == null) { reply["r_code_payslip"] = "101"; return reply; }
        var lines = new List<string>
        {
            "Regimental No: " + q["icno"], "Rank: " + person["rank"], "Name: " + person["name"],
            "Month: " + month.ToString("MMMM yyyy", CultureInfo.InvariantCulture), "",
            "Basic Pay: " + pay["basic"]
        };
        lines.AddRange(((JObject)pay["allowances"]).Properties().Select(p => p.Name + ": " + p.Value));
        int gross = (int)pay["basic"] + Sum(pay["allowances"]), deductions = Sum(pay["deductions"]);
        lines.Add("Gross Pay: " + gross);
        lines.AddRange(((JObject)pay["deductions"]).Properties().Select(p => p.Name + ": " + p.Value));
        lines.Add("Total Deductions: " + deductions);
        lines.Add("Net Pay: " + (gross - deductions));
        reply["r_code_payslip"] = "0";
        reply["pdfstring"] = Pdf.Base64("Pay Slip", lines);
        return reply;
    }

    /// <summary>fin_year "YYYY-YY" (April to March), part "A" (tax deducted by quarter) or "B" (salary and
    /// deductions), summed from the person's pay records; "101" when they cover no month of that year.</summary>
    JObject Form16(JObject q, JObject person)
    {
        string finYear = (string)q["fin_year"], part = (string)q["part"];
        var start = new DateTime(int.Parse(finYear.Substring(0, 4)), 4, 1);
        var months = Enumerable.Range(0, 12).Select(i => (Month: start.AddMonths(i), Pay: PayIn(person, start.AddMonths(i))))
            .Where(m => m.Pay != null && m.Month < DateTime.Today).ToList();
        var reply = new JObject { ["r_code"] = "0", ["type"] = "FORM16" };
        if (months.Count == 0) { reply["r_code_form16"] = "101"; return reply; }
        int Tax(IEnumerable<JObject> pays) => pays.Sum(p => (int?)p["deductions"]["Income Tax"] ?? 0);
        var lines = new List<string>
        {
            "Employer: CPBO (AR)", "Employee: " + person["rank"] + " " + person["name"] + ", Regimental No " + q["icno"],
            "Financial Year: " + finYear, ""
        };
        if (part == "A")
            for (int quarter = 0; quarter < 4; quarter++)
                lines.Add("Quarter " + (quarter + 1) + " tax deducted and deposited: " +
                    Tax(months.Where(m => (m.Month.Year * 12 + m.Month.Month - start.Year * 12 - 4) / 3 == quarter).Select(m => m.Pay)));
        else
        {
            int gross = months.Sum(m => (int)m.Pay["basic"] + Sum(m.Pay["allowances"]));
            int funds = months.Sum(m => Sum(m.Pay["deductions"]) - ((int?)m.Pay["deductions"]["Income Tax"] ?? 0));
            lines.Add("Gross Salary: " + gross);
            lines.Add("Deductions (funds and insurance): " + funds);
            lines.Add("Income chargeable under the head Salaries: " + (gross - funds));
            lines.Add("Tax deducted at source: " + Tax(months.Select(m => m.Pay)));
        }
        reply["r_code_form16"] = "0";
        reply["pdf"] = Pdf.Base64("Form-16 Part-" + part, lines);
        reply["filename"] = "Form16_Part" + part + "_" + finYear;
        return reply;
    }

    /// <summary>The person's bills of bill_type_id in the six months ending with bill_month, as rows of 13 columns
    /// ([5] year, [6] month, [8] modified by, [12] status); "101" when the person has no bills at all.</summary>
    JObject BillStatus(JObject q, JObject person)
    {
        if (person?["bills"] is not JArray bills) return new JObject { ["r_code"] = "0", ["r_code_bill_status"] = "101" };
        var end = new DateTime(DateTime.Today.Year, int.Parse((string)q["bill_month"]), 1);
        if (end > DateTime.Today) end = end.AddYears(-1);
        var rows = bills.OfType<JObject>()
            .Where(b => (string)b["type"] == (string)q["bill_type_id"])
            .Where(b => new DateTime((int)b["year"], (int)b["month"], 1) is var m && m <= end && m > end.AddMonths(-6))
            .Select((b, i) => new JArray(i + 1, b["bill_no"], b["type"], q["icno"], person["rank"], b["year"], b["month"],
                b["amount"], b["modified_by"], b["modified_on"], person["name"], person["unit"], b["status"]));
        return new JObject { ["r_code"] = "0", ["r_code_bill_status"] = "0", ["r_data"] = new JArray(rows) };
    }

    /// <summary>The date of the user's claim of claimId with rank and name, or "106".</summary>
    public JObject SYVOLIN_PORFORMA(JObject q)
    {
        var person = Store.Person((string)q["icno"]);
        var claim = person?["syvolin_claims"]?.FirstOrDefault(c => (string)c["claim_id"] == (string)q["claimId"]);
        if (claim == null) return Reply("106", "r_message", "No record found");
        return Rows(new[] { new JArray(claim["submitted"], person["rank"], person["name"]) });
    }

    /// <summary>Notices of the force's own offices (source "AR"), newest first: [date, details, giver, id].</summary>
    public JObject LOAD_INFO_D(JObject q) => Notices("AR");

    /// <summary>Notices given by other offices (source "OTHERS").</summary>
    public JObject LOAD_INFO_D_OTHERS(JObject q) => Notices("OTHERS");

    JObject Notices(string source)
    {
        var rows = Store.Data["notices"]?.Where(n => (string)n["source"] == source).OrderByDescending(n => (string)n["date"])
            .Select(n => new JArray(n["date"], n["details"], n["giver"], n["id"])).ToList();
        return rows == null || rows.Count == 0 ? Reply("106", "r_message", "No notices") : Rows(rows);
    }

    /// <summary>The notice's attachments as [base64, name, type]; a PDF is made from its title and lines.</summary>
    public JObject INFO_ATTACHMENT(JObject q)
    {
        var notice = Store.Data["notices"]?.FirstOrDefault(n => (string)n["id"] == (string)q["infoID"]);
        var files = notice?["attachments"]?.Select(a => new JArray(
            (string)a["type"] == "PDF" ? Pdf.Base64((string)a["title"], a["lines"].Values<string>()) : (string)a["base64"],
            a["name"], a["type"])).ToList();
        return files == null || files.Count == 0 ? Reply("106", "r_message", "No attachments") : Rows(files);
    }
}
