namespace VALNEVIK.Huxley.Utilities.FileSystem
{
    /// <summary>The file system, so tests can pass their own.</summary>
    public interface IFileSystem
    {
        bool DirectoryExists(string path);
        bool Exist(string path);
        bool IsPathRooted(string path);
        string ReadAllText(string path);
    }
}
