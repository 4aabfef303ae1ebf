// Stand-in for the app's backend server: version, units, documents and the account events (registration with
// OTP, sign-in, security questions, password changes, reset and forgotten passwords, problem reports).
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace AppService;

public partial class Events
{
    public JObject GET_VERSION1(JObject q) => new JObject { ["r_code"] = "0", ["version"] = Store.Data["version"] };

    /// <summary>unit: "1" when the user's unit is unit 1, the one unit whose grievances name a company (COY).</summary>
    public JObject GET_VERSION(JObject q) => new JObject
    {
        ["r_code"] = "0",
        ["version"] = Store.Data["version"],
        ["unit"] = Store.UserByUid((string)q["uid"])?.Unit == "1" ? "1" : "0"
    };

    public JObject GET_UNIT_LIST(JObject q) =>
        Rows(((JObject)Store.Data["units"]).Properties().Select(p => new JArray(p.Name, p.Value)));

    public JObject GETPDF(JObject q)
    {
        if (Store.Data["documents"]?[(string)q["pdf_id"] ?? ""] is not JObject doc)
            return Reply("106", "r_message", "No record found");
        var title = (string)doc["title"];
        return new JObject { ["r_code"] = "0", ["pdf"] = Pdf.Base64(title, doc["lines"].Values<string>()), ["filename"] = title };
    }

    public JObject REGISTER(JObject q) => Register(q);
    public JObject REGISTERO(JObject q) => Register(q);
    public JObject REGISTERX(JObject q) => Register(q);

    /// <summary>Keeps the registration until its number is verified and sends the OTP to the mobile number.</summary>
    JObject Register(JObject q)
    {
        Store.Registrations.RemoveAll(r => (string)r.Request["icno"] == (string)q["icno"]);
        var reg = new Registration { Request = q, Otp = NewOtp() };
        Store.Registrations.Add(reg);
        SendSms((string)q["mobileno"], reg.Otp + " is your OTP to verify your mobile number.");
        return Reply("0");
    }

    Registration Pending(JObject q) => Store.Registrations.FirstOrDefault(r =>
        (string)r.Request["icno"] == (string)q["icno"] && (string)r.Request["mobileno"] == (string)q["mobileno"]);

    public JObject RESEND_OTP(JObject q)
    {
        var reg = Pending(q);
        if (reg == null) return Reply("101", "r_msg", "No registration is waiting for this number, please register again.");
        reg.Otp = NewOtp();
        SendSms((string)reg.Request["mobileno"], reg.Otp + " is your OTP to verify your mobile number.");
        return Reply("0");
    }

    /// <summary>The verified registration becomes the account (replacing an earlier one of the same regimental
    /// number, whose uid it keeps), with a password made here and sent by SMS.</summary>
    public JObject VERIFY_OTP(JObject q)
    {
        var reg = Pending(q);
        if (reg == null || reg.Otp != (string)q["otp"]) return Reply("101", "r_msg", "Wrong OTP, please check and try again.");
        Store.Registrations.Remove(reg);
        var r = reg.Request;
        var icno = (string)r["icno"];
        var old = Store.Users.FirstOrDefault(u => u.Icno == icno);
        if (old != null) Store.Users.Remove(old);
        var person = Store.Person(icno);
        var password = NewPassword();
        var user = new User
        {
            Icno = icno,
            Mobile = (string)r["mobileno"],
            Type = (int)r["registerType"],
            Name = (string)r["lastname"],
            Rank = (string)person?["rank"] ?? "",
            Unit = (string)r["uls"] ?? (string)person?["unit"] ?? "",
            Uid = old?.Uid ?? Store.NewUid(),
            PasswordHash = Hash(password),
            DefaultPassword = true,
            RegisterDate = DateTime.Today
        };
        user.Tid = user.Type.ToString();
        Store.Users.Add(user);
        SendSms(user.Mobile, "Your mobile number is verified. Your password is " + password);
        return Reply("0", "r_data", "Your mobile number is verified. Your password is sent to it by SMS.");
    }

