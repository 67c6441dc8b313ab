using System;
using System.IO;
using System.Threading.Tasks;

namespace VALNEVIK.Huxley.UI.Controllers.ImportExport
{
    /// <summary>
    /// Provides operations to load an import out of a storage medium.
    /// </summary>
    public class ImportFileLoader : IImportFileLoader
    {
        /// <summary>
        /// Gets the contents of an import file asynchronously.
        /// </summary>
        /// <remarks>
        /// This method throws a <see cref="NotSupportedException"/> if the file exceeds 2GB.
        /// </remarks>
        /// <param name="filePath">Contents of an import file to load.</param> 
        /// <returns>A task that when complete contains the import file contents.</returns>
        public Task<byte[]> GetFileContentsAsync(string filePath)
        {
            // The stream is disposed by the continuation once the read completes, so a using statement is not used here.
            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            // The buffer is sized from the stream length before the size check, so a file over the
            // limit fails while allocating, before reaching the check.
            byte[] data = new byte[fs.Length];

            if (fs.Length > int.MaxValue)
            {
                fs.Dispose();
                throw new NotSupportedException(
                    string.Format("Import files of up to {0} bytes are supported.", int.MaxValue));
            }

            // A single read of the whole length is requested; the bytes actually read are not
            // compared to the buffer size.
            var readTask = Task<int>.Factory.FromAsync(fs.BeginRead, fs.EndRead, data, 0, (int) fs.Length, null);

            // The stream is closed in the continuation whether the read succeeded or faulted; a
            // faulted read surfaces when the result is taken.
            return readTask.ContinueWith((t) =>
                {
                    fs.Flush();
                    fs.Dispose();

                    t.GetAwaiter().GetResult();

                    return data;
                }, TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}
