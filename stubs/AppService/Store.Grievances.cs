// Stand-in for the app's backend server: its store of normal grievances (not DG or vigilance ones). Those the
// administration already answered come from data.json (personnel.<icno>.grievances); the rest are filed by requests.
using Newtonsoft.Json.Linq;

namespace AppService;

public sealed partial class Store
{
    List<Grievance> grievances;

    /// <summary>All normal grievances; the ones in data.json are taken in on first use.</summary>
    public List<Grievance> Grievances => grievances ??= ((JObject)Data["personnel"]).Properties()
        .SelectMany(p => (p.Value["grievances"] as JArray ?? new JArray()).Select(g => new Grievance
        {
            Gid = (int)g["gid"],
            Icno = p.Name,
            Date = (string)g["date"],
            ComplaintId = (int)g["complaintId"],
            Details = (string)g["details"],
            Status = (string)g["status"],
            Rating = (string)g["rating"] ?? "0",
            Authority = (string)Data["grievance_types"][(string)g["complaintId"]]["authority"],
            Progress = g["progress"].Select(e => new JArray(e["authname"], e["date"], e["remarks"], e["status"])).ToList()
        })).ToList();

    public int NewGid() => Grievances.Select(g => g.Gid).DefaultIfEmpty(1000).Max() + 1;
}

public sealed class Grievance
{
    public int Gid, ComplaintId;
    public string Icno, Date, Details, Status, Authority, Rating;
    /// <summary>Images as filed: name (without extension), extension (no dot), bytes.</summary>
    public List<(string Name, string Extension, byte[] Bytes)> Attachments = new();
    /// <summary>Progress entries: [authname, date/time, remarks, status].</summary>
    public List<JArray> Progress = new();
}
