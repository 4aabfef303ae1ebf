/*
 * Drives the sign-in page through AppDriver against the test server, with accounts made by
 * TestAccounts, covering each way a sign-in is refused and the first sign-in with the SMS
 * password.
 */
using System;
using LormeLin;
using LormeLin.Pages;
using Xunit;

public class SignInTests
{
    // J2: empty fields, a wrong password, an expired registration, and the default password that leads to ChangePassword(1).
    [Fact]
    public void SignInChecksCredentialsExpiryAndDefaultPassword()
    {
        using var d = new AppDriver();
        d.Click("btnlogin");
        d.Alert("Login", "Please Enter All Credentials");

        string password = TestAccounts.Register(d, "21100001", 1);
        TestAccounts.SignIn(d, "21100001", password + "x", 1);
        d.Alert("Wrong Credentials");
        // The right password still fails when the picked user type (3, officer) differs from the
        // type registered (1).
        TestAccounts.SignIn(d, "21100001", password, 3);
        d.Alert("Wrong Credentials");

        string old = TestAccounts.Register(d, "21100002", 1);
        // Moving the registration date back 367 days makes the account count as expired at
        // sign-in.
        lock (d.Server.Store.Lock) d.Server.Store.FindUser("21100002").RegisterDate = DateTime.Today.AddDays(-367);
        TestAccounts.SignIn(d, "21100002", old, 1);
        d.Alert("REGISTRATION EXPIRED");
        Assert.IsType<Login>(d.Current);

        // The SMS default password signs in but lands on ChangePassword, not the dashboard.
        TestAccounts.SignIn(d, "21100001", password, 1);
        Assert.IsType<ChangePassword>(d.Current);
        Assert.Equal("Default Password", d.Find<Xamarin.Forms.Label>("lbloldpassword").Text);
    }
}
