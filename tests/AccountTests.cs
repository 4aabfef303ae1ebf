/*
 * End-to-end tests of the account journeys: registration with captcha and OTP, password reset,
 * forgotten password, problem reports, the first sign-in and changing the password from the
 * dashboard. Each test builds its own AppDriver, which starts a fresh backend and storage before
 * starting the app. The test then types into and taps controls by name and confirms each alert in
 * order with Alert, which always answers the newest one. OTPs and passwords come from the SMS
 * texts the backend records. The backend's store is read or changed only under its Lock, and the
 * TestAccounts helpers register users and sign them in.
 */
using System.Linq;
using LormeLin;
using LormeLin.Pages;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xunit;

public class AccountTests
{
    /// <summary>
    /// Returns the text of the newest SMS recorded for the number; LINQ's Last throws if nothing
    /// was sent to it.
    /// </summary>
    static string LastSms(AppDriver d, string number) => d.Server.Sms.Last(s => s.Number == number).Text;

    // J4: an ex-serviceman registers (unit list, the captcha code the page drew, OTP with a resend) and signs in with the SMS password.
    [Fact]
    public void RegisterExServicemanWithCaptchaAndOtp()
    {
        using var d = new AppDriver();
        d.Tap("lbl_Register");
        d.Click(d.ByText<View>("All Ranks Ex-Servicemen"));
        Assert.Equal("ALL RANKS EX-SERVICEMEN", d.Find<Label>("lbl_usertype").Text);
        Assert.Equal(new[] { "1st Battalion", "2nd Battalion", "3rd Battalion", "Regimental Centre" }, d.Find<Picker>("pickerUnit").Items);
        d.Type("txtname", "Thapa");
        d.Type("txticno", "41100001");
        d.Type("txtmobileno", "9000041101");
        d.Pick("pickerUnit", "3rd Battalion");
        d.Pick("pickerRelation", "WIFE");

        // Starts at 0 and is set only on a repaint after the handler is attached, so a count above
        // 500 at the assert shows the captcha was drawn again after the wrong code.
        int inked = 0;
        d.Find<SKCanvasView>("canvasView").PaintSurface += (s, a) =>
        {
            using var bitmap = SKBitmap.FromImage(a.Surface.Snapshot());
            // Counts the pixels that differ from the given background colour, which is a measure
            // of how much was drawn.
            inked = bitmap.Pixels.Count(p => p != SKColor.Parse("#f7fdff"));
        };
        d.Type("captahaEntry", "wrong1");
        d.Click("btnregister");
        d.Alert("Wrong Captcha");
        // A wrong captcha also clears the entry, so the correct code must be typed again.
        Assert.Equal("", d.Find<Entry>("captahaEntry").Text);
        Assert.True(inked > 500, "the captcha is drawn again");

        // Reads the code the page drew through the captchaCode member, so the test does not depend
        // on reading the image.
        d.Type("captahaEntry", d.Find<string>("captchaCode"));
        d.Click("btnregister");
        Assert.True(d.Find<StackLayout>("panVerify").IsVisible);
        // Keeps the first message so that the message sent on resend can be compared with it.
        string first = LastSms(d, "9000041101");
        d.Tap(d.ByText<View>("Resend OTP"));
        d.Alert("OTP RESENT");
        // Takes the first six characters of the newest SMS, the resent one, so only the resent OTP
        // is checked as valid.
        string otp = LastSms(d, "9000041101").Substring(0, 6);
        Assert.NotEqual(first, LastSms(d, "9000041101"));
        // Picks a code that is sure to be wrong: "111111" if the real OTP is "000000", otherwise
        // "000000".
        d.Type("txtotp", otp == "000000" ? "111111" : "000000");
        d.Click("btnvalidateotp");
        d.Alert("ERROR");
        d.Type("txtotp", otp);
        d.Click("btnvalidateotp");
        d.Alert("MOBILE NUMBER VERIFIED");
        Assert.IsType<Login>(d.Current);

        // After verification, the backend texts a password as the last space-separated word of the
        // SMS.
        string password = LastSms(d, "9000041101").Split(' ').Last();
        TestAccounts.SignIn(d, "41100001", password, 2);
        Assert.IsType<ChangePassword>(d.Current);
        // Picking "3rd Battalion", the third unit, is stored as Unit "3".
        lock (d.Server.Store.Lock) Assert.Equal("3", d.Server.Store.FindUser("41100001").Unit);
    }

