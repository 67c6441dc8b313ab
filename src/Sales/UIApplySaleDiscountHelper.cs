/*
 * Wraps a sale event used as a discount and turns it into a settle-sale-return event that credits
 * the unallocated difference back to a single sale order or sale event. The target id and whether
 * it is an order are fixed at construction. InitHelper supplies the card name used in the memo, so
 * call it before GetSettledDiscount.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
    public class UIApplySaleDiscountHelper : UIObject<ISaleEvent>
    {
        private readonly int _saleId;
        private readonly bool _isOrder;
        private ISettleSaleReturnEventService _settleSaleReturnEventService;

        public UIApplySaleDiscountHelper(ISaleEvent discount, int saleId, bool isOrder)
                : base(discount)
        {
            _saleId = saleId;
            _isOrder = isOrder;
        }
        public int SaleId
        {
            get { return _saleId; }
        }

        private string CardName { get; set; }

        /// <summary>
        /// Created on first access and reused for later settlements.
        /// </summary>
        protected ISettleSaleReturnEventService SettleSaleReturnEventService
        {
            get 
            {
                return _settleSaleReturnEventService ?? (_settleSaleReturnEventService = ((IServiceCreator)Context).CreateService<ISettleSaleReturnEventService>(false));
            }
        }

        public void InitHelper(string cardname)
        {
            CardName = cardname;
        }

        public ISaleEvent GetDiscount()
        {
            return BusinessObject;
        }

        public ISettleSaleReturnEvent GetSettledDiscount(ISaleEvent source)
        {
            var settleDiscount = SettleSaleReturnEventService.GetNewItem(source);
            settleDiscount.AccountId = source.AccountId;

            // An empty event id falls back to the auto-increment label text for the memo.
            var sourceId = string.IsNullOrEmpty(source.EventId) ? Languages.Enum_Transactions_AutoIncrement : source.EventId;

            settleDiscount.Memo = string.Format("{0}: Credit from {1}", CardName, sourceId);
            settleDiscount.CategoryId = source.CategoryId;
            settleDiscount.CardId = source.CardId;
            settleDiscount.DateOccurred = source.DateOccurred;
            settleDiscount.Properties.Add(EventPropertyKeys.CreatedByScreen, new PropertyObject((int)CreatedByScreen.SaleDiscount));

            ISettleSaleReturnEventLineBase line;

            // The order flag picks the line type, and the sale id goes into the matching field.
            if (_isOrder)
            {
                line = SettleSaleReturnEventService.GetNewSaleOrderLine();
                ((ISettleSaleReturnToSaleOrderLine)line).SaleOrderId = _saleId;
            }
            else
            {
                line = SettleSaleReturnEventService.GetNewSaleEventLine();
                ((ISettleSaleReturnToSaleEventLine)line).SaleEventId = _saleId;
            }

            line.AccountId = source.AccountId;
            // For example, an allocated amount of 150 with an amount of 100 and tax of 10 gives a
            // line of 40, while an allocated amount of 110 gives 0.
            line.Amount.Value = source.AllocatedAmount.Value - (source.Amount.Value + source.EffectiveTaxAmount.Value);
            // Foreign amounts use the same formula and are set only for foreign sales.
            if (source.IsForeignSale)
            {
                line.AmountForeign = source.AllocatedAmountForeign - (source.AmountForeign + source.EffectiveTaxAmountForeign);
            }

            settleDiscount.Lines.Add(line);

            return settleDiscount;
        }
    }
}
