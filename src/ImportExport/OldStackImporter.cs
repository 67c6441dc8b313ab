/*
 * Runs a file import for a company file and writes its outcome to a log file. PerformImport counts
 * the file's lines for progress, opens the file, and passes the parsed records, mappings and
 * parameters to the settings' import service. Each result the service yields goes into
 * settings.ImportResults and updates the Tracker. The Tracker status moves from Preparing to
 * Processing and ends as Completed, Cancelled or Failed. The log file gets either an exception's
 * text or, when a run reaches the end of PerformImport, a summary built from the collected
 * results.
 */
namespace VALNEVIK.Huxley.UI.Controllers.ImportExport
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using VALNEVIK.Huxley.API;
    using VALNEVIK.Huxley.API.Core;
    using VALNEVIK.Huxley.API.Core.Validation;
    using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
    using VALNEVIK.Huxley.API.Services.Helpers.ImportExportService;
    using VALNEVIK.Huxley.UI.API.Base;
    using VALNEVIK.Huxley.UI.Utilities;

    public class OldStackImporter : StackImporterBase
    {
        private readonly IUIContext _context;

        public OldStackImporter(ICompanyFile companyFile, IUIContext context)
            : base(companyFile)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            _context = context;
        }

        protected override void PerformImport(IImportExportSettings settings)
        {
            Tracker.Status = ImportStatus.Preparing;

            try
            {
                // The total is the raw line count from a separate read of the file, done before
                // the import stream is opened.
                Tracker.UpdateTotalCounts(ImportRecordCountingStatus.LineCount, GetTotalRecordCount(settings));

                using (var sr = new FileStream(settings.ImportFileName, FileMode.Open, FileAccess.Read))
                {
                    using (var recordsToImport = this.OpenImportData(settings, sr))
                    {
                        // The service receives the UI context's cache before ImportData starts
                        // producing results.
                        settings.ImportService.Cache = _context.Cache;
                        Tracker.Status = ImportStatus.Processing;
                        try
                        {
                            // Results are consumed as they are yielded, and the token is checked
                            // after each one is recorded, so a cancel takes effect between
                            // records.
                            foreach (var result in settings.ImportService.ImportData(
                                        recordsToImport,
                                        settings.GetBLImportMappings(),
                                        settings.GetImportParameters(),
                                        false))
                            {
                                settings.ImportResults.Add(result);
                                Tracker.UpdateProgress(settings.ImportResults.Count, result);

                                if (Tracker.CancellationToken.IsCancellationRequested)
                                {
                                    break;
                                }
                            }
                        }
                        catch (HuxleyImportException ex)
                        {
                            // A HuxleyImportException ends the loop, and its validation results
                            // become one ImportResult with no record lines. Its messages can reach
                            // the log but add no failed-record lines, and the run still ends as
                            // Completed or Cancelled.
                            var result = new ImportResult(ex.ValidationResults, null);
                            settings.ImportResults.Add(result);
                            Tracker.UpdateProgress(settings.ImportResults.Count, result);
                        }
                        catch (HuxleyApplicationException ex)
                        {
                            // An application error marks the run Failed and writes the exception
                            // to the log before rethrowing, so no summary is written for this run.
                            Tracker.Status = ImportStatus.Failed;
                            SaveImportExceptionToLogFile(settings, ex);
                            throw;
                        }

                        recordsToImport.Close();
                    }

                    sr.Close();
                    // Only the token decides the final status here, so a run cut short by a
                    // HuxleyImportException still ends as Completed unless cancellation was
                    // requested.
                    Tracker.Status = Tracker.CancellationToken.IsCancellationRequested
                        ? ImportStatus.Cancelled
                        : ImportStatus.Completed;
                }
            }
            catch (IOException ioException)
            {
                // Every IOException from the try block is logged. If the message contains both
                // phrases, it is shown as a warning and execution continues to the summary write
                // below, which overwrites the exception text in the same log file. If only the
                // first phrase matches, the exception is neither shown nor rethrown. Any other
                // IOException is rethrown.
                Tracker.Status = ImportStatus.Failed;
                this.SaveImportExceptionToLogFile(settings, ioException);
                if (ioException.Message.Contains("The process cannot access the file"))
                {
                    if (ioException.Message.Contains("because it is being used by another process"))
                    {
                        MessageBoxAlert.Show(MessageBoxAlertType.Warning, ioException.Message, MessageBoxAlertButtons.OK);
                    }
                }
                else
                {
                    throw;
                }
            }
            catch (Exception)
            {
                // Other exceptions only set Failed and rethrow; nothing is written to the log
                // here.
                Tracker.Status = ImportStatus.Failed;
                throw;
            }

            this.SaveImportResultToLogFile(settings, false);
        }

        // get total record count. 
        #region Help Methods
        private int GetTotalRecordCount(IImportExportSettings dataRecord)
        {
            // Every line counts, including a header line and blank lines. An empty file gives 0; a
            // header plus three data rows gives 4.
            int result = 0;
            using (StreamReader sr = new StreamReader(dataRecord.ImportFileName))
            {
                while (sr.ReadLine() != null)
                {
                    result++;
                }
            }

            return result;
        }

        /// <summary>
        /// A header is assumed only for OutOrderHeader. Tab and Csv map to the service's "TAB" and
        /// "CSV" format names, and any other format passes string.Empty. The caller disposes the
        /// returned context.
        /// </summary>
        private IImportExportContext OpenImportData(IImportExportSettings dataRecord, Stream sr)
        {
            var hasHeader = dataRecord.ImportFirstLineContent == ImportFirstLine.OutOrderHeader;
            var format = dataRecord.ImportFileFormat == ImportFileFormat.Tab ? "TAB" : dataRecord.ImportFileFormat == ImportFileFormat.Csv ? "CSV" : string.Empty;

            return dataRecord.ImportService.OpenData(sr, format, hasHeader);
        }

        /// <summary>
        /// Overwrites the log with the three record counts. If any error or warning result carries
        /// record lines, it then adds a deduplicated message summary and each failed record's
        /// lines. Nothing is written when the log file's directory does not exist.
        /// </summary>
        private void SaveImportResultToLogFile(IImportExportSettings dataRecord, bool isReceiveFromAccountant)
        {
            if (!Directory.Exists(Path.GetDirectoryName(dataRecord.ImportLogFileName)))
            {
                return;
            }

            using (var sw = new StreamWriter(dataRecord.ImportLogFileName))
            {
                sw.WriteLine("{0} records imported without errors.", dataRecord.ImportRecordsWithoutError);
                sw.WriteLine("{0} records imported with warnings.", dataRecord.ImportRecordsWithWarning);
                sw.WriteLine("{0} records skipped.", dataRecord.ImportRecordsSkipped);

                var parsedErrorMessages = new List<KeyValuePair<int, string>>();
                var failedRecordList = new List<string>();

                // Tab imports use a tab between the key and the record text; every other format
                // uses a comma.
                var delimiter = dataRecord.ImportFileFormat == ImportFileFormat.Tab ? "\t" : ",";

                foreach (var aResult in dataRecord.ImportResults.Where(x => x.Type == ImportResultType.ValidationError || x.Type == ImportResultType.ValidationWarning))
                {
                    var parsedError = aResult.ParseValidationResultForLogging(
                        _context.ProductProfile, isReceiveFromAccountant);

                    // A message is kept once per identical key and text pair, but every result
                    // still contributes its record lines.
                    if (!parsedErrorMessages.Any(x => x.Key == parsedError.Key && x.Value == parsedError.Value))
                    {
                        parsedErrorMessages.Add(parsedError);
                    }

                    if (aResult.RecordLines != null)
                    {
                        // The first line of a record is prefixed with the message key and
                        // delimiter, and later lines with the delimiter only. With key 5, a tab,
                        // and lines "A" and "B", this gives "5\tA" then "\tB".
                        var left = 0;
                        foreach (var stringline in aResult.RecordLines)
                        {
                            left++;

                            if (left == 1)
                            {
                                failedRecordList.Add(string.Format("{0}{1}{2}", parsedError.Key, delimiter, stringline));
                            }
                            else
                            {
                                failedRecordList.Add(string.Format("{0}{1}", delimiter, stringline));
                            }                            
                        }
                    }
                }

                // The summary section is written only when at least one record line was collected.
                // Messages from results without record lines appear only if some other result
                // supplied lines.
                if (failedRecordList.Count > 0)
                {
                    sw.WriteLine();
                    sw.WriteLine("Summary of errors");

                    // Negative keys come first, then zero and positive keys, each group ordered by
                    // absolute value: keys 3, -1, -4, 0 are written as -1, -4, 0, 3.
                    foreach (var aError in parsedErrorMessages.OrderBy(x => x.Key < 0 ? 0 : 1).ThenBy(x => Math.Abs(x.Key)))
                    {
                        sw.WriteLine(aError.Value);
                    }

                    sw.WriteLine();
                    foreach (var stringline in failedRecordList)
                    {
                        sw.WriteLine(stringline);
                    }
                }

                sw.Flush();
                sw.Close();
            }
        }

        /// <summary>
        /// Writes the exception's full text over the log file. A missing directory skips the write,
        /// and any error while writing is ignored, so the caller's rethrow still happens.
        /// </summary>
        private void SaveImportExceptionToLogFile(IImportExportSettings dataRecord, Exception ex)
        {
            if (!Directory.Exists(Path.GetDirectoryName(dataRecord.ImportLogFileName)))
            {
                return;
            }

            try
            {
                using (var sw = new StreamWriter(dataRecord.ImportLogFileName))
                {
                    sw.WriteLine(ex);
                    sw.Flush();
                    sw.Close();
                }
            }
            catch
            {

            }
        }
        #endregion
        
        /// <summary>
        /// Builds a result from an exception's validation results. Type is ValidationError if any
        /// result has Error severity, otherwise ValidationWarning if any has Warning, otherwise
        /// Success. Record lines are kept only for non-Success results and a non-null records
        /// argument, so RecordLines stays null otherwise. A null validationResults argument throws
        /// from the Count calls.
        /// </summary>
        private class ImportResult : IImportResult
        {
            public IEnumerable<IValidationResult> ValidationResults { get; private set; }

            public ImportResultType Type
            {
                get;
                set;
            }

            public IEnumerable<string> RecordLines { get; private set; }

            public ImportResult(IEnumerable<IValidationResult> validationResults, IEnumerable<string> records)
            {
                this.ValidationResults = validationResults;
                if (validationResults.Count(x => x.Severity == Severity.Error) > 0)
                {
                    this.Type = ImportResultType.ValidationError;
                }
                else if (validationResults.Count(x => x.Severity == Severity.Warning) > 0)
                {
                    this.Type = ImportResultType.ValidationWarning;
                }
                else
                {
                    this.Type = ImportResultType.Success;
                }

                if (records != null && this.Type != ImportResultType.Success)
                {
                    this.RecordLines = records;
                }
            }
        }
    }
}
