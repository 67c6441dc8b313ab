/*
 * Turns each record of an accountant's journal file into one general journal entry, built and
 * inserted through GeneralAccountingService so its validation applies. Every line is parsed and
 * matched to an account, and any bad line keeps the whole record from being inserted. One import
 * result comes back per record, in input order, holding the errors and the record's lines joined
 * by tabs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Records the journal entries an accountant sends back, each as a general journal entry: a
    /// record's lines each hold date, memo, account number ("1-1100" or "1100"), debit and credit.
    /// The general journal's rules apply; suppressing changes checks the entries without recording them.
    /// </summary>
    public class ReceiveFromAccountantService : IReceiveFromAccountantService
    {
        private readonly CompanyFileDatabase _database;

        public ReceiveFromAccountantService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IUICache Cache { get; set; }

        public IEnumerable<IImportResult> ImportData(IList<IList<string[]>> records, bool suppressChanges)
        {
            // ToList makes every record be processed now, not when the results are later read.
            return records.Select(r => ImportEntry(r, suppressChanges)).ToList();
        }

        private IImportResult ImportEntry(IList<string[]> lines, bool suppressChanges)
        {
            var service = new GeneralAccountingService(_database);
            var journal = (GeneralJournal)service.GetNewItem();
            journal.Lines = new List<IGeneralAccountingEventLine>();
            var errors = new List<IValidationResult>();
            foreach (var fields in lines)
            {
                // Fewer than five fields leaves the account null, so the line is rejected. The
                // typed form is the account type's integer value, a hyphen and the number.
                var account = fields.Length < 5 ? null : _database.Table<Account>().FirstOrDefault(a => a.AccountNumber == fields[2].Trim() || (int)a.AccountType + "-" + a.AccountNumber == fields[2].Trim());
                if (account == null || !DateTime.TryParseExact(fields[0].Trim(), "d/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                    || !decimal.TryParse(Amount(fields[3]), NumberStyles.Number, CultureInfo.InvariantCulture, out var debit)
                    || !decimal.TryParse(Amount(fields[4]), NumberStyles.Number, CultureInfo.InvariantCulture, out var credit))
                {
                    errors.Add(new ValidationResult(Severity.Error, null, "'" + string.Join("\t", fields) + "' is not a journal line of a known account.", 1));
                    continue;
                }
                // Each good line overwrites the date and memo, so the entry takes those of its
                // last good line.
                journal.DateOccurred = date;
                journal.Memo = fields[1].Trim();
                // A non-zero debit makes a debit line and wins if a credit is also given;
                // otherwise the credit amount becomes a credit line.
                journal.Lines.Add(new GeneralJournalLine { AccountId = account.Id, Amount = debit != 0 ? debit : credit, IsCredit = debit == 0, Memo = journal.Memo });
            }
            // With suppressChanges set, lines are still parsed and their errors reported, but
            // nothing is inserted.
            if (errors.Count == 0 && !suppressChanges)
            {
                try
                {
                    service.InsertItem(journal, out var results);
                    errors.AddRange(results);
                }
                catch (HuxleyValidationException ex)
                {
                    errors.AddRange(ex.ValidationResults);
                }
            }
            return new ImportService.ImportRecordResult(errors, lines.Select(l => string.Join("\t", l)).ToList());
        }

        private static string Amount(string text)
        {
            // Strips spaces and leading dollar signs; a blank column becomes 0 so it parses.
            var amount = text.Trim().TrimStart('$');
            return amount.Length == 0 ? "0" : amount;
        }
    }
}
