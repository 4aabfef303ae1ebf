// Stand-in for the Android.OS platform API (Environment, Process) and the Java.IO.File it returns, which the app calls on a phone.
// External storage is a folder on this machine: LORMELIN_STORAGE, or ~/.lormelin/storage.
using System;
using System.IO;

namespace Java.IO
{
    public class File
    {
        public File(string path) { Path = path; }
        public string Path { get; }
    }
}

namespace Android.OS
{
    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                string path = System.Environment.GetEnvironmentVariable("LORMELIN_STORAGE");
                if (string.IsNullOrEmpty(path))
                    path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), ".lormelin", "storage");
                Directory.CreateDirectory(path);
                return new Java.IO.File(path);
            }
        }
    }

    public static class Process
    {
        /// <summary>What killing the process does; ends the program unless a test observes it instead.</summary>
        public static Action<int> OnKill = pid => System.Environment.Exit(0);

        public static int MyPid() => System.Diagnostics.Process.GetCurrentProcess().Id;

        public static void KillProcess(int pid) => OnKill(pid);
    }
}
