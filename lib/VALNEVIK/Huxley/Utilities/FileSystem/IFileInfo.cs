/*
 * The name and attributes of a file, as returned by GetFileInfo.
 */
using System.IO;

namespace VALNEVIK.Huxley.Utilities.FileSystem
{
    public interface IFileInfo
    {
        string Name { get; }
        FileAttributes Attributes { get; }
    }
}
