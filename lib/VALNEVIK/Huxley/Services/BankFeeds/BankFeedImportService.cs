/*
 * Turns comma-separated statement text into bank feed transactions for one account. Import first
 * finds the columns by header name and throws at once if a required one is missing. It then parses
 * every row, collecting the errors of all rows, and throws them together if there are any.
 * Otherwise it numbers, adds and saves every line at once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Services.BankFeeds.Import;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.BankFeeds
{
    /// <summary>
    /// Statement lines the user imports from a file into an account's bank feed: a header row naming
    /// the Date, Amount, IsCredit and Description columns, then one line a row. Nothing is added
    /// unless every row is valid.
    /// </summary>
    public class BankFeedImportService : IBankFeedImportService
    {
        /// <summary>
        /// Longest description a row may carry; a longer one is an error.
        /// </summary>
        private const int DescriptionLength = 255;
        /// <summary>
        /// Accepts day-first dates with four- or two-digit years, or year-month-day, all parsed
        /// with the invariant culture.
        /// </summary>
        private static readonly string[] DateFormats = { "d/M/yyyy", "yyyy-MM-dd", "d/M/yy" };
        private readonly CompanyFileDatabase _database;

        public BankFeedImportService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public void Import(int accountId, string fileContent)
        {
            // Blank lines are dropped, and every cell is trimmed of spaces and then of surrounding
            // double quotes. Null content is treated as empty, which leaves no header and so fails
            // all three column checks.
            var rows = (fileContent ?? string.Empty).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).Select(r => r.Split(',').Select(c => c.Trim().Trim('"')).ToArray()).ToList();
            var header = rows.FirstOrDefault() ?? new string[0];
            var results = new List<IValidationResult>();
            var date = Column(header, "Date", ValidationCodes.BankFeedEducationDateNotFound, results);
            var amount = Column(header, "Amount", ValidationCodes.BankFeedEducationAmountNotFound, results);
            var isCredit = Column(header, "IsCredit", ValidationCodes.BankFeedEducationIsCreditNotFound, results);
            // Description is optional: a missing column gives -1, and every memo is then empty.
            var description = Array.FindIndex(header, h => h.Equals("Description", StringComparison.OrdinalIgnoreCase));
            // This throw comes before any row is read, so Cell is never asked for a -1 index.
            if (results.Any())
            {
                throw new HuxleyValidationException(results);
            }
            var lines = new List<BankFeedTransaction>();
            foreach (var row in rows.Skip(1))
            {
                // The row is rebuilt from its trimmed cells and carried in each error, so the user
                // can find the bad line.
                var text = string.Join(",", row);
                DateTime when;
                decimal value;
                bool credit;
                var memo = description >= 0 && description < row.Length ? row[description] : string.Empty;
                if (!DateTime.TryParseExact(Cell(row, date), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out when))
                {
                    results.Add(Error(ValidationCodes.BankFeedEducationInvalidDate, "Date", text));
                }
                // Amount must be zero or more; the sign comes from IsCredit.
                if (!decimal.TryParse(Cell(row, amount), NumberStyles.Number, CultureInfo.InvariantCulture, out value) || value < 0)
                {
                    results.Add(Error(ValidationCodes.BankFeedEducationInvalidAmount, "Amount", text));
                }
                if (!bool.TryParse(Cell(row, isCredit), out credit))
                {
                    results.Add(Error(ValidationCodes.BankFeedEducationInvalidIsCredit, "IsCredit", text));
                }
                if (memo.Length > DescriptionLength)
                {
                    results.Add(Error(ValidationCodes.BankFeedEducationDescriptionTooLong, "Description", text));
                }
                if (memo.Any(char.IsControl))
                {
                    results.Add(Error(ValidationCodes.BankFeedEducationDescriptionContainInvalidCharacter, "Description", text));
                }
                // The line is added even when the row has errors, with default values for any
                // field that failed to parse; the whole list is dropped below if any error was
                // found. Example: Amount 12.50 with IsCredit false stores -12.50.
                lines.Add(new BankFeedTransaction { AccountId = accountId, Date = when, Amount = credit ? value : -value, Description = memo });
            }
            if (results.Any())
            {
                throw new HuxleyValidationException(results);
            }
            foreach (var line in lines)
            {
                line.Id = _database.NextId<BankFeedTransaction>();
                _database.Table<BankFeedTransaction>().Add(line);
            }
            _database.Save();
        }

        private static int Column(string[] header, string name, int code, List<IValidationResult> results)
        {
            var index = Array.FindIndex(header, h => h.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                // The error carries the whole header line, so the user sees which names were
                // present.
                results.Add(Error(code, name, string.Join(",", header)));
            }
            return index;
        }

        private static string Cell(string[] row, int index)
        {
            // A short row reads as an empty cell, which then fails its parse.
            return index < row.Length ? row[index] : string.Empty;
        }

        private static IValidationResult Error(int code, string column, string row)
        {
            return new ValidationResult(Severity.Error, column, "The " + column + " of a statement line is missing or not valid.", code, row);
        }
    }
}
