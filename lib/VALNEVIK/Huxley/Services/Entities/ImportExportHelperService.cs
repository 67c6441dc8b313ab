/*
 * Turns accounts, cards of one kind, items or posted journal lines into delimited text for a
 * chosen list of fields, and builds the settings object that bundles the import services over the
 * same database. Fields come from ImportExportAttributeName: the text before the first underscore
 * picks the record type and the rest names a property read by reflection. ImportHelperService uses
 * RecordType and FieldName for the same mapping on import. ExportFile takes an ordered query from
 * Records, then writes one line per record through Value and Quote, raising progress after each.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportService;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities.Export;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Model.Facades.Search;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Exports the stored accounts, cards, items and posted journal lines: one record a line, the
    /// chosen fields in the chosen order, separated by tabs or commas (a comma-separated field
    /// holding a comma or quote is quoted), after a line of headings when asked.
    /// </summary>
    public class ImportExportHelperService : IImportExportHelperService
    {
        private readonly CompanyFileDatabase _database;

        public ImportExportHelperService(CompanyFileDatabase database)
        {
            _database = database;
            // The import helper shares this database, so imports and exports see the same records.
            ImportHelperService = new ImportHelperService(database);
        }

        public event ExportProgress ExportProgress;

        public IImportHelperService ImportHelperService { get; }

        public IImportExportSettings GetNewImportExportSettings()
        {
            return new ImportExportSettings
            {
                ExportCriteria = GetNewExportCriterias(),
                ImportService = new ImportService(_database),
                ReceiveFromAccountantService = new ReceiveFromAccountantService(_database),
                ImportRetailManagerService = new RetailManagerImportService(_database)
            };
        }

        public IExportCriteria GetNewExportCriterias()
        {
            return new ExportFilter();
        }

        /// <summary>The fields of the kind of record: each named by the record kind and one of its fields.</summary>
        public IList<IExportField> GetAvailableFieldsForExport(Type domainType)
        {
            // Maps the interface type to an enum-name prefix; any other type gives null and so an
            // empty field list.
            var prefix = domainType == typeof(IAccountDetails) ? "Account_" : domainType == typeof(ICardDetail) ? "Card_"
                : domainType == typeof(IItemDetail) ? "Item_" : domainType == typeof(ITransactionJournalDetail) ? "JournalTransaction_" : null;
            // Keeps names with the prefix whose field exists on the record type, e.g. Card_Name
            // needs a Name property on Card. JournalTransaction_AccountNumber is kept without such
            // a check because Value derives it from the line's account.
            return Enum.GetValues(typeof(ImportExportAttributeName)).Cast<ImportExportAttributeName>()
                .Where(a => prefix != null && a.ToString().StartsWith(prefix) && (RecordType(a).GetProperty(FieldName(a)) != null || a == ImportExportAttributeName.JournalTransaction_AccountNumber))
                .Select(a => (IExportField)new ExportField(a)).ToList();
        }

        /// <summary>False when the kind of record is not one kept here to export.</summary>
        public bool ExportFile(ImportExportSubTypes subType, string fileName, string delimiter, bool isFirstLineHeader, IList<IExportField> fields, IExportCriteria criteria)
        {
            // Returns before the file is opened, so no file is created for an unsupported kind.
            var records = Records(subType, criteria);
            if (records == null)
            {
                return false;
            }
            // Any delimiter text other than "CSV" gives tabs.
            var separator = delimiter == "CSV" ? "," : "\t";
            // Creates or overwrites the file; the records query is enumerated inside, while the
            // writer is open.
            using (var writer = new StreamWriter(fileName))
            {
                if (isFirstLineHeader)
                {
                    writer.WriteLine(string.Join(separator, fields.Select(f => Quote(f.Name, separator))));
                }
                var count = 0;
                foreach (var record in records)
                {
                    writer.WriteLine(string.Join(separator, fields.Select(f => Quote(Value(record, f.ImportExportAttribute), separator))));
                    // Reports only a running count, with no total, as each record is written.
                    ExportProgress?.Invoke(this, new ExportProgressEventArgs { TotalProcessed = ++count });
                }
            }
            return true;
        }

        public IEnumerable<ICustomListValue> GetCustomListValues(int customListId)
        {
            return _database.Table<CustomListValue>().Where(v => v.CustomListId == customListId).ToList();
        }

        public ICustomList GetCustomListByType(CustomListType type, int index)
        {
            return new CustomListService(_database).GetCustomListByTypeIndex(type, index);
        }

        internal static Type RecordType(ImportExportAttributeName attribute)
        {
            // Text before the first underscore; any kind other than Account, Card or Item, and a
            // name with no underscore, gives JournalTransaction.
            var kind = attribute.ToString().Split('_')[0];
            return kind == "Account" ? typeof(Account) : kind == "Card" ? typeof(Card) : kind == "Item" ? typeof(Item) : typeof(JournalTransaction);
        }

        internal static string FieldName(ImportExportAttributeName attribute)
        {
            // Text after the first underscore, e.g. JournalTransaction_AccountNumber gives
            // AccountNumber; a name with no underscore comes back whole, since IndexOf returns -1.
            return attribute.ToString().Substring(attribute.ToString().IndexOf('_') + 1);
        }

        private IEnumerable<object> Records(ImportExportSubTypes subType, IExportCriteria criteria)
        {
            // Either cast is null when the criteria is of another kind, and then no date or
            // identifier filter applies.
            var dates = criteria as IExportDateCriteria;
            var identifiers = (criteria as IExportCardCriteria)?.Identifiers;
            switch (subType)
            {
                case ImportExportSubTypes.Account:
                    return _database.Table<Account>().OrderBy(a => a.AccountType).ThenBy(a => a.AccountNumber);
                case ImportExportSubTypes.Customer:
                case ImportExportSubTypes.Supplier:
                case ImportExportSubTypes.EmployeeCard:
                case ImportExportSubTypes.Personal:
                    var type = subType == ImportExportSubTypes.Customer ? CardType.Customer : subType == ImportExportSubTypes.Supplier ? CardType.Supplier
                        : subType == ImportExportSubTypes.EmployeeCard ? CardType.Employee : CardType.Personal;
                    // With identifiers given, a card is kept when any single character of its
                    // Identifiers text occurs in the given text, e.g. given "AC" a card with "BC"
                    // matches on C; a card with no identifiers then never matches.
                    return _database.Table<Card>().Where(c => c.Type == type
                        && (string.IsNullOrEmpty(identifiers) || (c.Identifiers ?? string.Empty).Any(identifiers.Contains))).OrderBy(c => c.Name);
                case ImportExportSubTypes.Item:
                    return _database.Table<Item>().OrderBy(i => i.ItemNumber);
                case ImportExportSubTypes.JournalTransaction:
                    // Void lines are left out; each date bound is inclusive and applies only when
                    // it is set.
                    return new PresentationFindTransactionService(_database).PostedLines().Where(j => !j.IsVoid
                        && (dates?.FromDate == null || j.Date >= dates.FromDate) && (dates?.ToDate == null || j.Date <= dates.ToDate)).OrderBy(j => j.Date);
                default:
                    return null;
            }
        }

        /// <summary>An account number is written with its type, as "1-1100"; a journal line's account by that number; an organisation's card by its company name.</summary>
        private string Value(object record, ImportExportAttributeName attribute)
        {
            // Reads the property named by the field; a record without that property gives null,
            // written as an empty field.
            var value = record.GetType().GetProperty(FieldName(attribute))?.GetValue(record);
            if (record is Card card && attribute == ImportExportAttributeName.Card_Name && !card.IsIndividual)
            {
                // An organisation's "Co./Last Name" is the name the card screen keeps as its company name.
                value = card.CompanyName ?? card.Name;
            }
            if (record is JournalTransaction line && attribute == ImportExportAttributeName.JournalTransaction_AccountNumber)
            {
                // Swaps in the line's account so its number is written as accounts write it; First
                // throws when no account has the line's AccountId.
                record = _database.Table<Account>().First(a => a.Id == line.AccountId);
                attribute = ImportExportAttributeName.Account_AccountNumber;
            }
            if (record is Account account && attribute == ImportExportAttributeName.Account_AccountNumber)
            {
                // The account type as its number, a dash, then the account number, e.g. type 1 and
                // 1100 give 1-1100, the form SetField splits apart on import.
                return (int)account.AccountType + "-" + account.AccountNumber;
            }
            // Booleans become Y or N, letters SetField accepts on import; dates have a day without
            // a leading zero, a two-digit month and a four-digit year; everything else is
            // formatted in the invariant culture, with null as empty.
            return value is bool yes ? (yes ? "Y" : "N")
                : value is DateTime date ? date.ToString("d/MM/yyyy", CultureInfo.InvariantCulture)
                : Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
        }

        private static string Quote(string text, string separator)
        {
            // Only comma output is quoted: a field with a comma or quote is wrapped and its quotes
            // doubled, e.g. a "b", c becomes "a ""b"", c". Tab output is written unchanged.
            return separator == "," && (text.Contains(",") || text.Contains("\"")) ? "\"" + text.Replace("\"", "\"\"") + "\"" : text;
        }
    }
}
