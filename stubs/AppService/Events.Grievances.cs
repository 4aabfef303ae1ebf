// Stand-in for the app's backend server: normal grievances (NewGrievance, ListOfGrievance, GrievanceAttachment):
// filing with images, the user's list, progress, rating a replied grievance, and the stored attachment.
using Newtonsoft.Json.Linq;

namespace AppService;

public partial class Events
{
    /// <summary>The signed-in user's grievance with this gid, or null.</summary>
    Grievance OwnGrievance(JObject q)
    {
        var u = Store.UserByUid((string)q["uid"]);
        return Store.Grievances.FirstOrDefault(g => u != null && g.Icno == u.Icno && g.Gid.ToString() == (string)q["gid"]);
    }

    /// <summary>Stores the grievance with its images; the complaint type names its authority, which gets it first.</summary>
    public JObject NEW_GRIEVANCES(JObject q)
    {
        var u = Store.UserByUid((string)q["uid"]);
        if (u == null) return Reply("101", "r_message", "User not found");
        int type = (int)q["complaintId"];
        var authority = (string)Store.Data["grievance_types"][type.ToString()]["authority"];
        var g = new Grievance
        {
            Gid = Store.NewGid(),
            Icno = u.Icno,
            Date = DateTime.Now.ToString("yyyy-MM-dd HH:mm"),
            ComplaintId = type,
            Details = (string)q["details"],
            Status = "PENDING",
            Rating = "0",
            Authority = authority
        };
        foreach (var a in ((JObject)q["attach"]).Properties())
            g.Attachments.Add(((string)q["filename"]?[a.Name], (string)q["extension"]?[a.Name], Convert.FromBase64String((string)a.Value)));
        g.Progress.Add(new JArray(authority, g.Date, "Grievance received and forwarded to " + authority, g.Status));
        Store.Grievances.Add(g);
        return Reply("0", "r_data", "Grievance " + g.Gid + " submitted");
    }

    /// <summary>data_0: the user's grievances, newest first, [gid, date, details, status, authority, rating, category,
    /// type, number of attachments]; data_1: the closed ones, [gid, date, details, status, authority].</summary>
    public JObject LIST_GRIEVANCE(JObject q)
    {
        var u = Store.UserByUid((string)q["uid"]);
        if (u == null) return Reply("101", "r_message", "User not found");
        var own = Store.Grievances.Where(g => g.Icno == u.Icno).OrderByDescending(g => g.Gid).ToList();
        var reply = Rows(own.Select(g => new JArray(g.Gid.ToString(), g.Date, g.Details, g.Status, g.Authority, g.Rating,
            g.ComplaintId.ToString(), (string)Store.Data["grievance_types"][g.ComplaintId.ToString()]["name"], g.Attachments.Count.ToString())));
        reply["r_data"]["data_1"] = new JArray(own.Where(g => g.Status == "CLOSED")
            .Select(g => new JArray(g.Gid.ToString(), g.Date, g.Details, g.Status, g.Authority)));
        return reply;
    }

    public JObject LIST_GRIEVANCE_PROGRESS(JObject q)
    {
        var g = OwnGrievance(q);
        if (g == null) return Reply("106", "r_message", "No record found");
        return Rows(g.Progress);
    }

    /// <summary>Keeps the user's answer (4 satisfied, 2 not) on a replied grievance.</summary>
    public JObject NEW_RATING(JObject q)
    {
        var g = OwnGrievance(q);
        if (g == null || g.Status != "REPLIED") return Reply("101", "r_data", "Only a replied grievance can be rated.");
        g.Rating = (string)q["rating"];
        return Reply("0", "r_data", "Thank you, your response is recorded.");
    }

    /// <summary>The grievance's images: [base64, name, extension].</summary>
    public JObject GET_NG_ATTACHMENT(JObject q)
    {
        var g = Store.Grievances.FirstOrDefault(x => x.Gid.ToString() == (string)q["gid"]);
        if (g == null || g.Attachments.Count == 0) return Reply("106", "r_message", "No attachments");
        return Rows(g.Attachments.Select(a => new JArray(Convert.ToBase64String(a.Bytes), a.Name, a.Extension)));
    }
}
