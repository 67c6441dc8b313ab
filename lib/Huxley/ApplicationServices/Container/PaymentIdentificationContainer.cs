using System.Collections.Generic;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace Huxley.ApplicationServices.Container
{
    /// <summary>A payment identification request: the operation, where it comes from and what is sent.</summary>
    public class PaymentIdentificationContainer : IPaymentIdentificationContainer
    {
        public string Operation { get; set; }
        public OperationSourceType Source { get; set; }
        public IList<IPaymentIdentificationResource> Resources { get; set; }
    }
}
