// The app's start on this machine: what the phone's platform head (MainActivity and its platform services) does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using HeadlessForms;
using LormeLin.Interfaces;
using Xamarin.Forms;

namespace LormeLin.Host
{
    public static class Startup
    {
        /// <summary>Paths the app asked to open in a viewer (newest last).</summary>
        public static readonly List<string> OpenedFiles = new List<string>();

        /// <summary>Forms.Init, the platform's services, and the backend's address.</summary>
        public static void Init(string restUrl)
        {
            Platform.Init();
            OpenedFiles.Clear();
            DependencyService.Register<ILocalFileProvider, LocalFileProvider>();
            DependencyService.Register<IOpenFileFromStorage, OpenFileFromStorage>();
            App.RestUrl = restUrl;
        }

        /// <summary>LoadApplication(new App()) and the activity's start.</summary>
        public static App StartApp()
        {
            App app = null;
            Platform.Run(() => app = new App());
            Platform.Start(app);
            return app;
        }
    }

    /// <summary>Saves under the device's storage: "download" in GALVAVEL/Documents, "view" in GALVAVEL/Temp.</summary>
    public class LocalFileProvider : ILocalFileProvider
    {
        public async Task<string> SaveFileToDisk(Stream data, string fileName, string mode)
        {
            try
            {
                string dir = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "GALVAVEL", mode == "download" ? "Documents" : "Temp");
                Directory.CreateDirectory(dir);
                string path = Path.Combine(dir, fileName);
                using (var file = File.Create(path)) await data.CopyToAsync(file);
                return path;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>There is no viewer app here: says which file it would open.</summary>
    public class OpenFileFromStorage : IOpenFileFromStorage
    {
        public Task OpenFile(string path)
        {
            Startup.OpenedFiles.Add(path);
            Console.WriteLine("OPEN FILE " + path);
            return Task.CompletedTask;
        }
    }
}
