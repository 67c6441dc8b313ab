using System;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Blocks;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
    /// <summary>
    /// Wraps a purchase debit or discount and builds the settlement that applies it to one purchase
    /// or purchase order.
    /// </summary>
    public class UIApplyPurchaseDiscountHelper : UIObject<IPurchaseEvent> 
    {
        private readonly int _purchaseId;
        private readonly bool _isOrder;
        private string _cardName;

        public UIApplyPurchaseDiscountHelper(IPurchaseEvent discount, int purchaseId, bool isOrder)
            : base(discount)
        {
            _purchaseId = purchaseId;
            _isOrder = isOrder;
        }

        /// <summary>
        /// Returns the identifier of the purchase event to which the discount is being applied.
        /// </summary>
        public int PurchaseEventId
        {
            get { return _purchaseId; }
        }

        private ISettlePurchaseReturnEventService SettlePurchaseReturnService
        {
            // A new service is requested on every access, so each use in GetSettledDiscount gets
            // its own instance.
            get { return ((IServiceCreator)Context).CreateService<ISettlePurchaseReturnEventService>(false); }
        }

        /// <summary>
        /// Initializes the CardName instance.
        /// </summary>
        /// <param name="cardname">The name of the current card.</param>
        public void InitHelper(string cardname)
        {
            _cardName = cardname;
        }

        public IPurchaseEvent GetDiscount()
        {
            return BusinessObject;
        }

        /// <summary>
        /// Initializes a <see cref="ISettlePurchaseReturnEvent"/> with contents from an existing <see cref="IPurchaseEvent"/>.
        /// </summary>
        public ISettlePurchaseReturnEvent GetSettledDiscount(IPurchaseEvent source)
        {
            // Grab the default values from the server API for a new settle transaction and override the defaults 
            // with the values from the specified source.
            ISettlePurchaseReturnEvent settle = SettlePurchaseReturnService.GetNewItem(source);

            // Sets the AccountId property so that we can save the transaction later. DO NOT REMOVE!!!
            settle.AccountId = source.AccountId;

            // Set the memo string based on the card name and the event id of the origin Purchase event
            string eventId = source.EventId;
            // Unsaved sources have no event id yet, so the memo shows the auto-increment label
            // instead.
            if (String.IsNullOrEmpty(eventId))
            {
                eventId = Languages.Enum_Transactions_AutoIncrement;
            }

            // If InitHelper was not called, the card name is null and the memo starts with an
            // empty name.
            settle.Memo = String.Format("{0}: Debit from {1}", _cardName, eventId);
            settle.CategoryId = source.CategoryId;
            settle.CardId = source.CardId;
            settle.DateOccurred = source.DateOccurred;
            settle.Properties.Add(EventPropertyKeys.CreatedByScreen, new PropertyObject((int)EventScreen.Pricing));

            settle.ForeignCurrencyId = source.ForeignCurrencyId;
            settle.ForeignCurrencyCode = source.ForeignCurrencyCode;
            settle.CurrencyExchangeRate = source.CurrencyExchangeRate;

            ISettlePurchaseReturnEventLineBase newLine;
            // The order flag picks the line type, so the cast below always matches the line just
            // created.
            if (_isOrder)
            {
                newLine = SettlePurchaseReturnService.GetNewPurchaseOrderLine();
                ((ISettlePurchaseReturnToPurchaseOrderLine) newLine).PurchaseOrderId = _purchaseId;
            }
            else
            {
                newLine = SettlePurchaseReturnService.GetNewPurchaseEventLine();
                ((ISettlePurchaseReturnToPurchaseEventLine) newLine).PurchaseEventId = _purchaseId;
            }

            newLine.AccountId = source.AccountId;

            if (settle.IsForeignPayment)
            {
                // Remaining foreign amount is the allocated amount less the amount plus its
                // effective tax; a null foreign amount counts as zero.
                newLine.AmountForeign = source.AllocatedAmountForeign - (source.AmountForeign.GetValueOrDefault() + source.EffectiveTaxAmountForeign);
                // Home amount is foreign divided by the rate, rounded to cents away from zero; a
                // null rate counts as 1, so 50.00 at rate 1.25 gives 40.00. A zero rate throws.
                newLine.Amount.Value = decimal.Round(newLine.AmountForeign.GetValueOrDefault() / settle.CurrencyExchangeRate.GetValueOrDefault(1), 2, MidpointRounding.AwayFromZero);
            }
            else
            {
                // Uses the Value of each amount directly, so none of these amounts may be null
                // here.
                newLine.Amount.Value = source.AllocatedAmount.Value - (source.Amount.Value + source.EffectiveTaxAmount.Value);
            }

            settle.Lines.Add(newLine);

            return settle;
        }
    }
}
