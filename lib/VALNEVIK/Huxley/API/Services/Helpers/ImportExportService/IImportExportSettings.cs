/*
 * Holds one import's or export's choices and, after an import, its result list and counts; the
 * four methods at the end turn these choices into the forms the importer takes.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.API.Services.ImportExport;

namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    /// <summary>An import's or export's choices (file, format, kind of record, fields) and an import's results.</summary>
    public interface IImportExportSettings
    {
        string ImportFileName { get; set; }
        string ImportLogFileName { get; set; }
        ImportFileFormat ImportFileFormat { get; set; }
        ImportFirstLine ImportFirstLineContent { get; set; }
        /// <summary>
        /// Get-only, unlike the file format and first line content above, so callers can't set
        /// these two through this interface.
        /// </summary>
        ImportExportFormat ImportExportFormat { get; }
        ImportExportFirstLine ImportExportFirstLine { get; }
        DuplicateCheckMode ImportDuplicateCheckMode { get; set; }
        ImportExportSubTypes ImportExportSubType { get; set; }
        ImportExportTypes ImportExportType { get; set; }
        ImportExportTypes ImportType { get; set; }
        ImportExportSubTypes ImportSubType { get; set; }
        IdentifyBy ImportIdentifyBy { get; set; }
        ImportFileVersion ImportFileVersion { get; set; }
        int ImportFileLines { get; set; }
        /// <summary>
        /// Only the list references are get-only; headers and mappings are changed by adding to or
        /// removing from these lists in place.
        /// </summary>
        IList<ImportPropertyMapping> ImportHeaders { get; }
        IList<ImportPropertyMapping> ImportMappings { get; }
        ImportMetadata ImportMetadata { get; set; }
        bool SuppressChanges { get; set; }
        bool? OnlineInvoicePayment { get; set; }
        bool? ApplySurcharge { get; set; }
        string FileName { get; set; }
        bool IsCommaDelimited { get; set; }
        bool IsFirstLineHeader { get; set; }
        Type DomainType { get; set; }
        IList<IExportField> ExportFields { get; }
        IExportCriteria ExportCriteria { get; set; }
        /// <summary>
        /// The services an import runs through are settable here, so the settings object carries
        /// them along with the choices.
        /// </summary>
        IImportService ImportService { get; set; }
        IRetailManagerImportService ImportRetailManagerService { get; set; }
        IReceiveFromAccountantService ReceiveFromAccountantService { get; set; }
        IList<IImportResult> ImportResults { get; }
        int ImportRecordsWithoutError { get; }
        int ImportRecordsWithWarning { get; }
        int ImportRecordsSkipped { get; }
        IList<ImportMapping> GetBLImportMappings();
        ImportParameters GetImportParameters();
        IList<ImportMapping> GetMappedHeaders();
        /// <summary>
        /// Produces the ImportSettings class, which keeps the type, sub-type, duplicate mode,
        /// identify-by, mappings and the two nullable payment flags.
        /// </summary>
        ImportSettings ToImportSettings();
    }
}
