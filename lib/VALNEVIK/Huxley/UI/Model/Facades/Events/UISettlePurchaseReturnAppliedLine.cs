/*
 * Shows a stored debit-settlement line. Its bill is read through the context once, at
 * construction, and the applied amount is read from and written to the stored line itself.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A stored line of a debit settlement: the bill or order it applied the debit to and how much.</summary>
    public class UISettlePurchaseReturnAppliedLine : IUISettlePurchaseReturnEventLine
    {
        private readonly ISettlePurchaseReturnEventLineBase _line;
        private readonly IPurchaseEvent _bill;

        public UISettlePurchaseReturnAppliedLine(ISettlePurchaseReturnEventLineBase line, IUIContext context)
        {
            _line = line;
            var billLine = line as ISettlePurchaseReturnToPurchaseEventLine;
            if (billLine != null)
            {
                // Only lines that point at a bill are looked up. For any other line, or if the
                // lookup fails, _bill stays null, Date is DateTime.MinValue and TotalOwed is 0.
                context.TryGetReferenceObject(billLine.PurchaseEventId, out _bill);
            }
        }

        public PurchaseRegisterType LineType => _line is ISettlePurchaseReturnToPurchaseOrderLine ? PurchaseRegisterType.PurchaseOrder : PurchaseRegisterType.PurchaseInvoice;

        public DateTime Date => _bill?.DateOccurred ?? DateTime.MinValue;

        /// <summary>What was owed before this settlement.</summary>
        public decimal TotalOwed => _bill == null ? 0 : _bill.Amount.Value + _bill.EffectiveTaxAmount.Value - _bill.PaidToDate.Value + AppliedAmount;

        public decimal AppliedAmount
        {
            get { return _line.Amount.Value; }
            set { _line.Amount.Value = value; }
        }
    }
}
