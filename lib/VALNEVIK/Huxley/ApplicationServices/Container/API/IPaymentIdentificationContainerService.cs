/*
 * A service contract with one call that takes a payment identification container and returns a
 * result.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>Sends payment identification requests to the online payments service.</summary>
    public interface IPaymentIdentificationContainerService : IServiceBase
    {
        /// <summary>
        /// The validation results come back through the out parameter rather than the return value,
        /// so callers must read both to know the outcome.
        /// </summary>
        IPaymentIdentificationContainerResult GetPaymentIdentificationResult(IPaymentIdentificationContainer container, out IEnumerable<IValidationResult> validationResults);
    }
}
