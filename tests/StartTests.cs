using System;
using System.IO;
using System.Linq;
using LormeLin;
using LormeLin.Host;
using Xunit;

public class StartTests
{
    // J1 and J3 through the start's own screen (host/): the version check brings the sign-in page; typed lines show it,
    // get the HELP manual downloaded, say when a line can't be done, set a date on Register, and sign in with a wrong
    // password.
    [Fact]
    public void StartShowsSignInAndDoesTypedActions()
    {
        using var app = new AppDriver();
        TestAccounts.Register(app, "11100009", 1);
        var said = new StringWriter();
        LormeLin.Host.Program.Run(new StringReader(string.Join("\n", "show", "tap HELP", "answer Download", "answer Later", "OK", "tap Nowhere",
            "tap Register New Personnel", "tap Serving JCO/OR", "pick dob 1978-03-15", "show", "back",
            "type txtloginid 11100009", "type txtloginpassword wrong", "pick pickerUserType SERVING JCO/OR", "tap Login")), said);
        var lines = said.ToString().Split(Environment.NewLine);
        Assert.Equal(new[] { "PAGE LormeLin.Login", "PAGE LormeLin.Login", "  QUARENEX" }, lines.Take(3));
        Assert.Contains("  ENTRY txtloginid: ", lines);
        Assert.Contains("  PICKER pickerUserType \"Select User Type\": - [SERVING OFFICER | SERVING JCO/OR | ALL RANKS EX-SERVICEMAN]", lines);
        Assert.Contains("  BUTTON Login", lines);
        Assert.Contains("  HELP", lines);
        Assert.Contains(lines, l => l.StartsWith("SHEET FILE IS READY"));
        Assert.Contains(lines, l => l.StartsWith("CANNOT No button 'Later'"));
        Assert.Contains(lines, l => l.StartsWith("ALERT Downloaded"));
        Assert.Contains("CANNOT 'Nowhere' takes 0 touch(es) on Login", lines);
        Assert.Contains("  DATE dob: 1978-03-15", lines);
        Assert.StartsWith("ALERT Wrong Credentials", lines[^2]);
        Assert.DoesNotContain(lines, l => l.Contains("UPDATE"));
        Assert.False(app.Killed);
        string file = Directory.GetFiles(Path.Combine(app.Storage, "GALVAVEL", "Documents")).Single();
        Assert.Equal("%PDF", new string(File.ReadAllText(file).Take(4).ToArray()));
    }

    // The version check at start: a newer version asks to update (LATER goes on, OK ends the app);
    // a server that can't be reached is said so on the sign-in page.
    [Fact]
    public void StartVersionCheckBranches()
    {
        using var app = new AppDriver();
        lock (app.Server.Store.Lock) app.Server.Store.Data["version"] = "2.2";
        foreach (var (button, killed) in new[] { ("LATER", false), ("OK", true) })
        {
            app.App = Startup.StartApp(); // the app opened again
            app.Pump();
            Assert.Equal("UPDATE AVAILABLE", app.LastDialog.Title);
            app.Answer(button);
            Assert.Equal(killed, app.Killed);
            Assert.IsType<Login>(app.Current);
        }

        using (var gone = AppService.Server.Start()) App.RestUrl = gone.Url;
        app.App = Startup.StartApp();
        app.Pump();
        Assert.Equal("Cannot reach servers", app.LastDialog.Title);
        Assert.IsType<Login>(app.Current);
    }
}
