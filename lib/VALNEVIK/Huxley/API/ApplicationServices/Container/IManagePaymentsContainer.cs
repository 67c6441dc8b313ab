using System.Collections.Generic;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.Huxley.API.ApplicationServices.Container
{
    /// <summary>The batch payments of the company file, and a request for the status of some of them with the signed-in user's token.</summary>
    public interface IManagePaymentsContainer
    {
        IEnumerable<IBatchPaymentProjection> BatchPayments { get; set; }
        IList<IBatchPaymentStatusProjection> BatchPaymentIdsToRefresh { get; set; }
        string AuthenticationToken { get; set; }
    }
}
