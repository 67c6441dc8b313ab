/*
 * The name and attributes of a directory, as returned by GetDirectoryInfo.
 */
using System.IO;

namespace VALNEVIK.Huxley.Utilities.FileSystem
{
    public interface IDirectoryInfo
    {
        string Name { get; }
        FileAttributes Attributes { get; }
    }
}
