using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportService;
using VALNEVIK.Huxley.API.Services.ImportExport;
using VALNEVIK.Huxley.Utilities.Async;

namespace VALNEVIK.Huxley.UI.Controllers.ImportExport
{
    /// <summary>
    /// Imports entities, using the new import stack.
    /// </summary>
    public class NewStackImporter : StackImporterBase
    {
        private readonly IFileImportService _importService;
        private readonly IImportRequestGenerator _requestGenerator;

        private Guid _correlationToken;
        private ImportProgressSnapshot _lastSnapshot;
        private bool _finishedCounting;

        /// <summary>
        ///  Initialise a new instance of <see cref="NewStackImporter"/>.
        /// </summary>
        /// <param name="companyFile">Company to import entities to.</param>
        /// <param name="requestGenerator">The service for preparing requests for <see cref="IFileImportService"/>.</param>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="requestGenerator"/> is null.</exception>
        public NewStackImporter(ICompanyFile companyFile, IImportRequestGenerator requestGenerator)
            : base(companyFile)
        {
            if (requestGenerator == null)
            {
                throw new ArgumentNullException("requestGenerator");
            }

            _requestGenerator = requestGenerator;
            // The service is bound to this company file at construction.
            _importService = companyFile.Application.CreateService<IFileImportService>(companyFile);
        }

        /// <summary>
        /// Initiates & waits for an import.
        /// </summary>
        /// <remarks>
        /// This method updates <see cref="IImportTracker"/> from the <see cref="Tracker"/> property.
        /// </remarks>
        /// <param name="settings">User specified import settings.</param>
        protected override void PerformImport(IImportExportSettings settings)
        {
            // The total is reported as still counting before the request is built, so the UI shows
            // progress during file loading.
            Tracker.Status = ImportStatus.Preparing;

            // Default the import session to counting until we have a response from the services.
            Tracker.UpdateTotalCounts(ImportRecordCountingStatus.Counting, default(int));
            ImportFileRequest request = _requestGenerator.CreateRequest(settings);

            // Support cancelling at this point as the file content call can take an unknown amount of time.
            CancellationToken token = Tracker.CancellationToken;

            // Returning here leaves the status at Preparing, and the service was never contacted,
            // so no cancel call is needed.
            if (token.IsCancellationRequested)
            {
                // A cancel has been issued after the request was created, thus abort.
                return;
            }

            try
            {
                Tracker.Status = ImportStatus.Processing;

                // Initiate the request.
                ImportFileResponse response = _importService.InitiateImportRequest(request);

                // The token identifies this job for all later progress and cancel calls.
                _correlationToken = response.CorrelationToken;

                // Use a new delay for each loop.
                while (ContinueChecking())
                {
                    // Now wait while the request processes.
                    // Handle the event of cancelling while waiting, one second should provide a reasonable balance between polling often
                    // but not too often.
                    Task delay = TaskHelper.Delay(1000 /* 1000ms = 1 second */);

                    try
                    {
                        // Waiting on the token wakes up right away on cancel instead of after the
                        // full second.
                        delay.Wait(token);
                    }
                    catch (OperationCanceledException)
                    {
                        // User has elected to cancel the request.   Let the service know about this.
                        _importService.CancelImport(_correlationToken);
                        // Leaving the loop here skips the final progress call, so the last
                        // snapshot may be out of date.
                        break;
                    }

                    // continue polling for service progress until we have a completed/failed status
                    GetProgress();
                }

                // The log is only kept from the latest snapshot, and only when it is non-empty.
                if (_lastSnapshot != null && _lastSnapshot.LogFile != null && _lastSnapshot.LogFile.Length > 0)
                {
                    Tracker.LogFile = _lastSnapshot.LogFile;

                    // Write out the log file for debugging purposes.
                    SaveLogFile(settings, _lastSnapshot.LogFile);
                }
            }
            catch (Exception)
            {
                // Any service or polling error marks the import failed before being rethrown to
                // the caller.
                Tracker.Status = ImportStatus.Failed;
                throw;
            }
        }

