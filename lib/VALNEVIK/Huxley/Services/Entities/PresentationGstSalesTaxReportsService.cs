/*
 * Validates GST return options passed as an untyped object and reports errors against the property
 * names they concern. Validate casts the object, runs the fixed checks in Check, then keeps only
 * the results for the asked properties.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Checks GST return options before a GST report is run from them.</summary>
    public class PresentationGstSalesTaxReportsService : IPresentationGstSalesTaxReportsService
    {
        public PresentationGstSalesTaxReportsService(CompanyFileDatabase database)
        {
        }

        /// <summary>
        /// An object of another type yields no results rather than an error. A null or empty name
        /// list means every property is checked.
        /// </summary>
        public IEnumerable<IValidationResult> Validate(object businessObject, IEnumerable<string> propertyNames)
        {
            var options = businessObject as INZGSTReturnOptions;
            var names = (propertyNames ?? Enumerable.Empty<string>()).ToList();
            // Example: with names {"LastReportingDate"} and both checks failing, only the date
            // error is returned.
            return options == null ? Enumerable.Empty<IValidationResult>() : Check(options).Where(r => names.Count == 0 || names.Contains(r.PropertyName)).ToList();
        }

        private static IEnumerable<IValidationResult> Check(INZGSTReturnOptions options)
        {
            if (options.ReportingFrequency == NZGSTReportingPeriod.NoReturn)
            {
                yield return new ValidationResult(Severity.Error, nameof(INZGSTReturnOptions.ReportingFrequency), "The business is not registered for GST, so there is no return to report.");
            }
            // An unset date is the DateTime default, so any real date passes this check.
            if (options.LastReportingDate == default(System.DateTime))
            {
                yield return new ValidationResult(Severity.Error, nameof(INZGSTReturnOptions.LastReportingDate), "Choose the last month of the return period.");
            }
        }
    }
}
