/*
 * Base for the lines of a stored supplier payment. It wraps the stored payment line and reads and
 * writes the applied amount directly on it, while subclasses supply the purchase id, type, date
 * and current balance. Status and the amount owed before this payment are derived from that
 * balance. The currency members always return null, so IsForeignPayment is always false, and the
 * discount amounts are held only on this object.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A stored line of a supplier payment: the bill or order it paid and how much.</summary>
    public abstract class UIPayBillAppliedLine : IUIPayBillEventLine
    {
        /// <summary>
        /// The stored payment line; AppliedAmount reads and writes through to its Amount.
        /// </summary>
        private readonly IPayBillEventLineBase _line;

        protected UIPayBillAppliedLine(IPayBillEventLineBase line, IUIContext context)
        {
            _line = line;
            Context = context;
        }

        protected IUIContext Context { get; }

        public abstract int PurchaseId { get; }

        public abstract PurchaseRegisterType LineType { get; }

        public abstract DateTime Date { get; }

        /// <summary>What the bill or order owes now.</summary>
        protected abstract decimal BalanceDue { get; }

        /// <summary>
        /// Example: an order is always Open; a bill with a balance of 50 is OpenBill, one at -10 is
        /// CreditToReceive, and one at 0 is ReceivedInFull.
        /// </summary>
        public PurchaseRegisterStatus StatusCode => LineType == PurchaseRegisterType.Order ? PurchaseRegisterStatus.Open : BalanceDue > 0 ? PurchaseRegisterStatus.OpenBill : BalanceDue < 0 ? PurchaseRegisterStatus.CreditToReceive : PurchaseRegisterStatus.ReceivedInFull;

        /// <summary>
        /// Only OpenBill takes a localized resource string; every other status shows its enum name.
        /// </summary>
        public string Status => StatusCode == PurchaseRegisterStatus.OpenBill ? Languages.Enum_PurchaseRegisterStatus_OpenBill : StatusCode.ToString();

        public int? ForeignCurrencyId => null;

        public string ForeignCurrencyCode => null;

        public decimal? CurrencyExchangeRate => null;

        public bool IsForeignPayment => ForeignCurrencyId.HasValue;

        /// <summary>What was owed before this payment.</summary>
        public decimal? TotalOwed => BalanceDue + AppliedAmount;

        /// <summary>
        /// Returns the line's own foreign amount, which is null when none is stored.
        /// </summary>
        public decimal? TotalOwedForeign => _line.AmountForeign;

        public decimal AppliedAmount
        {
            get { return _line.Amount.Value; }
            set { _line.Amount.Value = value; }
        }

        public decimal AppliedAmountForeign
        {
            // A missing foreign amount reads as 0.
            get { return _line.AmountForeign ?? 0; }
            set { _line.AmountForeign = value; }
        }

        public decimal DiscountAmount { get; set; }

        public decimal DiscountAmountForeign { get; set; }
    }
}