        private void GetProgress()
        {
            if (_lastSnapshot != null)
            {
                // After the first snapshot, only changes since its timestamp are requested, so
                // entity counts arrive as increments.
                _lastSnapshot = _importService.GetImportProgressSince(_correlationToken, _lastSnapshot.TimeStamp);
            }
            else
            {
                _lastSnapshot = _importService.GetImportProgress(_correlationToken);
            }

            // This is a fix to update the count from Counting to Counted or Failed when needed.
            // However there are cases when the job is marked as Complete before counting results reported and NOT update afterwards.
            if (!_finishedCounting)
            {
                // Totals are sent until the first snapshot that is no longer counting; later
                // snapshots never change the total.
                _finishedCounting = !_lastSnapshot.IsCounting;
                var status = _lastSnapshot.IsCounting
                                 ? ImportRecordCountingStatus.Counting
                                 : ImportRecordCountingStatus.Counted;

                Tracker.UpdateTotalCounts(status, _lastSnapshot.TotalEntities);
            }

            // Processed counts are added to the tracker's running total because each snapshot
            // holds only new progress; for example 40 then 25 gives 65.
            Tracker.UpdateProgress(
                Tracker.ProcessedCount + _lastSnapshot.EntitiesProcessed,
                _lastSnapshot.ImportResults != null
                    ? (from ir in _lastSnapshot.ImportResults select MapToResult(ir))
                    : null);
        }

        private bool ContinueChecking()
        {
            // A cancel seen between polls is sent to the service and ends polling without setting
            // the tracker status.
            if (Tracker.CancellationToken.IsCancellationRequested)
            {
                _importService.CancelImport(_correlationToken);
                return false;
            }

            // Before the first poll there is no snapshot, so the loop always runs at least once.
            if (_lastSnapshot == null)
            {
                // We haven't got an update so the job may not have started.
                // Indeed if we didn't get an update then the correlation token is likely incorrect - ergo this should be an exception.
                return true;
            }

            switch (_lastSnapshot.Status)
            {
                case ImportProgressStatus.Processing:
                    return true;

                case ImportProgressStatus.Cancelled:
                    Tracker.Status = ImportStatus.Cancelled;
                    return false;

                case ImportProgressStatus.Failed:
                    Tracker.Status = ImportStatus.Failed;
                    return false;

                case ImportProgressStatus.Completed:
                    Tracker.Status = ImportStatus.Completed;
                    return false;

                // Any status not listed is treated as an unknown job and thrown, which the caller
                // turns into a failed status.
                default:
                    throw new HuxleyApplicationException("Import job not found.");
            }
        }

        private static IImportResult MapToResult(EntityImportResult importResult)
        {
            // Record line numbers are turned into invariant-culture strings so they show the same
            // way in every locale.
            return new ImportResult(
                importResult.Type,
                importResult.RecordLines.Select(l => l.ToString(CultureInfo.InvariantCulture)),
                importResult.ValidationResults != null
                    ? (from vr in importResult.ValidationResults select MapValidationResult(vr))
                    : null);
        }

        private static IValidationResult MapValidationResult(VALNEVIK.Huxley.API.Services.ImportExport.ImportValidationResult importValidationResult)
        {
            return new ImportValidationResult
                       {
                           Code = importValidationResult.Code,
                           PropertyName = importValidationResult.PropertyName,
                           Severity = importValidationResult.Severity
                       };
        }

        /// <summary>
        /// The log is only written when a file name is set and its folder already exists; the
        /// folder is never created and an existing file is overwritten.
        /// </summary>
        private static void SaveLogFile(IImportExportSettings settings, byte[] logFile)
        {
            if (string.IsNullOrWhiteSpace(settings.ImportLogFileName))
            {
                return;
            }

            if (!Directory.Exists(Path.GetDirectoryName(settings.ImportLogFileName)))
            {
                return;
            }

            File.WriteAllBytes(settings.ImportLogFileName, logFile);
        }

        private class ImportResult : IImportResult
        {
            public ImportResultType Type { get; set; }

            public IEnumerable<IValidationResult> ValidationResults { get; private set; }

            public IEnumerable<string> RecordLines { get; private set; }

            public ImportResult(
                ImportResultType resultType,
                IEnumerable<string> recordLines,
                IEnumerable<IValidationResult> validationResults)
            {
                Type = resultType;
                RecordLines = recordLines;
                ValidationResults = validationResults;
            }
        }
    }
}
