using System.Linq;
using LormeLin;
using LormeLin.Pages;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>Accounts for the tests, made as the app makes them: through the backend's registration events, then the
/// sign-in and first-password pages.</summary>
public static class TestAccounts
{
    public const string OwnPassword = "Abcdef1!";
    public const string Answer = "Kendriya Vidyalaya";

    /// <summary>Registers icno as a user of the sign-in type (3 officer, 1 JCO/OR, 2 ex-serviceman) through REGISTER*
    /// and VERIFY_OTP with the OTP from the SMS; returns the default password the SMS brought.</summary>
    public static string Register(AppDriver d, string icno, int type, string mobile = null)
    {
        mobile ??= "9" + new string(icno.Where(char.IsDigit).ToArray()).PadLeft(9, '7');
        string eventTyp = type == 3 ? "REGISTERO" : type == 1 ? "REGISTER" : "REGISTERX";
        var q = new JObject { ["srvcID"] = "F000", ["eventTyp"] = eventTyp, ["icno"] = icno, ["mobileno"] = mobile, ["registerType"] = type, ["lastname"] = "Test User " + icno };
        if (type == 2) q["uls"] = "2";
        Assert.Contains("\"0\"", d.PostToServer(q));
        string otp = d.Server.Sms.Last().Text.Substring(0, 6);
        Assert.Contains("\"0\"", d.PostToServer(new JObject { ["srvcID"] = "F000", ["eventTyp"] = "VERIFY_OTP", ["icno"] = icno, ["mobileno"] = mobile, ["otp"] = otp }));
        return d.Server.Sms.Last().Text.Split(' ').Last();
    }

    /// <summary>Fills in and submits the sign-in page.</summary>
    public static void SignIn(AppDriver d, string id, string password, int type)
    {
        d.Type("txtloginid", id);
        d.Type("txtloginpassword", password);
        d.Pick("pickerUserType", type == 3 ? "SERVING OFFICER" : type == 1 ? "SERVING JCO/OR" : "ALL RANKS EX-SERVICEMAN");
        d.Click("btnlogin");
    }

    /// <summary>Registers icno, signs in with the SMS password, sets OwnPassword with the first security question on
    /// ChangePassword(1), and signs in again: ends on the dashboard.</summary>
    public static void SignInToDashboard(AppDriver d, string icno, int type)
    {
        string password = Register(d, icno, type);
        SignIn(d, icno, password, type);
        Assert.IsType<ChangePassword>(d.Current);
        d.Type("txtuserid", icno);
        d.Type("txtoldpassword", password);
        d.Type("txtnewpassword", OwnPassword);
        d.Type("txtcpassword", OwnPassword);
        var questions = d.Find<Xamarin.Forms.Picker>("secutiryQuestion");
        d.Pick("secutiryQuestion", questions.Items[0]);
        d.Type("txtscqAnswer", Answer);
        d.Click("btnSubmit");
        if (d.Dialogs.Any(x => !x.Answered)) d.Answer(true);
        Assert.IsType<Login>(d.Current);
        SignIn(d, icno, OwnPassword, type);
        Assert.IsType<MainCustomDashboard>(d.Current);
    }

    /// <summary>Signs in a JCO/OR to the dashboard and taps the named tile: TPage comes to the front.</summary>
    public static void SignInAndOpenTile<TPage>(AppDriver d, string icno, string tile)
    {
        SignInToDashboard(d, icno, 1);
        d.TapTile(tile);
        Assert.IsType<TPage>(d.Current);
    }
}
