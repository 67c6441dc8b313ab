using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Utilities
{
    public static class UIValidationResultExtensions
    {
        /// <summary>Results of checks on whole business objects, as screen results on the property each names.</summary>
        public static List<IUIValidationResult> AddFullObjectIValidationResultsToUIValidationResults(this IUIContext context, IEnumerable<IValidationResult> validationResults)
        {
            return validationResults.Select(r => (IUIValidationResult)new UIValidationResult(null, r.PropertyName, r)).ToList();
        }
    }
}
