// Stand-in for the app's backend server: the ARGIS events (annual statement, payment status, HBA application update,
// EMI status of a loan), answered from the member's "argis" record in data.json (personnel.<icno>.argis).
using Newtonsoft.Json.Linq;

namespace AppService;

public partial class Events
{
    /// <summary>One row: [opening balance, savings, interest, closing balance]; the closing balance is the sum.</summary>
    public JObject ARGISANNUALSUB(JObject q) => Argis(q, "statement", s => new[]
    {
        new JArray((string)s["opening_balance"], (string)s["savings"], (string)s["interest"],
            ((decimal)s["opening_balance"] + (decimal)s["savings"] + (decimal)s["interest"]).ToString())
    });

    /// <summary>Rows [payment, amount, date], oldest first.</summary>
    public JObject ARGISPAYMENTSTATUS(JObject q) => Argis(q, "payments", p =>
        p.OrderBy(r => (string)r["date"]).Select(r => new JArray((string)r["payment"], (string)r["amount"], (string)r["date"])));

    /// <summary>One row: [received, amount, status, remarks, approval date].</summary>
    public JObject HBA_UPDATE(JObject q) => Argis(q, "hba", h => new[]
    {
        new JArray((string)h["received"], (string)h["amount"], (string)h["status"], (string)h["remarks"], (string)h["approved"] ?? "")
    });

    /// <summary>The picked loan (loantype): one row [type, total, received, balance], the same totals at the top level;
    /// received is the sum of the EMIs paid, balance what is left.</summary>
    public JObject EMI_STATUS(JObject q)
    {
        var type = (string)q["loantype"] ?? "";
        var reply = Argis(q, "loans", l => l[type] is JObject loan ? new[] { Emi(type, loan) } : null);
        if (reply["r_code"].ToString() == "0")
            foreach (var (key, i) in new[] { ("total_amt", 1), ("amt_received", 2), ("balance", 3) })
                reply[key] = reply["r_data"]["data_0"][0][i];
        return reply;
    }

    static JArray Emi(string type, JObject loan)
    {
        decimal total = (decimal)loan["total_amt"];
        decimal received = loan["emis"]?.Sum(e => (decimal)e["amount"]) ?? 0;
        return new JArray(type, total.ToString(), received.ToString(), (total - received).ToString());
    }

    /// <summary>The rows made from one section of the requesting member's ARGIS record; "106" (no record) when the
    /// member or the section has none.</summary>
    JObject Argis(JObject q, string section, Func<JToken, IEnumerable<JArray>> rows)
    {
        var data = Store.Person((string)q["icno"])?["argis"]?[section];
        var made = data == null || !data.HasValues ? null : rows(data);
        return made == null ? Reply("106", "r_message", "No record found") : Rows(made);
    }
}
