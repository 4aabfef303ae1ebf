// Stand-in for the app's backend server: its store, in memory. Records the administration keeps come from
// data.json (Data); users, pending registrations, reset OTPs and problem reports are made by the requests.
using Newtonsoft.Json.Linq;

namespace AppService;

public sealed partial class Store
{
    /// <summary>Held while a request is handled; take it when changing the store from outside.</summary>
    public readonly object Lock = new();
    /// <summary>data.json as loaded: "version", "units", "security_questions", "documents", "personnel", ...</summary>
    public JObject Data;
    public List<User> Users = new();
    public List<Registration> Registrations = new();
    public List<Problem> Problems = new();
    int lastUid;

    public static Store Load(string dataFile) => new Store { Data = JObject.Parse(File.ReadAllText(dataFile)) };

    /// <summary>The user signed up with this regimental number or mobile number.</summary>
    public User FindUser(string id) => Users.FirstOrDefault(u => u.Icno == id || u.Mobile == id);
    public User UserByUid(string uid) => Users.FirstOrDefault(u => u.Uid == uid);
    /// <summary>The administration's records of one regimental number, or null.</summary>
    public JObject Person(string icno) => icno == null ? null : Data["personnel"]?[icno] as JObject;
    public string NewUid() => (++lastUid).ToString();
}

public sealed class User
{
    public string Icno, Mobile, Name, Rank, Unit, Tid, Uid, PasswordHash, Answer;
    /// <summary>Sign-in type: 3 officer (REGISTERO), 1 JCO/OR (REGISTER), 2 ex-servicemen (REGISTERX).</summary>
    public int Type;
    public int SqId;
    /// <summary>True while the password is one the server made and sent by SMS.</summary>
    public bool DefaultPassword;
    public DateTime RegisterDate;
    public string ResetOtp;
    public bool ResetVerified;
}

public sealed class Registration
{
    public JObject Request;
    public string Otp;
}

public sealed class Problem
{
    public string UserId, UserType, Details;
    public DateTime Date;
}
