/*
 * Builds an XML feed of journal lines for one source journal and a date range. The collection name
 * is parsed as a SourceJournal and looked up in the Journals map to get the Src codes to take. The
 * posted lines of the find-transaction service are filtered to those codes and dates, then written
 * one Transaction element each, with account ids turned into account type and number. The progress
 * event is raised once, after a feed is built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportService;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The accountant's XML feed: the posted, unvoided journal lines of the source journal named (its collection) dated in the period, with their accounts' numbers; empty when there are none.</summary>
    public class ExportToCeeDataService : IExportToCeeDataService
    {
        /// <summary>The journals (lines' Src) each source journal takes: the cash book both disbursements and receipts, invoices the sales, bills the purchases; timesheets post none.</summary>
        private static readonly Dictionary<SourceJournal, string[]> Journals = new Dictionary<SourceJournal, string[]>
        {
            { SourceJournal.GeneralJournal, new[] { "GJ" } }, { SourceJournal.CashBook, new[] { "CD", "CR" } }, { SourceJournal.Invoices, new[] { "SJ" } },
            { SourceJournal.CashDisbursements, new[] { "CD" } }, { SourceJournal.CashReceipts, new[] { "CR" } }, { SourceJournal.BillsAndOnlineBanking, new[] { "PJ" } },
            { SourceJournal.Timesheets, new string[0] },
        };

        private readonly CompanyFileDatabase _database;

        public ExportToCeeDataService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public event ExportToCeeDataProgress ExportToCeeDataProgress;

        public string ExportToCeeData(DateTime fromDate, DateTime toDate, string collection)
        {
            var accounts = _database.Table<Account>().ToDictionary(a => a.Id);
            // The collection name must match a SourceJournal member exactly, or Enum.Parse throws.
            // A member that is missing from Journals throws at the lookup.
            var journals = Journals[(SourceJournal)Enum.Parse(typeof(SourceJournal), collection)];
            // Both ends of the range are included and compared by calendar date only. For example,
            // a line at 15:00 on the last day is taken.
            var lines = new PresentationFindTransactionService(_database).PostedLines().Where(j => !j.IsVoid && j.Date.Date >= fromDate.Date && j.Date.Date <= toDate.Date && journals.Contains(j.Src)).OrderBy(j => j.Date).ToList();
            // No lines, as always for Timesheets with their empty code list, gives an empty string
            // and raises no progress event.
            if (!lines.Any())
            {
                return string.Empty;
            }
            // Dates and amounts use the invariant culture, so the feed reads the same on any
            // machine. The Account value is the account type as a number, a hyphen, then the
            // account number, or empty when the account id is unknown.
            var feed = new XElement("CeeData", new XAttribute("Collection", collection),
                lines.Select(j => new XElement("Transaction",
                    new XAttribute("Date", j.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)),
                    new XAttribute("Src", j.Src ?? string.Empty),
                    new XAttribute("IdNumber", j.IdNumber ?? string.Empty),
                    new XAttribute("Account", accounts.TryGetValue(j.AccountId, out var account) ? (int)account.AccountType + "-" + account.AccountNumber : string.Empty),
                    new XAttribute("Memo", j.Memo ?? string.Empty),
                    new XAttribute("Debit", j.Debit.ToString(CultureInfo.InvariantCulture)),
                    new XAttribute("Credit", j.Credit.ToString(CultureInfo.InvariantCulture)))));
            // The count reported is the number of lines written.
            ExportToCeeDataProgress?.Invoke(this, new ImportProgressEventArgs { TotalProcessed = lines.Count });
            return feed.ToString();
        }
    }
}
