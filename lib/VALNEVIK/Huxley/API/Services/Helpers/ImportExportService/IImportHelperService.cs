using System.Collections.Generic;
using System.Globalization;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.API.Services.ImportExport;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    /// <summary>What can be imported, an import file's columns, the check of the columns matched, and the import itself.</summary>
    public interface IImportHelperService
    {
        ImportMetadata ImportMetadata { get; }
        ImportFileHeaders GetFileHeaders(string fileName, ImportExportFormat format, ImportExportFirstLine firstLine);
        IEnumerable<IValidationResult> ValidateHeaders(ImportSettings settings, IList<ImportMapping> headers);
        IEnumerable<ImportBatchResult> Import(string fileName, ImportFileFormat format, ImportFirstLine firstLine, ImportSettings settings, IList<ImportMapping> headers, IUICache cache, CultureInfo culture);
    }
}
