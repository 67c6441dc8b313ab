/*
 * A settable record of one online payment resource: its id, its resource and content types, its
 * content text, and the ids of related records, which start out null.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace Huxley.ApplicationServices.Container
{
    public class PaymentIdentificationResource : IPaymentIdentificationResource
    {
        public string ResourceId { get; set; }
        public PaymentResourceType ResourceType { get; set; }
        public ResourceContentType ContentType { get; set; }
        public string Content { get; set; }
        public List<int> RelatedRecordIds { get; set; }
    }
}
