// Stand-in for the online payments service's payment identification: it cannot be reached here,
// so every request fails with that message.
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.OnlinePayments
{
    public class PaymentIdentificationContainerService : IPaymentIdentificationContainerService
    {
        public PaymentIdentificationContainerService(CompanyFileDatabase database)
        {
        }

        public IPaymentIdentificationContainerResult GetPaymentIdentificationResult(IPaymentIdentificationContainer container, out IEnumerable<IValidationResult> validationResults)
        {
            throw new InvalidOperationException("The online payments service cannot be reached, so no payment can be identified.");
        }
    }
}
