using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport
{
    /// <summary>An import file that can't be read as a whole, and why.</summary>
    public class HuxleyImportException : Exception
    {
        public HuxleyImportException(IEnumerable<IValidationResult> validationResults, string message) : base(message)
        {
            ValidationResults = validationResults;
        }

        public IEnumerable<IValidationResult> ValidationResults { get; }
    }
}
