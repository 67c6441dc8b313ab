namespace VALNEVIK.Huxley.Utilities.Compression
{
    /// <summary>Zips a file for sending and unzips one received.</summary>
    public interface IFileCompressor
    {
        string Compress(string filePath);
        string Compress(string filePath, string zipFolderPath);
        string Unzip(string zipFilePath);
    }
}
