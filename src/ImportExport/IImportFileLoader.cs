/*
 * Reads a file's contents from a path asynchronously as a byte array.
 */
using System.Threading.Tasks;

namespace VALNEVIK.Huxley.UI.Controllers.ImportExport
{
    public interface IImportFileLoader
    {
        Task<byte[]> GetFileContentsAsync(string filePath);
    }
}
