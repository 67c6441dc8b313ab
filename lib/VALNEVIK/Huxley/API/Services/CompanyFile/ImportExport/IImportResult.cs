using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport
{
    /// <summary>What became of one imported record, why, and the file lines it came from.</summary>
    public interface IImportResult
    {
        IEnumerable<IValidationResult> ValidationResults { get; }
        ImportResultType Type { get; set; }
        IEnumerable<string> RecordLines { get; }
    }
}
