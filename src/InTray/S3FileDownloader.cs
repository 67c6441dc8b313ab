using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using VALNEVIK.Huxley.Utilities.RestClient;
using Exception = System.Exception;

namespace VALNEVIK.Huxley.UI.Controllers.InTray
{
    /// <summary>
    /// Downloads stored documents into a fixed temp subfolder. An existing file with the same name
    /// is reused instead of downloaded again.
    /// </summary>
    public class S3FileDownloader : IS3FileDownloader
    {
        public const string InTrayService = "billflow";
        public const string DocumentStorageService = "alexandria";
        // ReSharper disable once InconsistentNaming
        internal const string DownloadFileExtension = ".arlsmartdoc.pdf";
        internal const string SmartDocumentsTempDirectory = "ArlSmartDocs";

        private readonly Func<string, IHttpRestClient> _buildRestClientFunc;
        private readonly Func<Stream, byte[]> _unzipStreamFunc;
        private readonly IPdfViewerContext _context;
        private readonly Action<string, byte[]> _writeFileFunc;
        private readonly Func<string> _getTempPathFunc;
        private readonly Func<string, bool> _checkIfFileExistsFunc;

        internal S3FileDownloader(Func<string, IHttpRestClient> buildRestClientFunc, Func<Stream, byte[]> unzipStreamFunc, IPdfViewerContext context, Action<string, byte[]> writeFileFunc, Func<string> getTempPathFunc, Func<string, bool> checkIfFileExistsFunc)
        {
            _buildRestClientFunc = buildRestClientFunc;
            _unzipStreamFunc = unzipStreamFunc;
            _context = context;
            _writeFileFunc = writeFileFunc;
            _getTempPathFunc = getTempPathFunc;
            _checkIfFileExistsFunc = checkIfFileExistsFunc;
        }

        public S3FileDownloader(IPdfViewerContext context) : 
            this(uri => new HttpRestClient(uri), DecompressGzipStream, context, WriteFile, GetTempDataFolder, File.Exists)
        {
        }

        /// <summary>
        /// The stream is read in 4 KB chunks until Read returns 0. Disposing the GZipStream also
        /// disposes the source stream.
        /// </summary>
        private static byte[] DecompressGzipStream(Stream gzippedStream)
        {
            using (var unzippedStream = new GZipStream(gzippedStream, CompressionMode.Decompress))
            {
                var buffer = new byte[4096];
                using (var ms = new MemoryStream())
                {
                    int read;
                    do
                    {
                        read = unzippedStream.Read(buffer, 0, 4096);
                        if (read > 0)
                        {
                            ms.Write(buffer, 0, read);
                        }
                    } while (read > 0);
                    return ms.ToArray();
                }
            }
        }

