/*
 * Lists cash payments for linking an in-tray document and makes the link through the in-tray
 * service. Payments are filtered by supplier card and date range. Each gets its card's name and a
 * flag showing whether a linked document already names its UID as business event.
 */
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
    /// <summary>The session of linking an in-tray document to a payment: the payments of the file, and the link kept in the file.</summary>
    public class LinkExistingSpendMoneyContext : UIContext, ILinkExistingSpendMoneyContext
    {
        public LinkExistingSpendMoneyContext(IUIContext session) : base(session)
        {
        }

        public PaymentEventsContainer GetPaymentEvents(IGetPaymentEventsFilter filter)
        {
            var cards = Database.Table<Card>().ToDictionary(c => c.Id, c => c.Name);
            // UIDs that already have a linked document; HasDocument below compares each payment's
            // UID string against this list.
            var linked = Database.Table<LinkedDocument>().Where(l => l.BusinessEventUid != null).Select(l => l.BusinessEventUid).ToList();
            return new PaymentEventsContainer
            {
                PaymentEvents = Database.Table<CashPayment>()
                    .Where(p => (filter.SupplierId == null || p.CardId == filter.SupplierId)
                                && (filter.FromDate == null || p.DateOccurred.Date >= filter.FromDate.Value.Date)
                                && (filter.ToDate == null || p.DateOccurred.Date <= filter.ToDate.Value.Date))
                    .Select(p => (IPaymentEventProjection)new PaymentEventProjection
                    {
                        // PayeeName is null when the payment has no card or its card is missing.
                        // HasDocument is false for a payment with no UID.
                        Id = p.Id,
                        EventUid = p.UID?.ToString(),
                        LifecycleUid = p.UID,
                        DateOccurred = p.DateOccurred,
                        EventId = p.EventId,
                        PayeeName = p.CardId.HasValue && cards.ContainsKey(p.CardId.Value) ? cards[p.CardId.Value] : null,
                        Memo = p.Memo,
                        Amount = p.PaidAmount,
                        HasDocument = p.UID != null && linked.Contains(p.UID.ToString())
                    })
                    .ToList()
            };
        }

        public bool LinkDocument(ILinkedDocument linkedDocument) => CreateService<IInTrayService>().LinkDocument(linkedDocument);
    }
}
