using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport
{
    public static class ImportResultExtensions
    {
        /// <summary>
        /// The code and line an import log gives a refused or warned record: its first error (or
        /// else its first warning); warnings are logged under negative codes.
        /// </summary>
        public static KeyValuePair<int, string> ParseValidationResultForLogging(this IImportResult result, IUIProductProfile productProfile, bool isReceiveFromAccountant)
        {
            var reason = result.ValidationResults.OrderBy(r => r.Severity == Severity.Error ? 0 : 1).First();
            var code = reason.Severity == Severity.Error ? reason.Code : -reason.Code;
            var kind = reason.Severity == Severity.Error ? "Error" : "Warning";
            return new KeyValuePair<int, string>(code, string.Format("{0} {1}: {2}", kind, code, reason.Message));
        }
    }
}
