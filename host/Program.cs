// The program's start, standing in for the phone's platform head (MainActivity): sets up the platform, starts the app against the given backend and runs its main thread.
using System;
using System.Linq;
using System.Threading;
using HeadlessForms;

namespace LormeLin.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int i = Array.IndexOf(args, "--server");
            string url = i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable("LORMELIN_REST_URL");
            if (string.IsNullOrEmpty(url))
            {
                Console.Error.WriteLine("usage: LormeLin.Host --server http://HOST:PORT/app_service/appindex.php  (or set LORMELIN_REST_URL)");
                Console.Error.WriteLine("Lines typed on standard input answer the oldest open dialog (a button's text).");
                return 2;
            }
            Startup.Init(url);
            Platform.PageShown += p => Console.WriteLine("PAGE " + p.GetType().FullName);
            Platform.DialogShown += d => Console.WriteLine($"{d.Kind.ToUpper()} {d.Title} | {d.Message} | [{string.Join("] [", d.Buttons)}]");
            Platform.UriOpened += u => Console.WriteLine("URI " + u);

            bool ended = false;
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; ended = true; };
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string answer = line.Trim();
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        try { Platform.Dialogs.FirstOrDefault(d => !d.Answered)?.Answer(answer); }
                        catch (ArgumentException e) { Console.WriteLine(e.Message); }
                    });
                }
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => ended = true);
            }) { IsBackground = true }.Start();

            Startup.StartApp();
            while (!ended) Platform.RunUntil(() => ended, TimeSpan.FromSeconds(1));
            Platform.Settle(TimeSpan.FromMilliseconds(500), TimeSpan.FromSeconds(10));
            return 0;
        }
    }
}
