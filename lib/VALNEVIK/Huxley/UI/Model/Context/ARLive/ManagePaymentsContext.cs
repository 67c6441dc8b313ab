using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context.ARLive
{
    /// <summary>
    /// The manage payments screen's session: the batch payments kept in the company file, read once
    /// for the screen, and their status asked of the super payment service.
    /// </summary>
    public class ManagePaymentsContext : UIContext, IManagePaymentsContext
    {
        private IManagePaymentsContainer _container;

        public ManagePaymentsContext(IUIContext session) : base(session)
        {
        }

        public IManagePaymentsContainer GetNewContainerObject()
        {
            if (_container == null)
            {
                _container = ARLiveDynamicType<IManagePaymentsContainer>.NewInstance();
                _container.BatchPayments = Database.Table<BatchPayment>().Select(b => (IBatchPaymentProjection)Database.Copy(b)).ToList();
            }
            return _container;
        }

        /// <summary>Asks the super payment service, signed in with the container's token, for the status of its batches; each answer is kept on the batch.</summary>
        public IList<IBatchPaymentStatusProjection> GetBatchPaymentStatus(IManagePaymentsContainer container)
        {
            if (string.IsNullOrEmpty(container.AuthenticationToken))
            {
                throw new HuxleyMPoweredServicesException(ExceptionCodes.MSuperAuthenticationTokenMissing);
            }
            var service = new MSuperService(new UIConfig().LiveSuperBrowserUrl, Database.Application.Version) { CdfId = Database.Licence.DataFileGuid, AuthenticationToken = container.AuthenticationToken };
            var statuses = container.BatchPaymentIdsToRefresh.Select(b => service.GetBatchPaymentStatus(b.BatchPaymentId)).ToList();
            foreach (var status in statuses)
            {
                Database.Table<BatchPayment>().Single(b => b.BatchPaymentId == status.BatchPaymentId).Status = status.Status;
            }
            Database.Save();
            return statuses;
        }
    }
}
