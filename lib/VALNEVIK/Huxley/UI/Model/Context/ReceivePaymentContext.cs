/*
 * Loads and saves customer payments for the receive payments screen. Each loader stores what it
 * returns in _container, and Fill adds the next number and the blank finance charge templates.
 * ProcessContainerObject works on a new container filled by SetContainerContents handlers. It
 * checks the results, inserts any finance charge sale first so unlinked payment lines can point to
 * it, saves the payment, then inserts each discount sale with a settlement applying it. Ids of
 * inserted sales collect in _toPrint until ClearListofSaleEventToPrintId runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.Utilities.Eventing;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The receive payments screen's session: loads payments, reversals and new payments (for a
    /// customer, with their open sales), and saves the payment the screen puts in the container
    /// with the finance charge sale it pays and the discounts it gives, each discount applied to
    /// its invoice or order.
    /// </summary>
    public class ReceivePaymentContext : UIContext, IReceivePaymentContext
    {
        /// <summary>
        /// Ids of the finance charge and discount sales inserted by saves; they build up across
        /// saves until cleared.
        /// </summary>
        private readonly List<int> _toPrint = new List<int>();
        /// <summary>
        /// The last container handed out by a loader. ProcessContainerObject does not set it, and
        /// ResetContainer nulls it.
        /// </summary>
        private IReceivePaymentContainer _container;

        public ReceivePaymentContext(IUIContext session) : base(session)
        {
        }

        public event Action<IUISetContainerContextsArgs> SetContainerContents;
        public event Action<NotificationArgs> ProcessContainerSuccess;
        public event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;

        /// <summary>
        /// Set after the payment is inserted or updated but before discounts are saved, so it holds
        /// the id even if a discount save then throws.
        /// </summary>
        public int? SavedReceivePaymentId { get; private set; }

        public IEnumerable<int> ListOfSaleEventToPrint => _toPrint.ToList();

        private IIntReceivePaymentEventService Payments => CreateService<IIntReceivePaymentEventService>();

        private IIntSaleEventService Sales => CreateService<IIntSaleEventService>();

        public IReceivePaymentContainer GetContainerObject()
        {
            return _container;
        }

        public IReceivePaymentContainer GetContainerObject(int receivePaymentId)
        {
            var payment = Payments.GetItemById(receivePaymentId);
            // An unknown id gives null and leaves _container as it was.
            return payment == null ? null : _container = Fill(new ReceivePaymentContainer { ReceivePayment = payment, IsFinanciallyEditable = Payments.IsFinanciallyEditable(payment), IsLinkedToConvertedDeposit = Payments.IsLinkedToConvertedDeposit(payment) });
        }

        public IReceivePaymentContainer GetReversalContainerObject(int receivePaymentId)
        {
            var payment = Payments.GetItemById(receivePaymentId);
            // The reversal container has no editable or converted deposit flags set.
            return payment == null ? null : _container = Fill(new ReceivePaymentContainer { ReceivePayment = Payments.GetReversal(payment) });
        }

        public IReceivePaymentContainer GetNewContainerObject()
        {
            return _container = Fill(new ReceivePaymentContainer { ReceivePayment = Payments.GetNewItem() });
        }

        public IReceivePaymentContainer GetNewContainerObjectForCard(int cardId)
        {
            var container = new ReceivePaymentContainer { ReceivePayment = Payments.GetNewItem() };
            // The card id is set before Fill, and the card is loaded for the screen with its open
            // invoices, orders and returns.
            container.ReceivePayment.CardId = cardId;
            var sales = CreateService<IPresentationSalesService>();
            container.CardSaleSummary = new CardSaleSummary
            {
                Card = Database.FindById<ICard>(cardId),
                SaleOpenInvoicesSummary = sales.GetSaleInvoiceSummary(cardId),
                SaleOrdersSummary = sales.GetSaleOrderSummary(cardId),
                SaleReturnsSummary = sales.GetSaleReturnsSummary(cardId)
            };
            return _container = Fill(container);
        }

        public void ClearListofSaleEventToPrintId()
        {
            _toPrint.Clear();
        }

        public IDictionary<int, T> GetCachedItemMap<T>() where T : class, IBusinessObject
        {
            // Every stored item of type T is copied by Database.Copy and keyed by Id. ToDictionary
            // throws on a repeated Id.
            return Database.FindAll<T>().ToDictionary(i => i.Id, Database.Copy);
        }

        public void ResetContainer()
        {
            _container = null;
        }

        /// <summary>
        /// Has the screen put its payment in a container, stops at errors, lets listeners refuse
        /// warnings, checks the payment, then saves the finance charge sale (the payment's
        /// finance charge line paying it), the payment, and each discount with its settlement.
        /// </summary>
        public SaveResult ProcessContainerObject()
        {
            var container = new ReceivePaymentContainer();
            var args = new SetContainerContentsArgs(container);
            SetContainerContents?.Invoke(args);
            if (args.ValidationResults.Any(r => r.Severity == Severity.Error))
            {
                throw new HuxleyUIValidationException(args.ValidationResults.Where(r => r.Severity == Severity.Error).ToList());
            }
            // For warnings only, Proceed starts true, so the save goes on unless a listener clears
            // it.
            if (args.ValidationResults.Any())
            {
                var messages = new ProcessValidationMessageArgs(args.ValidationResults) { Proceed = true };
                ProcessValidationMessages?.Invoke(messages);
                if (!messages.Proceed)
                {
                    return new SaveResult { SaveSuccess = false };
                }
            }
            var payment = container.ReceivePayment;
            // A handler that put no payment in the container gets a failed result, and nothing is
            // saved.
            if (payment == null)
            {
                return new SaveResult { SaveSuccess = false };
            }
            // The payment service is used as a validator. Only its errors stop the save; warnings
            // pass.
            var errors = ((VALNEVIK.Huxley.API.Services.Core.IValidator)Payments).Validate(payment, null).Where(r => r.Severity == Severity.Error).ToList();
            if (errors.Any())
            {
                throw new HuxleyValidationException(errors);
            }
            if (container.financeCharge != null)
            {
                // The charge is inserted before the payment so that its new id exists to fill in
                // below.
                var charge = Sales.InsertItem(container.financeCharge);
                _toPrint.Add(charge.Id);
                // Lines with SaleEventId 0 are those not yet tied to a sale, and every one of them
                // is pointed at the new finance charge.
                foreach (var line in payment.Lines.OfType<IReceivePaymentToSaleEventLine>().Where(l => l.SaleEventId == 0))
                {
                    line.SaleEventId = charge.Id;
                }
            }
            // IsNew picks insert or update. The returned object replaces the local one, so its Id
            // is the stored one.
            payment = payment.IsNew ? Payments.InsertItem(payment) : Payments.UpdateItem(payment);
            SavedReceivePaymentId = payment.Id;
            // Each key is an unsaved discount sale. Its value pairs the id of the sale or order
            // the discount was given on with whether that is an order. A null map means there are
            // no discounts.
            foreach (var discount in container.SaleDiscount ?? new Dictionary<ISaleEvent, KeyValuePair<int, bool>>())
            {
                SaveDiscount(container, Sales.InsertItem(discount.Key), discount.Value.Key, discount.Value.Value);
            }
            ProcessContainerSuccess?.Invoke(new NotificationArgs(true));
            return new SaveResult { SavedObject = payment };
        }

        /// <summary>Applies the whole credit of the saved discount to the sale or order it was given on.</summary>
        private void SaveDiscount(IReceivePaymentContainer container, ISaleEvent discount, int saleId, bool isOrder)
        {
            _toPrint.Add(discount.Id);
            var settlements = CreateService<IIntSettleSaleReturnEventService>();
            var settlement = settlements.GetNewItem(discount);
            // SettleMemoText is a format string that takes the card name and then the discount's
            // number.
            settlement.Memo = string.Format(container.SettleMemoText, container.CardName, discount.EventId);
            settlement.DateOccurred = discount.DateOccurred;
            // Marks the settlement as made by the settle returns and credits window.
            settlement.Properties[container.BUSINESSEVENTPROPERTY_CREATEDBYSCREEN] = new PropertyObject(container.SettleReturnsandCreditsWindowID);
            ISettleSaleReturnEventLineBase line;
            if (isOrder)
            {
                var orderLine = settlements.GetNewSaleOrderLine();
                orderLine.SaleOrderId = saleId;
                // Order lines post to the collected deposits default account, or to no account
                // when that default is not set.
                orderLine.AccountId = DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.CollectedDeposits)?.AccountId;
                line = orderLine;
            }
            else
            {
                var saleLine = settlements.GetNewSaleEventLine();
                saleLine.SaleEventId = saleId;
                // Sale lines post to the discount's own account.
                saleLine.AccountId = discount.AccountId;
                line = saleLine;
            }
            // The settled amount is the allocation beyond the discount's amount plus tax. For
            // example, allocated 120 with amount 100 and tax 10 gives 10.
            line.Amount.Value = discount.AllocatedAmount.Value - (discount.Amount.Value + discount.EffectiveTaxAmount.Value);
            settlement.Lines.Add(line);
            settlements.InsertItem(settlement);
        }

        /// <summary>Adds the next number and the blank finance charge sale and lines.</summary>
        private ReceivePaymentContainer Fill(ReceivePaymentContainer container)
        {
            // Every loader passes through here, so each container carries a fresh next number plus
            // a blank finance charge sale, sale line and payment line.
            container.NextEventId = Payments.GetNextEventId();
            container.NewSaleEvent = Sales.GetNewFinanceCharge();
            container.NewSaleEventLine = Sales.GetNewLine();
            container.NewFinanceChargeLine = Payments.GetNewSaleEventLine();
            return container;
        }
    }
}
