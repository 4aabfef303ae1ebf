// Stand-in for the Plugin.Media device plug-in. Picking a photo gives the newest image in the device's
// Pictures folder (<external storage>/Pictures), or null when there is none; this machine has no camera.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Small, Medium, Large, Full, MaxWidthHeight, Custom }

    public class PickMediaOptions
    {
        public int CompressionQuality { get; set; } = 100;
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
    }

    public class StoreVideoOptions
    {
        public string Name { get; set; }
        public string Directory { get; set; }
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path) { Path = path; }
        public string Path { get; }
        public Stream GetStream() => File.OpenRead(Path);
        // Each stream is the caller's to dispose; the stand-in holds nothing else to release.
        public void Dispose() { }
    }
}

namespace Plugin.Media
{
    public class MediaImplementation
    {
        static readonly string[] images = { ".jpg", ".jpeg", ".png", ".gif", ".bmp" };
        static readonly string[] videos = { ".mp4", ".3gp", ".mkv", ".webm" };

        public bool IsPickPhotoSupported => true;
        public bool IsPickVideoSupported => true;
        public bool IsCameraAvailable => false;
        public bool IsTakeVideoSupported => false;

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.FromResult(Newest("Pictures", images));

        public Task<MediaFile> PickVideoAsync() => Task.FromResult(Newest("Movies", videos));

        public Task<MediaFile> TakeVideoAsync(StoreVideoOptions options) => Task.FromResult<MediaFile>(null);

        static MediaFile Newest(string folder, string[] extensions)
        {
            var dir = new DirectoryInfo(Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, folder));
            if (!dir.Exists) return null;
            var file = dir.GetFiles().Where(f => extensions.Contains(f.Extension.ToLowerInvariant()))
                .OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault();
            return file == null ? null : new MediaFile(file.FullName);
        }
    }

    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();
    }
}