    /// <summary>Sign-in by regimental number or mobile number, type and password hash. The password is one still to be
    /// changed (is_def_password "1") while it is one made here or while no security question is set.</summary>
    public JObject LOGIN(JObject q)
    {
        string id = (string)q["loginid"], hash = (string)q["password"];
        int type = (int?)q["type"] ?? 0;
        var u = Store.Users.FirstOrDefault(x => (x.Icno == id || x.Mobile == id) && x.Type == type && x.PasswordHash == hash);
        if (u == null) return Reply("101", "r_message", "Wrong credentials");
        bool toChange = u.DefaultPassword || u.SqId == 0;
        return new JObject
        {
            ["r_code"] = "0",
            ["tid"] = u.Tid,
            ["uid"] = u.Uid,
            ["utyp"] = u.Type.ToString(),
            ["fullname"] = u.Name,
            ["rankname"] = u.Rank,
            ["unit"] = u.Unit,
            ["registerDate"] = u.RegisterDate.ToString("yyyy-MM-dd"),
            ["is_def_password"] = toChange ? "1" : "0",
            ["def_password"] = toChange ? u.PasswordHash : "",
            ["icno"] = u.Icno,
            ["regType"] = u.Type.ToString(),
            ["mobileno"] = u.Mobile
        };
    }

    public JObject LOAD_SECURITY_QUESTIONS(JObject q) =>
        Rows(((JObject)Store.Data["security_questions"]).Properties().Select(p => new JArray(p.Name, p.Value)));

    public JObject GET_SECURITY_ANSWER(JObject q)
    {
        var u = Store.Users.FirstOrDefault(x => x.Icno == (string)q["icno"]);
        if (u == null || u.SqId == 0) return Reply("106", "r_message", "No security question is set");
        return Rows(new[] { new JArray(Store.Data["security_questions"][u.SqId.ToString()], u.Answer) });
    }

    public JObject CHANGE_PASSWORD_FIRST(JObject q)
    {
        var u = Store.UserByUid((string)q["uid"]);
        if (u == null) return Reply("101", "r_response", "User not found");
        u.SqId = (int)q["sq_id"];
        u.Answer = (string)q["answer"];
        return SetPassword(u, (string)q["newpassword"]);
    }

    public JObject CHANGE_PASSWORD_NEW(JObject q)
    {
        var u = Store.UserByUid((string)q["uid"]);
        if (u == null) return Reply("101", "r_response", "User not found");
        return SetPassword(u, (string)q["newpassword"]);
    }

    JObject SetPassword(User u, string hash)
    {
        u.PasswordHash = hash;
        u.DefaultPassword = false;
        return Reply("0", "r_response", "Your password is changed. Please sign in with the new password.");
    }

    /// <summary>A new password made here and sent by SMS; like the first one it must be changed at sign-in.</summary>
    public JObject FORGOT_PASSWORD(JObject q)
    {
        var u = Store.FindUser((string)q["userid"]);
        if (u == null) return Reply("101", "r_message", "This number is not registered.");
        var password = NewPassword();
        u.PasswordHash = Hash(password);
        u.DefaultPassword = true;
        SendSms(u.Mobile, "Your new password is " + password);
        return Reply("0");
    }

    public JObject RESETPASSWORDREQUEST(JObject q)
    {
        string id = (string)q["userid"], type = (string)q["usertype"];
        var u = Store.Users.FirstOrDefault(x => (x.Icno == id || x.Mobile == id) && x.Type.ToString() == type);
        if (u == null) return Reply("101", "r_message", "No user of this type is registered with this number.");
        u.ResetOtp = NewOtp();
        u.ResetVerified = false;
        SendSms(u.Mobile, u.ResetOtp + " is your OTP to reset your password.");
        return Reply("0");
    }

    /// <summary>icno is the number given in the request step (regimental or mobile number).</summary>
    public JObject RESETPASSWORDOTP(JObject q)
    {
        string id = (string)q["icno"], otp = (string)q["otp"];
        var u = Store.Users.FirstOrDefault(x => (x.Icno == id || x.Mobile == id) && x.ResetOtp != null && x.ResetOtp == otp);
        if (u == null) return Reply("101", "r_data", "Wrong OTP, please check and try again.");
        u.ResetVerified = true;
        return Reply("0");
    }

    public JObject RESETPASSWORD(JObject q)
    {
        var id = (string)q["icno"];
        var u = Store.Users.FirstOrDefault(x => (x.Icno == id || x.Mobile == id) && x.ResetVerified);
        if (u == null) return Reply("101", "r_response", "Please verify the OTP first.");
        u.ResetOtp = null;
        u.ResetVerified = false;
        SetPassword(u, (string)q["newpassword"]);
        return Reply("0");
    }

    public JObject REPORT_PROBLEM(JObject q)
    {
        Store.Problems.Add(new Problem { UserId = (string)q["userid"], UserType = (string)q["usertype"], Details = (string)q["details"], Date = DateTime.Now });
        return Reply("0");
    }

    static string NewOtp() => RandomNumberGenerator.GetInt32(1000000).ToString("D6");

    static string NewPassword() => RandomNumberGenerator.GetString("ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnpqrstuvwxyz23456789", 8);
}
