using System.Linq;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of linking an in-tray document to a bill: the bills of the file (of a supplier
    /// when one is chosen, open ones unless all are asked for, without a document unless those are
    /// asked for too, in the dates when given), and the link kept in the file.
    /// </summary>
    public class LinkExistingBillContext : UIContext, ILinkExistingBillContext
    {
        public LinkExistingBillContext(IUIContext session) : base(session)
        {
        }

        public PurchaseEventsContainer GetPurchaseEvents(IGetPurchaseEventsFilter filter)
        {
            var cards = Database.Table<Card>().ToDictionary(c => c.Id, c => c.Name);
            var linked = Database.Table<LinkedDocument>().Where(l => l.BusinessEventUid != null).Select(l => l.BusinessEventUid).ToList();
            return new PurchaseEventsContainer
            {
                PurchaseEvents = Database.Table<PurchaseEvent>()
                    .Where(p => (filter.SupplierId == null || p.CardId == filter.SupplierId)
                                && (filter.IsStatusAll || p.IsOpen)
                                && (filter.ShowAttached || !linked.Contains(p.Uid.ToString()))
                                && (filter.FromDate == null || p.DateOccurred.Date >= filter.FromDate.Value.Date)
                                && (filter.ToDate == null || p.DateOccurred.Date <= filter.ToDate.Value.Date))
                    .Select(p => (IPurchaseEventProjection)new PurchaseEventProjection
                    {
                        Id = p.Id,
                        EventUid = p.Uid,
                        LifecycleUid = p.Uid,
                        DateOccurred = p.DateOccurred,
                        PurchaseNumber = p.PurchaseNumber,
                        SupplierInvoiceNumber = p.SupplierInvoiceNumber,
                        SupplierName = p.CardId.HasValue && cards.ContainsKey(p.CardId.Value) ? cards[p.CardId.Value] : null,
                        Amount = p.TotalAmount,
                        BalanceDue = p.BalanceDue,
                        HasDocument = linked.Contains(p.Uid.ToString())
                    })
                    .ToList()
            };
        }

        public bool LinkDocument(ILinkedDocument linkedDocument) => CreateService<IInTrayService>().LinkDocument(linkedDocument);
    }
}
