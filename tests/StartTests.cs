using LormeLin;
using LormeLin.Host;
using Xunit;

public class StartTests
{
    // J1: the app checks its version (2.1 is current) and shows the sign-in page without any notice.
    [Fact]
    public void StartShowsSignInAfterVersionCheck()
    {
        using var app = new AppDriver();
        Assert.IsType<Login>(app.Current);
        Assert.Empty(app.Dialogs);
        Assert.False(app.Killed);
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
