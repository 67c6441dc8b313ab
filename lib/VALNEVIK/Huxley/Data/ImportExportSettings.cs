/*
 * Gathers everything one import or export run needs: file names and format, duplicate and
 * identification options, column mappings, export fields and criteria, the services to call and
 * the results. Import mappings are turned into business-layer ImportMapping objects, and those
 * with a negative column index are dropped. The mappings then go into ImportSettings or
 * ImportParameters. The three record counts are recomputed from ImportResults on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportService;
using VALNEVIK.Huxley.API.Services.ImportExport;

namespace VALNEVIK.Huxley.Data
{
    public class ImportExportSettings : IImportExportSettings
    {
        public string ImportFileName { get; set; }
        public string ImportLogFileName { get; set; }
        public ImportFileFormat ImportFileFormat { get; set; }
        public ImportFirstLine ImportFirstLineContent { get; set; }
        /// <summary>
        /// Converts by underlying number, so each ImportFileFormat member must equal its
        /// ImportExportFormat partner in value; the first-line enums below follow the same rule.
        /// </summary>
        public ImportExportFormat ImportExportFormat => (ImportExportFormat)ImportFileFormat;
        public ImportExportFirstLine ImportExportFirstLine => (ImportExportFirstLine)ImportFirstLineContent;
        public DuplicateCheckMode ImportDuplicateCheckMode { get; set; }
        public ImportExportSubTypes ImportExportSubType { get; set; }
        public ImportExportTypes ImportExportType { get; set; }
        public ImportExportTypes ImportType { get; set; }
        public ImportExportSubTypes ImportSubType { get; set; }
        public IdentifyBy ImportIdentifyBy { get; set; }
        public ImportFileVersion ImportFileVersion { get; set; }
        public int ImportFileLines { get; set; }
        /// <summary>
        /// The lists are get-only: callers fill them in place, cannot replace them, and never find
        /// them null.
        /// </summary>
        public IList<ImportPropertyMapping> ImportHeaders { get; } = new List<ImportPropertyMapping>();
        public IList<ImportPropertyMapping> ImportMappings { get; } = new List<ImportPropertyMapping>();
        public ImportMetadata ImportMetadata { get; set; }
        public bool SuppressChanges { get; set; }
        public bool? OnlineInvoicePayment { get; set; }
        public bool? ApplySurcharge { get; set; }
        public string FileName { get; set; }
        public bool IsCommaDelimited { get; set; }
        /// <summary>
        /// Defaults to true, so a file is read as having a header line unless this is cleared.
        /// </summary>
        public bool IsFirstLineHeader { get; set; } = true;
        public Type DomainType { get; set; }
        public IList<IExportField> ExportFields { get; } = new List<IExportField>();
        public IExportCriteria ExportCriteria { get; set; }
        public IImportService ImportService { get; set; }
        public IRetailManagerImportService ImportRetailManagerService { get; set; }
        public IReceiveFromAccountantService ReceiveFromAccountantService { get; set; }
        public IList<IImportResult> ImportResults { get; } = new List<IImportResult>();
        /// <summary>
        /// Results of any other type are counted in none of these three.
        /// </summary>
        public int ImportRecordsWithoutError => ImportResults.Count(r => r.Type == ImportResultType.Success);
        public int ImportRecordsWithWarning => ImportResults.Count(r => r.Type == ImportResultType.ValidationWarning);
        public int ImportRecordsSkipped => ImportResults.Count(r => r.Type == ImportResultType.ValidationError);

        public IList<ImportMapping> GetBLImportMappings()
        {
            // Indexes 0, -1 and 3 give two mappings. Each call builds new objects, so editing the
            // result leaves ImportMappings unchanged.
            return ImportMappings.Where(m => m.ColumnIndex >= 0)
                .Select(m => new ImportMapping { ColumnIndex = m.ColumnIndex, HeaderName = m.Header, PropertyName = m.Property })
                .ToList();
        }

        public ImportParameters GetImportParameters()
        {
            // Uses ImportExportSubType, whereas ToImportSettings uses ImportSubType; the two are
            // set separately.
            return new ImportParameters { SubType = ImportExportSubType };
        }

        public IList<ImportMapping> GetMappedHeaders()
        {
            // Returns the same mappings as GetBLImportMappings, freshly built on every call.
            return GetBLImportMappings();
        }

        public ImportSettings ToImportSettings()
        {
            return new ImportSettings { SubType = ImportSubType, IdentifyBy = ImportIdentifyBy, Mappings = GetBLImportMappings(), OnlineInvoicePayment = OnlineInvoicePayment, ApplySurcharge = ApplySurcharge };
        }
    }
}
