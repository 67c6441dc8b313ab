/*
 * Holds payment event projections in a list that starts out empty rather than null.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.Huxley.API.ApplicationServices.Container
{
    public class PaymentEventsContainer
    {
        public IList<IPaymentEventProjection> PaymentEvents { get; set; } = new List<IPaymentEventProjection>();
    }
}
