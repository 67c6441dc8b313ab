/*
 * Presents one import or export job's settings to the UI: every property reads and writes through
 * to the wrapped settings object and raises a change notice under its own name. The file format
 * and first-line properties use UI enum types that are cast to and from the service's enum types.
 * The explicit interface members send service-typed writes back through the public setters, so
 * notices fire whichever way a caller writes. Column matching is edited with UpdateMapping and
 * ResetMappings, which change the mapping objects in place and announce the whole ImportMappings
 * collection. Validation helpers turn a local code or a service result into a UI result tied to
 * this object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportService;
using VALNEVIK.Huxley.API.Services.ImportExport;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Search;
using VALNEVIK.Huxley.UI.Utilities;
using ValidationCodes = VALNEVIK.Huxley.UI.Controllers.ImportExport.ValidationCodes;

namespace VALNEVIK.Huxley.UI.Model.Facades.ImportExport
{
    public class UIImportExportSettings : UIObject<IImportExportSettings>, IImportExportSettings
    {
        /// <summary>Settings of a screen opened without a record: no file or kind chosen yet.</summary>
        public UIImportExportSettings() : base(new ImportExportSettings { ExportCriteria = new ExportFilter() })
        {
        }

        /// <summary>
        /// Wraps an existing settings object; no default export criteria are added here.
        /// </summary>
        public UIImportExportSettings(IImportExportSettings settings) : base(settings)
        {
        }

        /// <summary>
        /// The casts go by underlying value, so the UI and service enums must keep the same
        /// numbering. A value with no match on the other side passes through as an unnamed enum
        /// value instead of failing.
        /// </summary>
        public ImportExportFormat ImportFileFormat
        {
            get { return (ImportExportFormat)BusinessObject.ImportFileFormat; }
            set
            {
                BusinessObject.ImportFileFormat = (ImportFileFormat)value;
                OnPropertyChanged(nameof(ImportFileFormat));
            }
        }

        public ImportExportFirstLine ImportFirstLineContent
        {
            get { return (ImportExportFirstLine)BusinessObject.ImportFirstLineContent; }
            set
            {
                BusinessObject.ImportFirstLineContent = (ImportFirstLine)value;
                OnPropertyChanged(nameof(ImportFirstLineContent));
            }
        }

        /// <summary>
        /// Reads return the stored service value directly. Writes go through the public property so
        /// OnPropertyChanged still fires for callers that hold only the interface.
        /// </summary>
        ImportFileFormat IImportExportSettings.ImportFileFormat
        {
            get { return BusinessObject.ImportFileFormat; }
            set { ImportFileFormat = (ImportExportFormat)value; }
        }

        ImportFirstLine IImportExportSettings.ImportFirstLineContent
        {
            get { return BusinessObject.ImportFirstLineContent; }
            set { ImportFirstLineContent = (ImportExportFirstLine)value; }
        }

        /// <summary>
        /// This read-only alias raises no notice of its own; setting the format announces only the
        /// ImportFileFormat name.
        /// </summary>
        public ImportExportFormat ImportExportFormat => ImportFileFormat;

        /// <summary>
        /// This read-only alias raises no notice of its own; only the ImportFirstLineContent name
        /// is announced when the value is set.
        /// </summary>
        public ImportExportFirstLine ImportExportFirstLine => ImportFirstLineContent;

        public DuplicateCheckMode ImportDuplicateCheckMode
        {
            get { return BusinessObject.ImportDuplicateCheckMode; }
            set
            {
                BusinessObject.ImportDuplicateCheckMode = value;
                OnPropertyChanged(nameof(ImportDuplicateCheckMode));
            }
        }

        /// <summary>
        /// The `as` cast yields null when the export criteria are null or are not journal criteria,
        /// so callers must check for null.
        /// </summary>
        public IExportJournalCriteria JournalCriteria => BusinessObject.ExportCriteria as IExportJournalCriteria;

        public string ImportFileName
        {
            get { return BusinessObject.ImportFileName; }
            set
            {
                BusinessObject.ImportFileName = value;
                OnPropertyChanged(nameof(ImportFileName));
            }
        }

        public string ImportLogFileName
        {
            get { return BusinessObject.ImportLogFileName; }
            set
            {
                BusinessObject.ImportLogFileName = value;
                OnPropertyChanged(nameof(ImportLogFileName));
            }
        }

        public ImportExportSubTypes ImportExportSubType
        {
            get { return BusinessObject.ImportExportSubType; }
            set
            {
                BusinessObject.ImportExportSubType = value;
                OnPropertyChanged(nameof(ImportExportSubType));
            }
        }

        public ImportExportTypes ImportExportType
        {
            get { return BusinessObject.ImportExportType; }
            set
            {
                BusinessObject.ImportExportType = value;
                OnPropertyChanged(nameof(ImportExportType));
            }
        }

        public ImportExportTypes ImportType
        {
            get { return BusinessObject.ImportType; }
            set
            {
                BusinessObject.ImportType = value;
                OnPropertyChanged(nameof(ImportType));
            }
        }

        public ImportExportSubTypes ImportSubType
        {
            get { return BusinessObject.ImportSubType; }
            set
            {
                BusinessObject.ImportSubType = value;
                OnPropertyChanged(nameof(ImportSubType));
            }
        }

        public IdentifyBy ImportIdentifyBy
        {
            get { return BusinessObject.ImportIdentifyBy; }
            set
            {
                BusinessObject.ImportIdentifyBy = value;
                OnPropertyChanged(nameof(ImportIdentifyBy));
            }
        }

        public ImportFileVersion ImportFileVersion
        {
            get { return BusinessObject.ImportFileVersion; }
            set
            {
                BusinessObject.ImportFileVersion = value;
                OnPropertyChanged(nameof(ImportFileVersion));
            }
        }

        public int ImportFileLines
        {
            get { return BusinessObject.ImportFileLines; }
            set
            {
                BusinessObject.ImportFileLines = value;
                OnPropertyChanged(nameof(ImportFileLines));
            }
        }

        public ImportMetadata ImportMetadata
        {
            get { return BusinessObject.ImportMetadata; }
            set
            {
                BusinessObject.ImportMetadata = value;
                OnPropertyChanged(nameof(ImportMetadata));
            }
        }

        public bool SuppressChanges
        {
            get { return BusinessObject.SuppressChanges; }
            set
            {
                BusinessObject.SuppressChanges = value;
                OnPropertyChanged(nameof(SuppressChanges));
            }
        }

        /// <summary>
        /// The value is nullable, so "not set" stays distinct from false and passes through
        /// unchanged.
        /// </summary>
        public bool? OnlineInvoicePayment
        {
            get { return BusinessObject.OnlineInvoicePayment; }
            set
            {
                BusinessObject.OnlineInvoicePayment = value;
                OnPropertyChanged(nameof(OnlineInvoicePayment));
            }
        }

        public bool? ApplySurcharge
        {
            get { return BusinessObject.ApplySurcharge; }
            set
            {
                BusinessObject.ApplySurcharge = value;
                OnPropertyChanged(nameof(ApplySurcharge));
            }
        }

        public string FileName
        {
            get { return BusinessObject.FileName; }
            set
            {
                BusinessObject.FileName = value;
                OnPropertyChanged(nameof(FileName));
            }
        }

        public bool IsCommaDelimited
        {
            get { return BusinessObject.IsCommaDelimited; }
            set
            {
                BusinessObject.IsCommaDelimited = value;
                OnPropertyChanged(nameof(IsCommaDelimited));
            }
        }

        public bool IsFirstLineHeader
        {
            get { return BusinessObject.IsFirstLineHeader; }
            set
            {
                BusinessObject.IsFirstLineHeader = value;
                OnPropertyChanged(nameof(IsFirstLineHeader));
            }
        }

        public Type DomainType
        {
            get { return BusinessObject.DomainType; }
            set
            {
                BusinessObject.DomainType = value;
                OnPropertyChanged(nameof(DomainType));
            }
        }

        public IExportCriteria ExportCriteria
        {
            get { return BusinessObject.ExportCriteria; }
            set
            {
                BusinessObject.ExportCriteria = value;
                OnPropertyChanged(nameof(ExportCriteria));
            }
        }

        public IImportService ImportService
        {
            get { return BusinessObject.ImportService; }
            set
            {
                BusinessObject.ImportService = value;
                OnPropertyChanged(nameof(ImportService));
            }
        }

        public IRetailManagerImportService ImportRetailManagerService
        {
            get { return BusinessObject.ImportRetailManagerService; }
            set
            {
                BusinessObject.ImportRetailManagerService = value;
                OnPropertyChanged(nameof(ImportRetailManagerService));
            }
        }

        public IReceiveFromAccountantService ReceiveFromAccountantService
        {
            get { return BusinessObject.ReceiveFromAccountantService; }
            set
            {
                BusinessObject.ReceiveFromAccountantService = value;
                OnPropertyChanged(nameof(ReceiveFromAccountantService));
            }
        }

        /// <summary>
        /// The mapping lists and result counters are read straight from the settings object and
        /// have no setters. Edits made to the lists go through the methods below when the UI must
        /// be told about them.
        /// </summary>
        public IList<ImportPropertyMapping> ImportHeaders => BusinessObject.ImportHeaders;

        public IList<ImportPropertyMapping> ImportMappings => BusinessObject.ImportMappings;

        public IList<IImportResult> ImportResults => BusinessObject.ImportResults;

        public IList<IExportField> ExportFields => BusinessObject.ExportFields;

        public int ImportRecordsWithoutError => BusinessObject.ImportRecordsWithoutError;

        public int ImportRecordsWithWarning => BusinessObject.ImportRecordsWithWarning;

        public int ImportRecordsSkipped => BusinessObject.ImportRecordsSkipped;

        /// <summary>
        /// These calls hand off to the settings object unchanged, so the results are built from its
        /// current state.
        /// </summary>
        public IList<ImportMapping> GetBLImportMappings() => BusinessObject.GetBLImportMappings();

        public ImportParameters GetImportParameters() => BusinessObject.GetImportParameters();

        public IList<ImportMapping> GetMappedHeaders() => BusinessObject.GetMappedHeaders();

        public ImportSettings ToImportSettings() => BusinessObject.ToImportSettings();

        /// <summary>Matches the column to the field, freeing any field the column was matched to before.</summary>
        public void UpdateMapping(string property, int columnIndex, string columnHeader)
        {
            // Clears every mapping that holds this column or this field before matching, so a
            // column is never left on two fields; -1 and null mark an unmatched mapping. Example:
            // column 3 is on field A and B is now mapped to 3, so A is reset, then B takes column
            // 3 and its header.
            foreach (var mapping in ImportMappings.Where(m => m.ColumnIndex == columnIndex || m.Property == property))
            {
                mapping.ColumnIndex = -1;
                mapping.Header = null;
            }
            // First throws when no mapping has this property name. By that point, any mapping that
            // held the column has already been cleared.
            var matched = ImportMappings.First(m => m.Property == property);
            matched.ColumnIndex = columnIndex;
            matched.Header = columnHeader;
            // The mappings changed in place, so the whole collection is announced for bound grids
            // to refresh.
            OnPropertyChanged(nameof(ImportMappings));
        }

        /// <summary>
        /// Returns every mapping to the unmatched state (-1, no header) while keeping the list and
        /// its fields intact.
        /// </summary>
        public void ResetMappings()
        {
            foreach (var mapping in ImportMappings)
            {
                mapping.ColumnIndex = -1;
                mapping.Header = null;
            }
            OnPropertyChanged(nameof(ImportMappings));
        }

        /// <summary>
        /// The code's localised text is used as a format string with the given parameters, so its
        /// placeholders must match the parameters or string.Format throws. The code's numeric value
        /// is kept on the result.
        /// </summary>
        public IUIValidationResult WrapValidationResult(Severity severity, ValidationCodes code, string propertyName, params object[] parameters)
        {
            return new UIValidationResult(this, propertyName, severity, string.Format(code.GetLocalisedText(), parameters), (int)code);
        }

        /// <summary>
        /// Wraps a service-side result, keeping its property name so the error attaches to the
        /// matching field.
        /// </summary>
        public IUIValidationResult WrapValidationResult(IValidationResult result)
        {
            return new UIValidationResult(this, result.PropertyName, result);
        }
    }
}