        private static void WriteFile(string filename, byte[] fileContent)
        {
            var directory = Path.GetDirectoryName(filename);
            if (directory != null && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            File.WriteAllBytes(filename, fileContent);
        }

        /// <summary>
        /// Gets the document by Id from the given document service, falling back to the other service,
        /// and saves the file from the generated url to the download file location.
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="documentServiceName">This is the name of document service provider</param>
        private string LoadPdfData(string documentId, string documentServiceName)
        {
            // Path.GetFileName keeps only the last segment, so an id containing path separators
            // cannot write outside the temp folder.
            var f = Path.Combine(_getTempPathFunc(), Path.GetFileName($"{documentId}{DownloadFileExtension}"));
            return LoadFileData(documentId, documentServiceName, f);
        }

        /// <summary>
        /// Gets the attached document by Id in its original format from the given document service, falling back to the other service,
        /// and saves the file from the generated url to the download file location.
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="documentServiceName">This is the name of document service provider</param>
        /// <param name="fileNameWithExtension">This is the name of file that we want to store</param>
        private string LoadAttachment(string documentId, string documentServiceName ,string fileNameWithExtension)
        {
            var f = Path.Combine(_getTempPathFunc(), Path.GetFileName(documentId), Path.GetFileName(fileNameWithExtension));
            return LoadFileData(documentId, documentServiceName, f, true);
        }

        private string LoadFileData (string documentId, string documentServiceName, string filename, bool useOriginalFormat = false)
        {
            // A cached file returns at once with no network call. It is never refreshed while it
            // exists.
            if (_checkIfFileExistsFunc(filename))
            {
                return filename;
            }

            var container = GetContainerFromAllLocations(documentId, documentServiceName, useOriginalFormat);

            // Neither service supplied a URL, so null tells the caller nothing was downloaded.
            if (container.FileUrl == null)
            {
                return null;
            }

            using (var httpClient = _buildRestClientFunc(container.FileUrl))
            {
                var task = httpClient.Get(container.FileUrl);
                // Waits up to five minutes and throws on a non-success status. The public callers
                // catch this and return null.
                task.WaitForResponseAndEnsureSuccess(TimeSpan.FromMinutes(5));
                // The body is decompressed manually only when the response declares gzip encoding.
                var result = task.Result.Content.Headers.ContentEncoding.Contains("gzip")
                    ? _unzipStreamFunc(task.Result.Content.ReadAsStreamAsync().Result)
                    : task.Result.Content.ReadAsByteArrayAsync().Result;
                
                _writeFileFunc(filename, result);
            }
            return filename;
        }

        /// <summary>
        /// Returns a composite object containing a url for downloading a smart or original document
        /// </summary>
        /// <param name="documentId">The document id we want to load</param>
        /// <param name="serviceName">The service that stores the document</param>
        /// <param name="useOriginalFormat">Returns either a smart document or an original format attachment. Only applied to alexandria documents.</param>
        private IPdfViewerContainer GetContainerFromAllLocations (string documentId , string serviceName, bool useOriginalFormat = false )
        {
            var container = GetContainer(documentId, serviceName, useOriginalFormat);

            if (container != null && container.FileUrl != null)
            {
                return container;
            }
            
            // Falls back to the other service. An empty or unknown name is tried as InTrayService
            // first, because GetContainer's default branch also uses it.
            var otherService = serviceName == InTrayService 
                || string.IsNullOrEmpty(serviceName)
                    ? DocumentStorageService
                    : InTrayService;

            return GetContainer(documentId, otherService, useOriginalFormat);
        }

        /// <summary>
        /// Returns a composite object containing a url for downloading a smart or original document
        /// </summary>
        private IPdfViewerContainer GetContainer(string documentId, string serviceName, bool useOriginalFormat = false)
        {
            switch (serviceName)
            {
                case InTrayService:
                    return _context.GetCompositeObjectByDocumentIdViaBillFlow(documentId);

                case DocumentStorageService:
                    return useOriginalFormat
                        ? _context.GetCompositeObjectByDocumentIdViaAlexandriaOriginal(documentId)
                        : _context.GetCompositeObjectByDocumentIdViaAlexandria(documentId);

                default:
                    return _context.GetCompositeObjectByDocumentIdViaBillFlow(documentId);
            }
        }
        /// <summary>
        /// Download the pdf and save it to the temp directory
        /// </summary>
        public string DownLoadFile(string documentId, string serviceName)
        {
            try
            {
                return LoadPdfData (documentId, serviceName);
            }
            catch (Exception exception)
            {
                var logger = LogManager.GetCurrentClassLogger();
                logger.LogException(LogLevel.Error, "Smart Document download file failed", exception);
                return null;
            }
        }

        /// <summary>
        /// Download the original file and save it to the temp directory
        /// </summary>
        public string DownLoadOriginalFile(string documentId, string fileNameWithExtension, string serviceName)
        {
            try
            {
                return LoadAttachment(documentId, serviceName, fileNameWithExtension);
            }
            catch (Exception exception)
            {
                var logger = LogManager.GetCurrentClassLogger();
                logger.LogException(LogLevel.Error, "Smart Document download file failed", exception);
                return null;
            }
        }

        /// <summary>
        /// Returns true when exclusive read-write access fails. This includes a file that has
        /// vanished.
        /// </summary>
        protected static bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            try
            {
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                stream?.Close();
            }

            //file is not locked
            return false;
        }

        public static void CleanUpTempFiles()
        {
            var tempDataFolder = GetTempDataFolder();
            if (!Directory.Exists(tempDataFolder))
            {
                return;
            }

            var files = Directory.GetFiles(tempDataFolder, $"*{DownloadFileExtension}")
                .Select(a => new FileInfo(a))
                .Where(FileReadyForCleanUp)
                .ToList();

            foreach (var file in files)
            {
                try
                {
                    file.Delete();
                }
                catch (Exception e)
                {
                    var logger = LogManager.GetCurrentClassLogger();
                    logger.LogException(LogLevel.Error, "Smart Document Delete temp file failed", e);
                }
            }
        }

        /// <summary>
        /// We only delete files that are more than one hours old
        /// </summary>
        internal static bool FileReadyForCleanUp(FileInfo file)
        {
            // Age is measured by last access time in UTC. For example, a file last read 61 minutes
            // ago is deleted, and one read 59 minutes ago is kept.
            var oneHoursAgo = DateTime.UtcNow.AddHours(-1);
            return file.LastAccessTimeUtc < oneHoursAgo;
        }

        internal static string GetTempDataFolder()
        {
            var tempDataFolder = Path.GetTempPath();
            return Path.Combine(tempDataFolder, SmartDocumentsTempDirectory);
        }
    }
}
