using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.Huxley.API.Services.Core
{
    public static class ValidatorExtensions
    {
        /// <summary>The results of all the rules of the business object.</summary>
        public static IEnumerable<IValidationResult> Validate(this IValidator validator, object businessObject)
        {
            return validator.Validate(businessObject, null);
        }
    }
}
