/*
 * Adds a one-argument Validate to IValidator. It calls the two-argument Validate with an empty
 * sequence of strings and returns those results unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Core.Validation
{
    public static class ValidatorExtensions
    {
        /// <summary>Every rule the business object breaks.</summary>
        public static IEnumerable<IValidationResult> Validate(this IValidator validator, object businessObject)
        {
            return validator.Validate(businessObject, Enumerable.Empty<string>());
        }
    }
}
