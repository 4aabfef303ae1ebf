// Stand-in for the app's backend server: grievances to the DG and to the vigilance branch (NEW_GRIEVANCES_DG,
// NEW_GRIEVANCES_VIGILANCE), the user's lists of them and their progress.
using Newtonsoft.Json.Linq;

namespace AppService;

public partial class Events
{
    /// <summary>complaintId names its type through data.json "dg_complaint_types".</summary>
    public JObject NEW_GRIEVANCES_DG(JObject q) =>
        FileDgVigilance(q, Store.DgGrievances, "DG", (string)Store.Data["dg_complaint_types"]?[(string)q["complaintId"]]);

    public JObject NEW_GRIEVANCES_VIGILANCE(JObject q) =>
        FileDgVigilance(q, Store.VigilanceGrievances, "VIGILANCE BRANCH", null);

    /// <summary>Rows [id, date/time, details, status, authority, rating, type], newest first.</summary>
    public JObject LIST_GRIEVANCE_DG(JObject q) => DgVigilanceRows(q, Store.DgGrievances, true);

    /// <summary>Rows [id, date/time, details, status, authority, rating], newest first.</summary>
    public JObject LIST_GRIEVANCE_VIGILANCE(JObject q) => DgVigilanceRows(q, Store.VigilanceGrievances, false);

    public JObject LIST_GRIEVANCE_PROGRESS_DG(JObject q) => DgVigilanceProgress(q, Store.DgGrievances);

    public JObject LIST_GRIEVANCE_PROGRESS_VIGILANCE(JObject q) => DgVigilanceProgress(q, Store.VigilanceGrievances);

    /// <summary>Stores the grievance of the requesting user with its photos; it goes to its authority, whose receipt
    /// is the first progress entry.</summary>
    JObject FileDgVigilance(JObject q, List<DgGrievance> store, string authority, string typeName)
    {
        var user = Store.UserByUid((string)q["uid"]);
        if (user == null) return Reply("101", "r_message", "Unknown user");
        var g = new DgGrievance
        {
            Id = store.Count + 1,
            Uid = user.Uid,
            Icno = (string)q["regtlno"],
            Details = (string)q["details"],
            TypeName = typeName,
            Authority = authority,
            Date = DateTime.Now
        };
        foreach (var a in (q["attach"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
            g.Attachments.Add(((string)q["filename"]?[a.Name], (string)q["extension"]?[a.Name], Convert.FromBase64String((string)a.Value)));
        g.Progress.Add(new DgProgress { Authority = authority, Date = g.Date, Remarks = "Grievance received", Status = "OPEN" });
        store.Add(g);
        return Reply("0");
    }

    JObject DgVigilanceRows(JObject q, List<DgGrievance> store, bool withType) =>
        Rows(store.Where(g => g.Uid == (string)q["uid"]).OrderByDescending(g => g.Id).Select(g =>
        {
            var row = new JArray(g.Id.ToString(), g.Date.ToString("yyyy-MM-dd HH:mm"), g.Details, g.Progress.Last().Status, g.Authority, g.Rating);
            if (withType) row.Add(g.TypeName);
            return row;
        }));

    JObject DgVigilanceProgress(JObject q, List<DgGrievance> store)
    {
        var g = store.FirstOrDefault(x => x.Uid == (string)q["uid"] && x.Id.ToString() == (string)q["gid"]);
        return Rows((g?.Progress ?? new()).Select(p => new JArray(p.Authority, p.Date.ToString("yyyy-MM-dd HH:mm"), p.Remarks, p.Status)));
    }
}
