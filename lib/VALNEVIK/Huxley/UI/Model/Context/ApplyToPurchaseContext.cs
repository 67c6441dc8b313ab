/*
 * Applies a supplier debit to bills and orders. Loading builds a container around the debit and a
 * settlement (a new one, a stored one or a reversal) and keeps it as Container. Saving takes the
 * settlement the screen put in the container and writes, in this order: an optional finance charge
 * bill, the settlement itself, and one discount debit per entry of the discount list. Each
 * discount debit is applied to its bill or order by a settlement of its own and is collected in
 * DiscountPrintList.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of applying a supplier's debit to their bills and orders: saves the settlement
    /// the screen puts in the container, with the finance charge bill it pays and each discount
    /// taken (saved as a debit, then applied to its bill or order by its own settlement).
    /// </summary>
    public class ApplyToPurchaseContext : ContainerProcessContext<IApplyToPurchaseContainer>, IApplyToPurchaseContext
    {
        public ApplyToPurchaseContext(IUIContext session) : base(session)
        {
        }

        /// <summary>
        /// Cleared and refilled on every save that has a settlement; it holds the saved discount
        /// debits in the order they were written.
        /// </summary>
        public IList<IPurchaseEvent> DiscountPrintList { get; } = new List<IPurchaseEvent>();

        /// <summary>
        /// The service is requested from CreateService on every use rather than stored in the
        /// context.
        /// </summary>
        private IIntSettlePurchaseReturnEventService Settlements => CreateService<IIntSettlePurchaseReturnEventService>();

        private IIntPurchaseEventService Purchases => CreateService<IIntPurchaseEventService>();

        public IApplyToPurchaseContainer GetNewApplyToPurchaseContainerObject(int purchaseEventId)
        {
            // This is the debit being applied; when no purchase event has the id, nothing is
            // loaded and null is returned.
            var debit = Purchases.GetItemById(purchaseEventId);
            if (debit == null)
            {
                return null;
            }
            // Load also sets Container; the line below overwrites it.
            var loaded = Load(debit, Settlements.GetNewItem(debit));
            // A blank bill line goes with the returned container as its finance charge line.
            loaded.FinanceChargeLine = Settlements.GetNewPurchaseEventLine();
            // The kept container is left without the settlement: the screen puts it there when it saves.
            Container = new ApplyToPurchaseContainer { LinkedPurchase = debit, FinanceChargeLine = loaded.FinanceChargeLine, NextEventId = loaded.NextEventId, IsFinanciallyEditable = loaded.IsFinanciallyEditable };
            return loaded;
        }

        public IApplyToPurchaseContainer GetApplyToPurchaseContainerObjectById(int id)
        {
            var settlement = Settlements.GetItemById(id);
            // The debit is found through the settlement's purchase event id.
            return settlement == null ? null : Load(Purchases.GetItemById(settlement.PurchaseEventId), settlement);
        }

        public IApplyToPurchaseContainer GetReversalContainerObjectById(int id)
        {
            var settlement = Settlements.GetItemById(id);
            // The service builds the reversal from the stored settlement; the debit stays the one
            // that settlement applied.
            return settlement == null ? null : Load(Purchases.GetItemById(settlement.PurchaseEventId), Settlements.GetReversal(settlement));
        }

        private IApplyToPurchaseContainer Load(IPurchaseEvent debit, ISettlePurchaseReturnEvent settlement)
        {
            // The settlement's own event id is used when it has one; otherwise the service
            // supplies the next free id. The service also decides whether the settlement can be
            // changed financially.
            Container = new ApplyToPurchaseContainer { LinkedPurchase = debit, SettleEvent = settlement, NextEventId = settlement.EventId ?? Settlements.GetNextEventId(), IsFinanciallyEditable = Settlements.IsFinanciallyEditable(settlement) };
            return Container;
        }

        protected override object SaveContainer(IApplyToPurchaseContainer container)
        {
            var settlement = container.SettleEvent;
            // Without a settlement nothing is written, DiscountPrintList keeps what the previous
            // save put in it, and null is returned.
            if (settlement == null)
            {
                return null;
            }
            DiscountPrintList.Clear();
            // The finance charge bill must be inserted before the settlement, because the
            // settlement lines that point at no bill yet (purchase event id 0) need the new bill's
            // id.
            if (container.isFinanceChargeRequired)
            {
                var charge = Purchases.GetNewItem();
                charge.DateOccurred = container.DateOccured;
                charge.AccountId = container.AccountId;
                charge.CardId = container.CardId;
                charge.Memo = container.Memo;
                charge.CategoryId = container.CategoryId;
                // The container supplies each of these properties as a key and value pair, which
                // is written into the bill's property bag.
                charge.Properties[container.CreatedByScreen.Key] = container.CreatedByScreen.Value;
                charge.Properties[container.IsTaxInclusiveOnScreen.Key] = container.IsTaxInclusiveOnScreen.Value;
                var line = Purchases.GetNewLine();
                line.Amount.Value = container.LineAmount;
                line.AmountForeign = container.LineAmountForeign;
                line.AccountId = container.LineAccountId;
                charge.Lines.Add(line);
                var chargeId = Purchases.InsertItem(charge).Id;
                // Every settlement line still at purchase event id 0 is pointed at the new finance
                // charge bill.
                foreach (var chargeLine in settlement.Lines.OfType<ISettlePurchaseReturnToPurchaseEventLine>().Where(l => l.PurchaseEventId == 0))
                {
                    chargeLine.PurchaseEventId = chargeId;
                }
            }
            // The saved settlement replaces the local one and is the value the method returns.
            settlement = settlement.IsNew ? Settlements.InsertItem(settlement) : Settlements.UpdateItem(settlement);
            // A null discount list counts as empty. Each entry maps a bill or order id to the
            // discount amount and its register type. For example, 17 mapped to 12.50 and
            // PurchaseOrder gives a 12.50 discount debit applied to order 17.
            foreach (var discount in container.DiscountList ?? new Dictionary<int, KeyValuePair<decimal, PurchaseRegisterType>>())
            {
                // Any register type other than PurchaseOrder is looked up as a bill.
                var isOrder = discount.Value.Value == PurchaseRegisterType.PurchaseOrder;
                IPurchaseEvent debit;
                string number;
                if (isOrder)
                {
                    var order = CreateService<IIntPurchaseOrderService>().GetItemById(discount.Key);
                    debit = Purchases.GetNewDiscount(order, discount.Value.Key);
                    number = order.EventId;
                }
                else
                {
                    var bill = Purchases.GetItemById(discount.Key);
                    debit = Purchases.GetNewDiscount(bill, discount.Value.Key);
                    number = bill.EventId;
                }
                // The memo names the card and the bill or order number; when that number is empty,
                // the container's TransactionsAutoIncrement is used instead.
                debit.Memo = string.Format("{0}: Discounts on {1}", container.CardName, string.IsNullOrEmpty(number) ? container.TransactionsAutoIncrement : number);
                debit.DateOccurred = container.DateOccured;
                debit.Properties[container.DiscountCreatedByScreen.Key] = container.DiscountCreatedByScreen.Value;
                // The debit is inserted before its settlement is made, because the settlement is
                // created from the saved debit and its memo uses the debit's event id.
                debit = Purchases.InsertItem(debit);
                var discountSettlement = Settlements.GetNewItem(debit);
                discountSettlement.DateOccurred = container.DateOccured;
                discountSettlement.Memo = string.Format("{0}: Debit from {1}", container.CardName, debit.EventId);
                ISettlePurchaseReturnEventLineBase discountLine;
                if (isOrder)
                {
                    var orderLine = Settlements.GetNewPurchaseOrderLine();
                    orderLine.PurchaseOrderId = discount.Key;
                    discountLine = orderLine;
                }
                else
                {
                    var billLine = Settlements.GetNewPurchaseEventLine();
                    billLine.PurchaseEventId = discount.Key;
                    discountLine = billLine;
                }
                // The settlement line takes the discount debit's account and the discount amount,
                // and points at the bill or order the discount was taken on.
                discountLine.AccountId = debit.AccountId;
                discountLine.Amount.Value = discount.Value.Key;
                discountSettlement.Lines.Add(discountLine);
                Settlements.InsertItem(discountSettlement);
                // The saved debit, carrying its event id, is added to the list.
                DiscountPrintList.Add(debit);
            }
            return settlement;
        }
    }
}
