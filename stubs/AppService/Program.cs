// Stand-in for the app's backend server: `dotnet run --project stubs/AppService -- --urls http://127.0.0.1:8085`
// starts it with data.json and runs until Ctrl+C or SIGTERM; it prints its URL and each SMS it would send.
using System.Runtime.InteropServices;
using AppService;

int at = Array.IndexOf(args, "--urls");
using var server = Server.Start(at >= 0 && at + 1 < args.Length ? args[at + 1] : "http://127.0.0.1:8085");
Console.WriteLine("Listening on " + server.Url);
var stop = new ManualResetEventSlim();
using var interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Set(); });
using var terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); });
stop.Wait();
