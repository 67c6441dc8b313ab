using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of the purchases register. The rows read are kept until the container is reset,
    /// so a refresh after a reset reads the file again.
    /// </summary>
    public class PurchaseRegisterContext : UIContext
    {
        private IPurchaseRegisterContainer _container;

        public PurchaseRegisterContext(IUIContext session) : base(session)
        {
        }

        public void ResetContainer()
        {
            _container = null;
        }

        /// <summary>The bills, orders and quotes of the supplier (or all) in the dates, with the open returns and debits.</summary>
        public IPurchaseRegisterContainer GetAllPurchaseRegisterSummary(int? cardId, DateTime? fromDate, DateTime? toDate)
        {
            if (_container == null)
            {
                var service = CreateService<IPresentationPurchasesService>();
                _container = new PurchaseRegisterContainer
                {
                    PurchaseRegisters = service.GetAllPurchaseRegisterSummary(cardId, fromDate, toDate ?? DateTime.MaxValue),
                    PurchaseReturnsSummary = service.GetPurchaseReturnsSummary(cardId)
                };
            }
            return _container;
        }

        /// <summary>How many documents are linked to each record uid asked for.</summary>
        public IDictionary<string, int> GetAttachmentCounts(List<string> uids)
        {
            var links = Database.Table<LinkedDocument>();
            return uids.Distinct().ToDictionary(uid => uid, uid => links.Count(l => l.BusinessEventUid == uid));
        }
    }
}
