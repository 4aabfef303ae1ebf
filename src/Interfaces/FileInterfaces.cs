using System.IO;
using System.Threading.Tasks;

namespace LormeLin.Interfaces
{
    /// <summary>Saves a file on the device: mode "download" keeps it in GALVAVEL/Documents, "view" in GALVAVEL/Temp. Returns the full path, or null.</summary>
    public interface ILocalFileProvider
    {
        Task<string> SaveFileToDisk(Stream data, string fileName, string mode);
    }

    /// <summary>Opens a saved file in the device's viewer.</summary>
    public interface IOpenFileFromStorage
    {
        Task OpenFile(string path);
    }
}
