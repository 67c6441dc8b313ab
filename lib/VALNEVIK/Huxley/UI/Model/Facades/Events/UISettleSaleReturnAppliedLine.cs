/*
 * Shows a stored credit-settlement line. The sale is read through the context once, at
 * construction, and the applied amount is read from and written to the stored line.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A stored line of a credit settlement: the invoice or order it applied credit to and how much.</summary>
    public class UISettleSaleReturnAppliedLine : IUISettleSaleReturnEventLine
    {
        private readonly ISettleSaleReturnEventLineBase _line;
        private readonly ISaleEvent _sale;

        public UISettleSaleReturnAppliedLine(ISettleSaleReturnEventLineBase line, IUIContext context)
        {
            _line = line;
            var saleLine = line as ISettleSaleReturnToSaleEventLine;
            if (saleLine != null)
            {
                // Only lines pointing at a sale are looked up. Otherwise, or if the lookup fails,
                // Date is DateTime.MinValue and TotalDue is 0.
                context.TryGetReferenceObject(saleLine.SaleEventId, out _sale);
            }
        }

        public SaleRegisterType LineType => _line is ISettleSaleReturnToSaleOrderLine ? SaleRegisterType.Order : SaleRegisterType.Sales;

        public DateTime Date => _sale?.DateOccurred ?? DateTime.MinValue;

        /// <summary>What was owed before this settlement.</summary>
        public decimal TotalDue => _sale == null ? 0 : _sale.Amount.Value + _sale.EffectiveTaxAmount.Value - _sale.PaidToDate.Value + AppliedAmount;

        public decimal AppliedAmount
        {
            get { return _line.Amount.Value; }
            set { _line.Amount.Value = value; }
        }
    }
}
