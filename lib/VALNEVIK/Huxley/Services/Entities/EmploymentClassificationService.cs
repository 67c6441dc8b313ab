/*
 * Stores employment classifications, refusing a blank description or one that another
 * classification already uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Stores employment classification records in the company file.</summary>
    public class EmploymentClassificationService : StoreService<IEmploymentClassification, EmploymentClassification>, IEmploymentClassificationService, IIntEmploymentClassificationService
    {
        public EmploymentClassificationService(CompanyFileDatabase database) : base(database)
        {
        }

        protected override IEnumerable<IValidationResult> Validate(IEmploymentClassification item)
        {
            // The duplicate test runs only for a non-blank description. It compares without case
            // under the current culture and skips the record itself by Id.
            if (string.IsNullOrWhiteSpace(item.Description))
            {
                yield return new ValidationResult(Severity.Error, nameof(item.Description), "The classification is required.");
            }
            else if (Records.Any(r => r.Id != item.Id && string.Equals(r.Description, item.Description, StringComparison.CurrentCultureIgnoreCase)))
            {
                yield return new ValidationResult(Severity.Error, nameof(item.Description), "This classification exists already.");
            }
        }
    }
}
