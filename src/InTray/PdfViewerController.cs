/*
 * Downloads in-tray documents to the local temp folder and opens them. Each call first clears
 * stale temp files, creates a downloader from the context and defaults an empty service name to
 * S3FileDownloader.InTrayService. It then either opens one PDF with its associated application or
 * downloads the original files of several documents.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Context;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.UI.Controllers.InTray
{
    /// <summary>
    /// Controller responsible for loading the pdf viewer
    /// </summary>
    public class PdfViewerController
    {
        private readonly Func<IPdfViewerContext, IS3FileDownloader> _fnS3;

        public PdfViewerController(IUICompanyFile companyFile) : 
            this(a => new S3FileDownloader(a))
        {
            Context = new PdfViewerContext(companyFile);
        }

        internal PdfViewerController(Func<IPdfViewerContext, IS3FileDownloader> fnS3)
        {
            _fnS3 = fnS3;
        }

        public IPdfViewerContext Context { get; }

        /// <summary>
        /// Open the downloaded PDF with default pdf reader
        /// </summary>
        public void OpenReader(string documentId, string serviceName)
        {
            S3FileDownloader.CleanUpTempFiles();
            var s3 = _fnS3.Invoke(this.Context);
            serviceName = string.IsNullOrEmpty(serviceName) ? S3FileDownloader.InTrayService : serviceName;
            FileLocation = s3.DownLoadFile(documentId, serviceName);
            // The downloader returns null when the download fails, and File.Exists is false for
            // null, so nothing is opened while FileLocation still records the null.
            if (File.Exists(FileLocation))
            {
                Process.Start(FileLocation);
            }
        }

        /// <summary>
        /// Returns the original files attached to this document.
        /// </summary>
        public List<string> DownloadS3Files(List<IDocument> documents, string serviceName)
        {
            S3FileDownloader.CleanUpTempFiles();
            var s3 = _fnS3.Invoke(this.Context);
            serviceName = string.IsNullOrEmpty(serviceName) ? S3FileDownloader.InTrayService : serviceName;
            // Returns one path per document in input order; a failed download leaves null at that
            // position.
            return documents.Select(document => s3.DownLoadOriginalFile(document.DocumentId, document.FileName, serviceName)).ToList();
        }

        public string FileLocation { get; private set; }

        public static void CleanUpTempFiles()
        {
            // Starts the cleanup on a task and returns without waiting for it.
            Task.Factory.StartNew(S3FileDownloader.CleanUpTempFiles);
        }
    }
}
