using System;
using System.Data.SqlTypes;
using System.IO;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.Compression;
using VALNEVIK.Huxley.Utilities.Retry;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.Huxley.UI.Controllers.Upload
{
    /// <summary>
    /// FileUploadManager manages the upload of files
    /// </summary>
    public class FileUploadManager : IFileUploadManager
    {
        private readonly IFileCompressor _fileCompressor;
        private readonly IBlobClient _blobClient;
        private readonly ICloudFileClientService _cloudFileClientService;
        /// <summary>
        /// 2 and 1000 are passed to RetryAction and used only for the status update. The blob
        /// upload itself is not retried here.
        /// </summary>
        private readonly RetryAction _retryAction;
        /// <summary>
        /// Defaults to the current schema version. Only the schemaVersion constructor overrides it,
        /// and a null there still falls back to current.
        /// </summary>
        private readonly Version _schemaVersion = DatabaseSchemaVersion.Current;
        
        private static readonly ILogger _log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Creates a new instance of FileUploadManager
        /// </summary>
        /// <param name="cloudFileClientService">The service used to facilitate uploads</param>
        public FileUploadManager(ICloudFileClientService cloudFileClientService)
            : this(cloudFileClientService, new FileCompressor(), new BlobClient())
        {
        }

        /// <summary>
        /// Creates a new instance of FileUploadManager. Used for uploading a file for a specific schema version
        /// </summary>
        /// <param name="cloudFileClientService">The service used to facilitate uploads</param>
        /// <param name="schemaVersion">The schema version used to process upload and validate </param>
        public FileUploadManager(ICloudFileClientService cloudFileClientService, Version schemaVersion)
            : this(cloudFileClientService, new FileCompressor(), new BlobClient())
        {
            _schemaVersion = schemaVersion ?? DatabaseSchemaVersion.Current;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileUploadManager"/> class.
        /// </summary>
        /// <param name="cloudFileClientService">The cloud file client service.</param>
        /// <param name="fileCompressor">The file compressor.</param>
        /// <param name="blobClient">The BLOB client.</param>
        public FileUploadManager(ICloudFileClientService cloudFileClientService, IFileCompressor fileCompressor, IBlobClient blobClient)
        {
            _cloudFileClientService = cloudFileClientService;
            _fileCompressor = fileCompressor;
            _blobClient = blobClient;
            _retryAction = new RetryAction(2, 1000);
        }

        /// <summary>
        /// Coordinates the upload of a file
        /// </summary>
        /// <param name="settings">The settings for the upload</param>
        /// <param name="filePath">Path to the file to upload</param>
        /// <returns>The RowKey of the upload</returns>
        public Guid ManageUpload(NewCloudCompanyFileSettings settings, string filePath)
        {
            // The extra empty-string checks are already covered by IsNullOrWhiteSpace.
            if (string.IsNullOrWhiteSpace(settings.SerialNumber) || settings.SerialNumber == string.Empty)
            {
                throw new ArgumentException("serialNumber");
            }

            if (string.IsNullOrWhiteSpace(filePath) || filePath == string.Empty)
            {
                throw new ArgumentNullException("filePath");
            }

            if (string.IsNullOrWhiteSpace(settings.CompanyName) || settings.CompanyName == string.Empty)
            {
                throw new ArgumentException("companyName");
            }

            if (settings.DataFileGuid == Guid.Empty)
            {
                throw new ArgumentException("dataFileGuid");
            }

            // Checked before BeginUploadCompanyFile, so a missing file never opens a cloud upload
            // record.
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException("filePath");
            }
            
            _log.Information("Performing Upload for file {0}.", filePath);

            // The upload is registered before compression. If compression or the blob upload
            // fails, the record stays without a status update.
            var uploadInfo = _cloudFileClientService.BeginUploadCompanyFile(settings, schemaVersion: _schemaVersion);
            var fileResult = string.Empty;

            try
            {
                // Compress returns the path of a temporary compressed file, which is deleted in
                // the finally.
                fileResult = _fileCompressor.Compress(filePath);

                using (Stream fs = File.OpenRead(fileResult))
                {
                    try
                    {
                        _blobClient.UploadBlobStream(uploadInfo.ContainerUri, uploadInfo.SharedAccessKey, fs);
                    }
                    catch (Exception ex)
                    {
                        var errorMessage = string.Format("Failed to upload blob to the container {0}", uploadInfo.ContainerUri);
                        _log.ErrorException(errorMessage, ex);
                        // Rethrown wrapped so the container URI is included in the message.
                        throw new Exception(errorMessage, ex);
                    }
                }

                _log.Information("Upload Stream is completed, updating status.");
                var rowKey = uploadInfo.RowKey;
                // Runs only after the stream is closed and the blob upload has succeeded. The row
                // key is copied into a local for the retry lambda.
                _retryAction.Execute(() => _cloudFileClientService.UpdateUploadStatus(rowKey));

                _log.Information("Upload Completed for file {0}.", filePath);
                return uploadInfo.RowKey;
            }
            finally
            {
                // fileResult stays empty when compression throws. File.Exists returns false for an
                // empty path, so nothing is deleted then.
                if (File.Exists(fileResult))
                {
                    File.Delete(fileResult);

                    _log.Information("Temporary file {0} removed.", fileResult);
                }
            }
        }
    }
}
