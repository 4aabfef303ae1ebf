// Stand-in for the app's backend server: hosts its one endpoint, /app_service/appindex.php, on this machine and
// hands each JSON request to the method of Events whose name is the request's eventTyp.
using System.Reflection;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AppService;

public sealed class Server : IDisposable
{
    public const string Path = "/app_service/appindex.php";
    readonly WebApplication app;
    readonly Events events;

    public string Url { get; private set; }
    public Store Store { get; }
    public List<(string Number, string Text)> Sms { get; } = new();

    Server(WebApplication app, Store store)
    {
        this.app = app;
        Store = store;
        events = new Events { Store = store, Sms = Sms };
    }

    /// <summary>Starts the server on url (port 0: a free port); dataFile defaults to data.json beside this assembly.</summary>
    public static Server Start(string url = "http://127.0.0.1:0", string dataFile = null)
    {
        dataFile ??= System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(Server).Assembly.Location), "data.json");
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.Services.AddSingleton<IHostLifetime, HostedQuietly>(); // no hold on the process's signals
        var app = builder.Build();
        app.Urls.Add(url);
        var server = new Server(app, Store.Load(dataFile));
        app.MapPost(Path, server.Handle);
        app.StartAsync().GetAwaiter().GetResult();
        var bound = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        server.Url = bound.TrimEnd('/') + Path;
        return server;
    }

    async Task Handle(HttpContext ctx)
    {
        // The JSON request is the raw body.
        var body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
        var reply = Dispatch(body);
        ctx.Response.ContentType = "application/json";
        await ctx.Response.WriteAsync(reply.ToString(Formatting.None));
    }

    JObject Dispatch(string body)
    {
        string typ = "";
        JObject reply;
        try
        {
            var q = JObject.Parse(body);
            typ = (string)q["eventTyp"] ?? "";
            var m = typeof(Events).GetMethod(typ, BindingFlags.Public | BindingFlags.Instance, new[] { typeof(JObject) });
            if (m == null || m.ReturnType != typeof(JObject))
                reply = new JObject { ["r_code"] = "102", ["r_message"] = "Unknown eventTyp: " + typ };
            else
                lock (Store.Lock)
                    reply = (JObject)m.Invoke(events, new object[] { q });
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("appindex.php " + typ + ": " + (e.InnerException ?? e).Message);
            reply = new JObject { ["r_code"] = "103", ["r_message"] = "Bad request" };
        }
        reply["eventTyp"] ??= typ;
        return reply;
    }

    public void Dispose()
    {
        app.StopAsync().GetAwaiter().GetResult();
        ((IDisposable)app).Dispose();
    }
}

sealed class HostedQuietly : IHostLifetime
{
    public Task WaitForStartAsync(CancellationToken token) => Task.CompletedTask;
    public Task StopAsync(CancellationToken token) => Task.CompletedTask;
}

/// <summary>The backend's operations: one public method per eventTyp, JObject in, JObject out, called under Store.Lock.
/// Each area adds its own partial file Events.Area.cs.</summary>
public partial class Events
{
    public Store Store;
    public List<(string Number, string Text)> Sms;

    /// <summary>The SMS stand-in: keeps the message and prints it, one line, on standard output.</summary>
    void SendSms(string number, string text)
    {
        Sms.Add((number, text));
        Console.WriteLine("SMS " + number + ": " + text);
    }

    /// <summary>A reply with r_code and, when field is given, one more field (r_message, r_msg, r_data, r_response).</summary>
    static JObject Reply(string code, string field = null, JToken value = null)
    {
        var r = new JObject { ["r_code"] = code };
        if (field != null) r[field] = value;
        return r;
    }

    /// <summary>A success reply whose r_data holds data_0, the rows read by position.</summary>
    static JObject Rows(IEnumerable<JToken> rows) =>
        new JObject { ["r_code"] = "0", ["r_data"] = new JObject { ["data_0"] = new JArray(rows) } };

    static string Hash(string text) =>
        Convert.ToHexStringLower(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(text)));
}
