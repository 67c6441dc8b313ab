/*
 * Describes which record kinds and fields the import screen may map, checks a mapping against that
 * description, and runs an import by handing the file text to ImportService. The field lists come
 * from the same enum names and property lookup the export uses, keeping only writable properties.
 * GetFileHeaders and Import both drop a leading "{}" line, so headings and data line up with the
 * file as ImportService reads it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportService;
using VALNEVIK.Huxley.API.Services.ImportExport;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using ValidationCodes = VALNEVIK.Huxley.UI.Controllers.ImportExport.ValidationCodes;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// The screen's import over the file's import service: accounts, the four kinds of card and
    /// items can be imported, each with the fields of its record. A file the older program wrote
    /// starts with a "{}" line, which is passed over.
    /// </summary>
    public class ImportHelperService : IImportHelperService
    {
        /// <summary>
        /// Fields every mapping of their kind must include; cards have none here and rely on their
        /// identifier fields instead.
        /// </summary>
        private static readonly ImportExportAttributeName[] Mandatory =
        {
            ImportExportAttributeName.Account_AccountNumber, ImportExportAttributeName.Account_Name, ImportExportAttributeName.Item_ItemNumber
        };

        private readonly CompanyFileDatabase _database;

        public ImportHelperService(CompanyFileDatabase database)
        {
            _database = database;
        }

        /// <summary>
        /// Built anew on each read, one entry per importable sub-type; all four card kinds share
        /// the Card_ fields.
        /// </summary>
        public ImportMetadata ImportMetadata => new ImportMetadata
        {
            TypeMetadata =
            {
                TypeMetadata(ImportExportTypes.Account, ImportExportSubTypes.Account, "Account_"),
                TypeMetadata(ImportExportTypes.Card, ImportExportSubTypes.Customer, "Card_"),
                TypeMetadata(ImportExportTypes.Card, ImportExportSubTypes.Supplier, "Card_"),
                TypeMetadata(ImportExportTypes.Card, ImportExportSubTypes.EmployeeCard, "Card_"),
                TypeMetadata(ImportExportTypes.Card, ImportExportSubTypes.Personal, "Card_"),
                TypeMetadata(ImportExportTypes.Item, ImportExportSubTypes.Item, "Item_")
            }
        };

        public ImportFileHeaders GetFileHeaders(string fileName, ImportExportFormat format, ImportExportFirstLine firstLine)
        {
            // Blank and whitespace-only lines are neither headings nor counted.
            var lines = File.ReadAllLines(fileName).Where(l => l.Trim().Length > 0).ToList();
            // Only a first line that is exactly {} marks the older file version, and that line is
            // then skipped.
            var version = lines.FirstOrDefault() == "{}" ? ImportFileVersion.Premier : ImportFileVersion.Huxley;
            lines = lines.Skip(version == ImportFileVersion.Premier ? 1 : 0).ToList();
            var separator = format == ImportExportFormat.Comma ? ',' : '\t';
            return new ImportFileHeaders
            {
                Headers = lines.Take(1).SelectMany(l => l.Split(separator)).Select(h => h.Trim('"')).ToList(),
                LinesCount = lines.Count - (firstLine == ImportExportFirstLine.Header ? 1 : 0),
                Version = version
            };
        }

        /// <summary>Each field the kind of record must have (and the one its records are told apart by) must be matched to a column.</summary>
        public IEnumerable<IValidationResult> ValidateHeaders(ImportSettings settings, IList<ImportMapping> headers)
        {
            var metadata = ImportMetadata.TypeMetadata.FirstOrDefault(t => t.SubType == settings.SubType);
            if (metadata == null)
            {
                // No sub-type chosen gives no errors; a kind missing from the metadata gives a
                // single error.
                return settings.SubType == ImportExportSubTypes.None ? new ValidationResult[0] : new[] { new ValidationResult(Severity.Error, "ImportType", settings.SubType + " records can't be imported.", (int)ValidationCodes.ImportTypesRequired) };
            }
            // Properties the chosen identification needs, e.g. CardID when cards are identified by
            // card ID; accounts and items have no identifiers, so this is empty for them.
            var required = metadata.Identifiers.Where(i => i.IdentifyBy == settings.IdentifyBy).SelectMany(i => i.RequiredProperties);
            // One error for each mandatory or required property that no mapping names.
            return metadata.Properties.Where(p => (p.IsMandatory || required.Contains(p.Label)) && headers.All(h => h.PropertyName != p.Label))
                .Select(p => new ValidationResult(Severity.Error, p.Label, p.Label + " must be matched to a column of the file.", (int)ValidationCodes.MappedPropertiesMustBeSet) { Parameters = new object[] { p.Attribute } })
                .ToList();
        }

        public IEnumerable<ImportBatchResult> Import(string fileName, ImportFileFormat format, ImportFirstLine firstLine, ImportSettings settings, IList<ImportMapping> headers, IUICache cache, CultureInfo culture)
        {
            var lines = File.ReadAllLines(fileName).ToList();
            // Blank lines are kept here because OpenData drops them; only the {} line is removed.
            var text = string.Join(Environment.NewLine, lines.Skip(lines.FirstOrDefault() == "{}" ? 1 : 0));
            var service = new ImportService(_database) { Cache = cache };
            // The text is encoded with Encoding.Default, the encoding OpenData reads with; any
            // first-line setting other than Data means the first line is a header.
            using (var data = service.OpenData(new MemoryStream(Encoding.Default.GetBytes(text)), format == ImportFileFormat.Tab ? "TAB" : "CSV", firstLine != ImportFirstLine.Data))
            {
                // As an iterator, nothing is read until enumeration starts. Each record is stored
                // (validateOnly is false) as its result is reached. The data is disposed when
                // enumeration ends or is abandoned.
                foreach (var result in service.ImportData(data, headers, new ImportParameters { SubType = settings.SubType }, false))
                {
                    // Each record's result becomes its own batch.
                    yield return new ImportBatchResult { Result = new[] { result } };
                }
            }
        }

        private static ImportTypeMetadata TypeMetadata(ImportExportTypes type, ImportExportSubTypes subType, string prefix)
        {
            var metadata = new ImportTypeMetadata { Type = type, SubType = subType };
            foreach (var attribute in Enum.GetValues(typeof(ImportExportAttributeName)).Cast<ImportExportAttributeName>().Where(a => a.ToString().StartsWith(prefix)))
            {
                var name = ImportExportHelperService.FieldName(attribute);
                // Only properties the record type has and can set are offered, so a name without a
                // settable property can't be mapped.
                if (ImportExportHelperService.RecordType(attribute).GetProperty(name)?.CanWrite == true)
                {
                    metadata.Properties.Add(new ImportPropertyMetadata { Attribute = attribute, Label = name, IsMandatory = Mandatory.Contains(attribute) });
                }
            }
            // Cards can be matched by name or by card ID; ValidateHeaders then requires the
            // property of the chosen one.
            if (prefix == "Card_")
            {
                metadata.Identifiers.Add(new ImportIdentifierMetadata { IdentifyBy = IdentifyBy.Name, RequiredProperties = new[] { "Name" } });
                metadata.Identifiers.Add(new ImportIdentifierMetadata { IdentifyBy = IdentifyBy.CardID, RequiredProperties = new[] { "CardID" } });
            }
            return metadata;
        }
    }
}
