/*
 * Writes the import log after an import run. DeleteExistingLogFile clears an earlier log.
 * SaveImportResultToLogFile then writes the counts kept in the settings and every non-success
 * result, each reason turned into a code and a text by ParseValidationResultForLogging.
 * SaveImportExceptionToLogFile writes a whole exception instead. Both writers use only the
 * settings' log path and replace whatever file is there.
 */
using System;
using System.IO;
using System.Linq;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportService;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.ApplicationServices.ImportExport.Import
{
    /// <summary>
    /// The import log: the counts of records imported, warned and skipped, a summary of the
    /// reasons, then each refused or warned record's lines under its reason's code. Nothing is
    /// written when the log's folder doesn't exist.
    /// </summary>
    public static class ImportLog
    {
        public static void DeleteExistingLogFile(IImportExportSettings settings)
        {
            if (File.Exists(settings.ImportLogFileName))
            {
                File.Delete(settings.ImportLogFileName);
            }
        }

        public static void SaveImportResultToLogFile(IImportExportSettings settings, IUIProductProfile productProfile, bool isReceiveFromAccountant)
        {
            if (!Directory.Exists(Path.GetDirectoryName(settings.ImportLogFileName)))
            {
                return;
            }
            // Tab-format imports get a tab-separated log; every other format gets commas.
            var delimiter = settings.ImportFileFormat == ImportFileFormat.Tab ? "\t" : ",";
            // Only warned and refused results are logged. A result with null RecordLines gets an
            // empty array, so its reason still reaches the summary but it adds no lines. ToList
            // runs the parsing once, because the list is read twice below.
            var logged = settings.ImportResults.Where(r => r.Type != ImportResultType.Success)
                .Select(r => new { Reason = r.ParseValidationResultForLogging(productProfile, isReceiveFromAccountant), Lines = r.RecordLines ?? new string[0] })
                .ToList();
            // A StreamWriter opened with just a path overwrites any existing file rather than
            // appending to it.
            using (var log = new StreamWriter(settings.ImportLogFileName))
            {
                log.WriteLine("{0} records imported without errors.", settings.ImportRecordsWithoutError);
                log.WriteLine("{0} records imported with warnings.", settings.ImportRecordsWithWarning);
                log.WriteLine("{0} records skipped.", settings.ImportRecordsSkipped);
                if (logged.Any())
                {
                    log.WriteLine();
                    log.WriteLine("Summary of errors");
                    // Distinct drops repeated reasons. Negative codes then come first, and each
                    // group is ordered by absolute value: codes 3, -1, 2 and -5 print as -1, -5,
                    // 2, 3.
                    foreach (var reason in logged.Select(l => l.Reason).Distinct().OrderBy(r => r.Key < 0 ? 0 : 1).ThenBy(r => Math.Abs(r.Key)))
                    {
                        log.WriteLine(reason.Value);
                    }
                    log.WriteLine();
                    foreach (var record in logged)
                    {
                        // Only a record's first line carries its code; later lines start with an
                        // empty field. With code 7 and commas, the lines a and b become "7,a" and
                        // ",b".
                        foreach (var line in record.Lines.Select((l, i) => (i == 0 ? record.Reason.Key.ToString() : string.Empty) + delimiter + l))
                        {
                            log.WriteLine(line);
                        }
                    }
                }
            }
        }

        public static void SaveImportExceptionToLogFile(IImportExportSettings settings, Exception ex)
        {
            if (Directory.Exists(Path.GetDirectoryName(settings.ImportLogFileName)))
            {
                // Replaces any existing log with the exception's full text, stack trace included.
                File.WriteAllText(settings.ImportLogFileName, ex.ToString());
            }
        }
    }
}