    // Register's other categories: JCO/OR's form refuses missing input and LOGIN goes back; an officer's form sends REGISTERO.
    [Fact]
    public void RegisterCategoriesAndChecks()
    {
        using var d = new AppDriver();
        d.Tap("lbl_Register");
        d.Click(d.ByText<View>("Serving JCO/OR"));
        Assert.Equal("SERVING JCO/OR", d.Find<Label>("lbl_usertype").Text);
        // The unit picker shows only for ex-servicemen.
        Assert.False(d.Find<Picker>("pickerUnit").IsVisible);
        // Submits the empty form, which is refused before anything reaches the backend's
        // registrations.
        d.Click("btnregister");
        d.Alert("Invalid Operation", "Please Enter all Input");
        d.Tap("lbl_Login");
        Assert.IsType<Login>(d.Current);

        d.Tap("lbl_Register");
        d.Click(d.ByText<View>("Serving Officer"));
        Assert.Equal("SERVING OFFICER", d.Find<Label>("lbl_usertype").Text);
        d.Type("txtname", "Kumar");
        d.Type("txticno", "IC41100002");
        d.Type("txtmobileno", "9000041102");
        d.Type("captahaEntry", d.Find<string>("captchaCode"));
        d.Click("btnregister");
        Assert.True(d.Find<StackLayout>("panVerify").IsVisible);
        // Single also proves that the refused JCO/OR attempt stored no registration.
        var request = d.Server.Store.Registrations.Single().Request;
        // Compares both request fields in one assertion as a tuple.
        Assert.Equal(("REGISTERO", 3), ((string)request["eventTyp"], (int)request["registerType"]));
        // A three-digit code is refused with its own message instead of being checked against the
        // sent OTP.
        d.Type("txtotp", "123");
        d.Click("btnvalidateotp");
        d.Alert("Invalid Operation", "Please Enter a Valid OTP");
    }

    // J5: the password is reset with an OTP sent by SMS, then the new password signs in (to set the security question).
    [Fact]
    public void ResetPasswordWithOtp()
    {
        using var d = new AppDriver();
        // Registers a serving JCO/OR (type 1) whose SMS go to the given number.
        TestAccounts.Register(d, "51100001", 1, "9000051101");
        d.Tap("lbl_ResetPwd");
        d.Type("txtuserid", "51100001");
        d.Click("btnSubmit");
        d.Alert("ERROR");                                   // no user type chosen
        d.Pick("pickerUserType", "SERVING JCO/OR");
        d.Click("btnSubmit");
        string otp = LastSms(d, "9000051101").Substring(0, 6);
        d.Type("txtOTP", otp == "000000" ? "111111" : "000000");
        d.Click("btnSubmitOTP");
        d.Alert("ERROR", "Wrong OTP, please check and try again.");
        d.Type("txtOTP", otp);
        d.Click("btnSubmitOTP");
        Assert.True(d.Find<StackLayout>("stackChange").IsVisible);
        foreach (var weak in new[] { "Ab1!", "newpassword1!" })   // too short; 13 characters without a capital
        {
            d.Type("txtNewPassword", weak);
            d.Type("txtCPassword", weak);
            d.Click("btnSubmitChange");
            d.Alert("Error");
        }
        // Only the new password is retyped, and the confirmation still holds "newpassword1!" from
        // the loop, so the mismatch alert comes first.
        d.Type("txtNewPassword", "Newpass1!");
        d.Click("btnSubmitChange");
        d.Alert("Password Mismatch");
        d.Type("txtCPassword", "Newpass1!");
        d.Click("btnSubmitChange");
        d.Alert("SUCCESSFUL");
        Assert.IsType<Login>(d.Current);
        TestAccounts.SignIn(d, "51100001", "Newpass1!", 1);
        Assert.IsType<ChangePassword>(d.Current);           // reset before the first sign-in: no security question yet
        Assert.True(d.Find<Picker>("secutiryQuestion").IsVisible);
    }

    // J6: "Forgot Password" sends a new password by SMS; it signs in (and must be changed). An unknown number is refused.
    [Fact]
    public void ForgotPasswordSendsNewPassword()
    {
        using var d = new AppDriver();
        string old = TestAccounts.Register(d, "61100001", 3, "9000061101");
        d.Tap("lbl_Forgot");
        // An ID that differs from the registered one, to get the unregistered-number error.
        d.Type("txtuserid", "61100009");
        d.Click("btnSubmit");
        d.Alert("Error", "This number is not registered.");
        d.Type("txtuserid", "61100001");
        d.Click("btnSubmit");
        d.Alert("ALERT");
        Assert.IsType<Login>(d.Current);
        string password = LastSms(d, "9000061101").Split(' ').Last();
        // The SMS password replaces the one returned at registration.
        Assert.NotEqual(old, password);
        TestAccounts.SignIn(d, "61100001", password, 3);
        Assert.IsType<ChangePassword>(d.Current);
    }

    // J7: a problem report is stored for the authority; missing details are refused.
    [Fact]
    public void ReportAProblem()
    {
        using var d = new AppDriver();
        d.Tap("lbl_ReportProblem");
        d.Type("txtuserid", "71100001");
        d.Type("txtdetails", "Cannot sign in");
        d.Click("btnSubmit");
        d.Alert("MISSING DETAILS");                         // no user type chosen
        // This type is stored as "2", as the assertion below checks.
        d.Pick("pickerUserType", "ALL RANKS EX-SERVICEMAN");
        d.Click("btnSubmit");
        d.Alert("ALERT", "Your authority is informed about your problem.");
        Assert.IsType<Login>(d.Current);
        var problem = d.Server.Store.Problems.Single();
        Assert.Equal(("71100001", "2", "Cannot sign in"), (problem.UserId, problem.UserType, problem.Details));
    }

