using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of the sales register. The rows read are kept until the container is reset, so
    /// a refresh after a reset reads the file again; the returns are read anew each time.
    /// </summary>
    public class SalesRegisterContext : UIContext
    {
        private ISalesRegisterContainer _container;

        public SalesRegisterContext(CompanyFileDatabase database, IUIViewPresenter presenter) : base(database, presenter)
        {
        }

        public SalesRegisterContext(IUIContext session) : base(session)
        {
        }

        public void ResetContainer()
        {
            _container = null;
        }

        public ISalesRegisterContainer GetAllSaleRegisterSummary(int? cardId, DateTime? fromDate, DateTime toDate)
        {
            return _container ?? (_container = new SalesRegisterContainer { SaleRegisters = CreateService<IPresentationSalesService>().GetAllSaleRegisterSummary(cardId, fromDate, toDate) });
        }

        public ISalesRegisterContainer GetSaleReturnsSummary(int? cardId)
        {
            return _container = new SalesRegisterContainer { SaleRegisters = CreateService<IPresentationSalesService>().GetSaleReturnsSummary(cardId) };
        }

        /// <summary>How many documents are linked to each record uid asked for; the key names the kind of record.</summary>
        public IDictionary<string, int> GetAttachmentCounts(string relationshipKey, List<string> uids)
        {
            var links = Database.Table<LinkedDocument>();
            return uids.Distinct().ToDictionary(uid => uid, uid => links.Count(l => l.BusinessEventUid == uid));
        }
    }
}
