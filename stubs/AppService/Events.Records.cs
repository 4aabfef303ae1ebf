// Stand-in for the app's backend server: the record offices' events. For AR cadre officers one record each of CR due,
// observation in CR, gap in CR, CR receipt, posting and promotion; for the others the lists of postings, MACP/ACP,
// promotions, PTOs and leave, and the sheet roll (service record PDF) made of them. All read from data.json
// personnel by regimental number.
using Newtonsoft.Json.Linq;

namespace AppService;

public partial class Events
{
    public JObject CRDUE(JObject q) => Officer(q, "cr_due", "Type", "Duration", "Due_dt");
    public JObject OBSINCR(JObject q) => Officer(q, "cr_observation", "Type", "Duration", "Record_dt", "Observation");
    public JObject GAPINCR(JObject q) => Officer(q, "cr_gap", "From_dt", "To_dt", "Duration");
    public JObject ARRECEIVED(JObject q) => Officer(q, "cr_received", "Message");
    public JObject ARPOSTING(JObject q) => Officer(q, "ar_posting", "present_unit", "posted_to", "report_dt", "remark");
    public JObject ARPROMOTION(JObject q) => Officer(q, "ar_promotion", "present_unit", "promoted_rank", "promotion_dt", "authority");

    /// <summary>The officer's record, its fields flat in the reply ("" for one not kept); r_code 105 when there is none.</summary>
    JObject Officer(JObject q, string record, params string[] fields)
    {
        if (Store.Person((string)q["regtlno"])?[record] is not JObject r) return Reply("105", "r_message", "No record found");
        var reply = Reply("0");
        foreach (var f in fields) reply[f] = r[f] ?? "";
        return reply;
    }

    /// <summary>The service lists: personnel key, heading in the sheet roll, the fields of a row in the order sent.</summary>
    static readonly (string Key, string Title, string[] Fields)[] ServiceLists =
    {
        ("postings", "Postings (unit, TOS, SOS, type, remarks)", new[] { "unit", "tos", "sos", "type", "remarks" }),
        ("macp", "MACP/ACP (type, granted on, PTO, remarks)", new[] { "type", "granted", "pto", "remarks" }),
        ("promotions", "Promotions (rank, date, PTO, remarks)", new[] { "rank", "date", "pto", "remarks" }),
        ("pto", "PTO details (serial, description, PTO, date)", new[] { "serial", "description", "pto", "date" }),
        ("leave", "Leave (type, from, to, days)", new[] { "type", "from", "to", "days" }),
    };

    public JObject ARCAMSPOSTING(JObject q) => Rows(ServiceRows((string)q["regtlno"], 0));
    public JObject ARCAMSMACP(JObject q) => Rows(ServiceRows((string)q["regtlno"], 1));
    public JObject ARCAMSPROMOTION(JObject q) => Rows(ServiceRows((string)q["regtlno"], 2));
    public JObject ARCAMSPTODETAILS(JObject q) => Rows(ServiceRows((string)q["regtlno"], 3));
    public JObject ARCAMSLEAVE(JObject q) => Rows(ServiceRows((string)q["regtlno"], 4));

    /// <summary>The person's rows of one service list, each an array of its fields by position (none when not kept).</summary>
    IEnumerable<JArray> ServiceRows(string icno, int list) =>
        (Store.Person(icno)?[ServiceLists[list].Key] as JArray ?? new JArray())
            .Select(row => new JArray(ServiceLists[list].Fields.Select(f => row[f] ?? "")));

    /// <summary>The sheet roll of the person as a PDF: who, then every service list; r_code 105 when no record is kept.</summary>
    public JObject ARCAMSSERVICE(JObject q)
    {
        string icno = (string)q["icno"];
        var person = Store.Person(icno);
        if (person == null) return Reply("105", "r_message", "No service record found");
        string unit = (string)person["unit"] ?? "";
        var lines = new List<string>
        {
            "Regimental No: " + icno,
            "Name: " + Store.Users.FirstOrDefault(u => u.Icno == icno)?.Name,
            "Rank: " + person["rank"],
            "Unit: " + (Store.Data["units"]?[unit] ?? unit)
        };
        for (int i = 0; i < ServiceLists.Length; i++)
        {
            lines.Add("");
            lines.Add(ServiceLists[i].Title);
            lines.AddRange(ServiceRows(icno, i).Select(row => string.Join(", ", row)));
        }
        return Reply("0", "pdfstring", Pdf.Base64("Sheet Roll", lines));
    }
}
