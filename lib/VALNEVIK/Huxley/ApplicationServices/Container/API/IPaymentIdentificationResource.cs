using System.Collections.Generic;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>One piece sent for payment identification, with the records it concerns.</summary>
    public interface IPaymentIdentificationResource
    {
        string ResourceId { get; set; }
        PaymentResourceType ResourceType { get; set; }
        ResourceContentType ContentType { get; set; }
        string Content { get; set; }
        List<int> RelatedRecordIds { get; set; }
    }
}
