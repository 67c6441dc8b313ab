/*
 * Gives the manage payments screen a new container and the batch payment statuses for a given
 * container.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context.ARLive
{
    public interface IManagePaymentsContext : IUIContext
    {
        IManagePaymentsContainer GetNewContainerObject();
        IList<IBatchPaymentStatusProjection> GetBatchPaymentStatus(IManagePaymentsContainer container);
    }
}
