using System.Linq;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the enter sales screen: the kind of sale entered, and the invoices it opens.</summary>
    public class EnterSaleContext : UIContext, IEnterSaleContext
    {
        public EnterSaleContext(IUIContext session) : base(session)
        {
        }

        public EnterSalesFormType SaleFormType { get; set; }

        /// <summary>The stored invoice of that id, or null; a reversal of it is a new sale, never reconciled.</summary>
        public ISaleEventContainer GetSaleEventContainerById(int saleEventId, bool inReversalMode)
        {
            var sale = Database.Table<SaleEvent>().FirstOrDefault(s => s.Id == saleEventId);
            return sale == null ? null : new SaleEventContainer { IsSaleEventReconciled = !inReversalMode && sale.PostedLines.Any(l => l.IsReconciled) };
        }
    }
}
