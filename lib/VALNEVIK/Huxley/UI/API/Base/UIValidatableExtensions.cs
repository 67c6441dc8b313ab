using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.Huxley.UI.API.Base
{
    public static class UIValidatableExtensions
    {
        /// <summary>The results of the gravest severity the model has: its errors when it has any, else all it has.</summary>
        public static IEnumerable<IUIValidationResult> FirstValidationResults(this IUIValidatable validatable)
        {
            var results = validatable.ValidationResults().ToList();
            var errors = results.Where(r => r.Severity == Severity.Error).ToList();
            return errors.Any() ? errors : results;
        }

        /// <summary>The gravest result the model has for one property; null when it has none.</summary>
        public static IUIValidationResult FirstValidationResult(this IUIValidatable validatable, string propertyName)
        {
            return validatable.ValidationResults(new[] { propertyName }, true).OrderByDescending(r => r.Severity).FirstOrDefault();
        }
    }
}
