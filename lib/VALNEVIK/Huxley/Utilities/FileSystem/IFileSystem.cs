namespace VALNEVIK.Huxley.Utilities.FileSystem
{
    /// <summary>The file system, so tests can pass their own.</summary>
    public interface IFileSystem
    {
        bool DirectoryExists(string path);
        bool Exist(string path);
    }
}