    // J8: at the first sign-in the user sets an own password and a security question, then signs in to the dashboard.
    [Fact]
    public void FirstSignInSetsOwnPassword()
    {
        using var d = new AppDriver();
        string password = TestAccounts.Register(d, "81100001", 1);
        TestAccounts.SignIn(d, "81100001", password, 1);
        // A wrong user ID and a wrong old password are typed on purpose, so the checks fail one at
        // a time: user ID, then old password, then the unpicked security question, then weak
        // passwords.
        d.Type("txtuserid", "81100009");
        d.Type("txtoldpassword", "wrong");
        d.Type("txtnewpassword", "Own1!pass");
        // The ForALert panel shows once a new password is typed, and it must be closed with OK
        // before going on.
        Assert.True(d.Find<StackLayout>("ForALert").IsVisible);
        d.Tap(d.ByText<View>("OK"));
        d.Type("txtcpassword", "Own1!pass");
        d.Type("txtscqAnswer", "Shillong");
        d.Click("btnSubmit");
        d.Alert("Wrong UserId");
        d.Type("txtuserid", "81100001");
        d.Click("btnSubmit");
        d.Alert("Wrong Input", "Please enter the correct default password.");
        d.Type("txtoldpassword", password);
        d.Click("btnSubmit");
        d.Alert("Security Question");
        d.Pick("secutiryQuestion", "In which town were you born?");
        foreach (var weak in new[] { "Own1!p", "own1!password" })   // under 8 characters; 13 without a capital
        {
            d.Type("txtnewpassword", weak);
            d.Type("txtcpassword", weak);
            d.Click("btnSubmit");
            d.Alert("Error");
        }
        d.Type("txtnewpassword", "Own1!pass");
        d.Type("txtcpassword", "Own1!pass");
        d.Click("btnSubmit");
        d.Alert("Success");
        Assert.IsType<Login>(d.Current);
        // After the change, the default password is refused.
        TestAccounts.SignIn(d, "81100001", password, 1);
        d.Alert("Wrong Credentials");
        TestAccounts.SignIn(d, "81100001", "Own1!pass", 1);
        Assert.IsType<MainCustomDashboard>(d.Current);
    }

    // J9: from the dashboard's side menu, the password is changed with the old password and the stored answer.
    [Fact]
    public void ChangePasswordFromDashboard()
    {
        using var d = new AppDriver();
        TestAccounts.SignInToDashboard(d, "91100001", 2);
        int sq;
        // Saves the user's question ID and clears it to 0, so the page cannot fetch the stored
        // answer; it is restored further down.
        lock (d.Server.Store.Lock) { var user = d.Server.Store.FindUser("91100001"); sq = user.SqId; user.SqId = 0; }
        // Entry 9 is the menu's change-password entry, which the later assert on ChangePassword
        // confirms.
        d.ChooseMenuItem(i => i.Id == 9);
        d.Alert("Error");                                   // the stored answer could not be had
        d.Type("txtuserid", "91100001");
        d.Type("txtoldpassword", TestAccounts.OwnPassword);
        d.Type("txtnewpassword", "Second2@");
        d.Tap(d.ByText<View>("OK"));
        d.Type("txtcpassword", "Second2@");
        // With the question ID cleared, any answer is refused with the Security Answer alert.
        d.Type("txtscqAnswer", "Army School");
        d.Click("btnSubmit");
        d.Alert("Security Answer");
        lock (d.Server.Store.Lock) d.Server.Store.FindUser("91100001").SqId = sq;
        d.ChooseMenuItem(i => i.Id == 9);
        Assert.IsType<ChangePassword>(d.Current);
        Assert.Equal("Q. What is the name of your first school?", d.Find<Label>("lblsecurityquestion").Text);
        d.Type("txtuserid", "91100001");
        // The old password is checked before the security answer, so the answer below is not yet
        // tested.
        d.Type("txtoldpassword", "Wrong1!x");
        d.Type("txtnewpassword", "Second2@");
        d.Tap(d.ByText<View>("OK"));
        d.Type("txtcpassword", "Second2@");
        d.Type("txtscqAnswer", "Army School");
        d.Click("btnSubmit");
        d.Alert("Wrong Input", "Please enter the correct old password.");
        d.Type("txtoldpassword", TestAccounts.OwnPassword);
        d.Click("btnSubmit");
        // The correct old password now passes, and "Army School" is refused as the wrong answer.
        d.Alert("Security Answer");
        // The stored answer typed in upper case is accepted, so the answer check ignores letter
        // case.
        d.Type("txtscqAnswer", TestAccounts.Answer.ToUpper());
        d.Click("btnSubmit");
        d.Alert("Success");
        // Signing in with the changed password reaches the dashboard directly, because the
        // question is already set.
        TestAccounts.SignIn(d, "91100001", "Second2@", 2);
        Assert.IsType<MainCustomDashboard>(d.Current);
    }
}
