/*
 * Parses delimited text into records of the chosen kind and stores each one through CardService,
 * ItemService or AccountService. OpenData reads the stream into non-blank lines wrapped in
 * ImportFileData. ImportData checks every mapping against the record type once. Then, for each
 * line, it splits the line, fills a new record by reflection through SetField, and inserts it
 * unless in validate-only mode. Conversion and insert errors are gathered per line into an
 * ImportRecordResult whose Type follows the worst severity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportService;
using VALNEVIK.Huxley.API.Services.ImportExport;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Imports cards, items and accounts from the program's text files: one record a line, fields
    /// separated by tabs or commas (a comma-separated field may be quoted, a quote in it doubled).
    /// Each mapped column fills the record's field of that name; an account number may carry its
    /// type as "1-1100". Each record is stored through its service, so the file's rules apply, and
    /// a refused record is reported with the lines it came from.
    /// </summary>
    public class ImportService : IImportService
    {
        private readonly CompanyFileDatabase _database;

        public ImportService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IUICache Cache { get; set; }

        public IImportExportContext OpenData(Stream stream, string format, bool hasHeader)
        {
            // Only the exact text TAB gives tabs; any other format is comma-separated.
            var separator = format == "TAB" ? '\t' : ',';
            var lines = new List<string>();
            var reader = new StreamReader(stream, Encoding.Default);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // Blank lines are dropped before the header is skipped, so the header is the first
                // non-blank line.
                if (line.Trim().Length > 0)
                {
                    lines.Add(line);
                }
            }
            return new ImportFileData(lines.Skip(hasHeader ? 1 : 0).ToList(), separator);
        }

        public IEnumerable<IImportResult> ImportData(IImportExportContext data, IList<ImportMapping> mappings, ImportParameters parameters, bool validateOnly)
        {
            var recordType = RecordType(parameters.SubType);
            // Mapped names that aren't settable properties of the record type, checked once before
            // any line is read.
            var unknown = mappings.Where(m => recordType.GetProperty(m.PropertyName)?.CanWrite != true).Select(m => m.PropertyName).ToList();
            if (unknown.Any())
            {
                // Because this method is an iterator, the exception surfaces on the first
                // MoveNext, before any record is stored.
                throw new HuxleyImportException(unknown.Select(p => new ValidationResult(Severity.Error, p, "A " + parameters.SubType + " record has no field " + p + ".", 2)).ToList(), "Unknown fields");
            }
            var file = (ImportFileData)data;
            foreach (var line in file.Lines)
            {
                // Results come one line at a time, so each record is inserted when the caller
                // reaches it, and stopping early leaves the remaining lines unimported.
                yield return ImportRecord(recordType, parameters.SubType, Split(line, file.Separator), mappings, validateOnly, line);
            }
        }

        private IImportResult ImportRecord(Type recordType, ImportExportSubTypes subType, IList<string> fields, IList<ImportMapping> mappings, bool validateOnly, string line)
        {
            // Needs a public parameterless constructor on the record type.
            var record = Activator.CreateInstance(recordType);
            var errors = new List<IValidationResult>();
            // Columns past the end of a short line are skipped, leaving those fields at their
            // defaults.
            foreach (var mapping in mappings.Where(m => m.ColumnIndex < fields.Count))
            {
                var text = fields[mapping.ColumnIndex].Trim();
                // An empty cell leaves the field unset; only a value that fails to convert is an
                // error.
                if (text.Length > 0 && !SetField(record, mapping.PropertyName, text))
                {
                    errors.Add(new ValidationResult(Severity.Error, mapping.PropertyName, "'" + text + "' is not a valid " + mapping.PropertyName + ".", 1));
                }
            }
            if (record is Card card)
            {
                // The card kind comes from the sub-type, not from the file; any sub-type not named
                // here gives Customer.
                card.Type = subType == ImportExportSubTypes.Supplier ? CardType.Supplier
                    : subType == ImportExportSubTypes.EmployeeCard ? CardType.Employee
                    : subType == ImportExportSubTypes.Personal ? CardType.Personal : CardType.Customer;
            }
            // A record with a conversion error, or any record in validate-only mode, is never
            // inserted.
            if (errors.Count == 0 && !validateOnly)
            {
                try
                {
                    errors.AddRange(Insert(record));
                }
                catch (HuxleyValidationException ex)
                {
                    // A service that throws its validation results is reported the same way as one
                    // that returns them.
                    errors.AddRange(ex.ValidationResults);
                }
            }
            return new ImportRecordResult(errors, new[] { line });
        }

        private IEnumerable<IValidationResult> Insert(object record)
        {
            IEnumerable<IValidationResult> results;
            if (record is Card card)
            {
                new CardService(_database).InsertItem(card, out results);
            }
            else if (record is Item item)
            {
                new ItemService(_database).InsertItem(item, out results);
            }
            else
            {
                // Anything not a card or item is taken as an account; RecordType lets only these
                // three through.
                new AccountService(_database).InsertItem((Account)record, out results);
            }
            return results;
        }

        private static Type RecordType(ImportExportSubTypes subType)
        {
            switch (subType)
            {
                case ImportExportSubTypes.Customer:
                case ImportExportSubTypes.Supplier:
                case ImportExportSubTypes.EmployeeCard:
                case ImportExportSubTypes.Personal:
                    return typeof(Card);
                case ImportExportSubTypes.Item:
                    return typeof(Item);
                case ImportExportSubTypes.Account:
                    return typeof(Account);
                default:
                    throw new HuxleyImportException(new[] { new ValidationResult(Severity.Error, null, subType + " records can't be imported.", 3) }, "Unsupported import");
            }
        }

        private static bool SetField(object record, string propertyName, string text)
        {
            var property = record.GetType().GetProperty(propertyName);
            // Six characters with a dash second, e.g. 2-1200: the first digit sets AccountType 2
            // and 1200 becomes the number; a plain 1200 leaves the type unchanged.
            if (record is Account account && propertyName == nameof(Account.AccountNumber) && text.Length == 6 && text[1] == '-')
            {
                account.AccountType = (AccountType)(text[0] - '0');
                text = text.Substring(2);
            }
            // A nullable property is converted as its underlying type.
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            if (type == typeof(bool))
            {
                // Accepts Y, N, true or false in any case; any other text sets false and reports
                // failure.
                var yes = text.Equals("Y", StringComparison.OrdinalIgnoreCase) || text.Equals("true", StringComparison.OrdinalIgnoreCase);
                var no = text.Equals("N", StringComparison.OrdinalIgnoreCase) || text.Equals("false", StringComparison.OrdinalIgnoreCase);
                property.SetValue(record, yes);
                return yes || no;
            }
            var converter = TypeDescriptor.GetConverter(type);
            if (!converter.CanConvertFrom(typeof(string)))
            {
                return false;
            }
            try
            {
                // Parsed in the invariant culture after leading dollar signs are dropped, e.g.
                // $12.50 gives 12.50 for a decimal field.
                property.SetValue(record, converter.ConvertFromInvariantString(text.TrimStart('$')));
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex.InnerException is FormatException || ex is ArgumentException)
            {
                return false;
            }
        }

        private static IList<string> Split(string line, char separator)
        {
            if (separator == '\t')
            {
                // Tab lines are split plainly, with any quotes kept in the fields.
                return line.Split('\t');
            }
            var fields = new List<string>();
            var field = new StringBuilder();
            var quoted = false;
            for (var i = 0; i < line.Length; i++)
            {
                var c = line[i];
                // Inside quotes, a doubled quote gives one quote and skips the second; a lone
                // quote toggles quoting and isn't kept. E.g. a,"b,""c""",d gives a, then b,"c",
                // then d.
                if (c == '"' && quoted && i + 1 < line.Length && line[i + 1] == '"')
                {
                    field.Append('"');
                    i++;
                }
                else if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (c == ',' && !quoted)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else
                {
                    field.Append(c);
                }
            }
            // The last field is always added, so a trailing comma gives a final empty field.
            fields.Add(field.ToString());
            return fields;
        }

        private class ImportFileData : IImportExportContext
        {
            public ImportFileData(IList<string> lines, char separator)
            {
                Lines = lines;
                Separator = separator;
            }

            public IList<string> Lines { get; private set; }

            public char Separator { get; }

            public void Close()
            {
                // Closing empties the line list, and Dispose does the same, so a closed context
                // yields no lines.
                Lines = new List<string>();
            }

            public void Dispose()
            {
                Close();
            }
        }

        internal class ImportRecordResult : IImportResult
        {
            public ImportRecordResult(IList<IValidationResult> results, IEnumerable<string> lines)
            {
                ValidationResults = results;
                // Any error makes the result ValidationError, otherwise any warning makes it
                // ValidationWarning, otherwise Success; an empty list is Success.
                Type = results.Any(r => r.Severity == Severity.Error) ? ImportResultType.ValidationError
                    : results.Any(r => r.Severity == Severity.Warning) ? ImportResultType.ValidationWarning : ImportResultType.Success;
                RecordLines = lines;
            }

            public IEnumerable<IValidationResult> ValidationResults { get; }

            public ImportResultType Type { get; set; }

            public IEnumerable<string> RecordLines { get; }
        }
    }
}
