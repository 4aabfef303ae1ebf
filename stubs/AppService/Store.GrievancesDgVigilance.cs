// Stand-in for the app's backend server: its store of grievances to the DG and to the vigilance branch, each with
// its attachments and its progress entries.
namespace AppService;

public sealed partial class Store
{
    public List<DgGrievance> DgGrievances = new();
    public List<DgGrievance> VigilanceGrievances = new();
}

/// <summary>One grievance to the DG or to the vigilance branch.</summary>
public sealed class DgGrievance
{
    public int Id;
    public string Uid, Icno, Details, TypeName, Authority, Rating = "0";
    public DateTime Date;
    /// <summary>The photos as sent: filename, extension and the base64 bytes under one key ("0", "1", ...).</summary>
    public List<(string Name, string Extension, byte[] Bytes)> Attachments = new();
    /// <summary>What the authority did, oldest first; the last entry's status is the grievance's.</summary>
    public List<DgProgress> Progress = new();
}

public sealed class DgProgress
{
    public string Authority, Remarks, Status;
    public DateTime Date;
}
