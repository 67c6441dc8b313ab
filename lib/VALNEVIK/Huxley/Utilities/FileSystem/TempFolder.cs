using System;
using System.IO;

namespace VALNEVIK.Huxley.Utilities.FileSystem
{
    /// <summary>A new empty folder in the user's temporary folder, deleted with all it holds when disposed.</summary>
    public sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            FolderPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(FolderPath);
        }

        public string FolderPath { get; }

        public void Dispose()
        {
            if (Directory.Exists(FolderPath))
            {
                Directory.Delete(FolderPath, true);
            }
        }
    }
}
