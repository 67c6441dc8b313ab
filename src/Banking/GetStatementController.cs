/*
 * Exposes the outcome of a bank statement import and writes it out as a plain-text report. The
 * imported count, the per-line import results and the statement file name are read by position
 * from EntInfo.Parameters, in slots 0, 1 and 2. Skipped lines are the number of results in slot 1,
 * and the total adds that to the imported count. CreateBankStatementResultsFile writes a
 * timestamp, then a fixed-width table of rejected lines if there are any, then three lines from
 * the caller, replacing any earlier report file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VALNEVIK.Huxley.API.Services.Banking;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    public class GetStatementController : BaseController
    {
        #region Properties

        public int BankStatementLinesTotal
        {
            // Worked example: slot 0 holding 40 and slot 1 holding 3 results gives 40 + 3 = 43.
            get { return BankStatementLinesImported + BankStatementLinesSkipped; }
        }

        public int BankStatementLinesImported
        {
            get
            {
                if (EntInfo.Parameters != null)
                {
                    if (EntInfo.Parameters.Count() > 0)
                    {
                        // Only a boxed int counts; any other type in slot 0 yields 0.
                        if (EntInfo.Parameters[0] is int)
                        {
                            return (int)EntInfo.Parameters[0];
                        }
                    }
                }

                return 0;
            }
        }

        public int BankStatementLinesSkipped
        {
            get
            {
                if (EntInfo.Parameters != null)
                {
                    if (EntInfo.Parameters.Count() > 0)
                    {
                        if (EntInfo.Parameters[1] is IEnumerable<IStatementImportResult>)
                        {
                            // Every result in slot 1 is counted, whatever its Type, not only
                            // rejected ones.
                            return (EntInfo.Parameters[1] as IEnumerable<IStatementImportResult>).Count();
                        }
                    }
                }

                return 0;
            }
        }

        public IEnumerable<IStatementImportResult> BankStatementImportResult
        {
            get
            {
                if (EntInfo.Parameters != null)
                {
                    if (EntInfo.Parameters.Count() > 0)
                    {
                        if (EntInfo.Parameters[1] is IEnumerable<IStatementImportResult>)
                        {
                            return (EntInfo.Parameters[1] as IEnumerable<IStatementImportResult>);
                        }
                    }
                }

                // Null when no results are present; CreateBankStatementResultsFile checks for this
                // to skip the error table.
                return null;
            }
        }

        public string BankStatementFileName
        {
            get
            {
                if (EntInfo.Parameters != null)
                {
                    if (EntInfo.Parameters.Count() > 0)
                    {
                        if (EntInfo.Parameters[2] is string)
                        {
                            return EntInfo.Parameters[2] as string;
                        }
                    }
                }

                // An empty string rather than null when the slot is absent or not a string.
                return "";
            }
        }

        public string BankStatementResultsFileName
        {
            // The report always goes to the same fixed file name in the current user's documents
            // path, so each run overwrites the previous report.
            get { return Path.Combine(Context.GetCurrentUserDocumentsPath(true), @"MYOBPBNK.txt"); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Line1 to Line3 are written verbatim after the table, followed by a blank line.
        /// </summary>
        public void CreateBankStatementResultsFile(string Line1, string Line2, string Line3)
        {
            var sw = File.CreateText(BankStatementResultsFileName);
            sw.WriteLine(DateUtility.NowForClient().ToString());
            sw.WriteLine();
            if (BankStatementImportResult != null)
            {
                // The heading and table are written only when at least one result is Rejected.
                // This also ensures the Max calls below never run on an empty sequence.
                if (BankStatementImportResult.Where(x => x.Type == ImportResultType.Rejected).Count() > 0)
                {
                    sw.WriteLine(Resources.Languages.GetStatement_ReportErrors_Text);
                    sw.WriteLine();

                    // Column widths are the longest value across all results, not just rejected
                    // ones, with a floor. For example, dates of at most 10 characters give 12, and
                    // a 60-character payee widens the payee column to 60.
                    var date = Math.Max(BankStatementImportResult.Max(t => t.OriginalDate.Length), 12);
                    var chq = Math.Max(BankStatementImportResult.Max(t => t.OriginalCheque.Length), 16);
                    var payee = Math.Max(BankStatementImportResult.Max(t => t.OriginalPayee.Length), 55);
                    var amt = Math.Max(BankStatementImportResult.Max(t => t.OriginalAmount.Length), 10);
                    // Builds left-aligned padded fields, for example
                    // "{0,-12}{1,-16}{2,-55}{3,-10}", so headers and rows line up.
                    var format = "{0,-" + date + "}{1,-" + chq + "}{2,-" + payee + "}{3,-" + amt + "}";

                    sw.WriteLine(
                        format,
                        Resources.Languages.GetStatement_ReportErrors_ColumnDate,
                        Resources.Languages.GetStatement_ReportErrors_ColumnCheque,
                        Resources.Languages.GetStatement_ReportErrors_ColumnPayee,
                        Resources.Languages.GetStatement_ReportErrors_ColumnAmount
                        );

                    sw.WriteLine();
                    BankStatementImportResult.Where(t => t.Type == ImportResultType.Rejected).ForEach(l => {
                        sw.WriteLine(
                            format,
                            l.OriginalDate,
                            l.OriginalCheque,
                            l.OriginalPayee,
                            l.OriginalAmount
                            );
                    });
                }
            }

            sw.WriteLine();
            sw.WriteLine(Line1);
            sw.WriteLine(Line2);
            sw.WriteLine(Line3);
            sw.WriteLine();

            // Closing flushes buffered text to disk and releases the file handle.
            sw.Close();
        }

        #endregion
    }
}
