/*
 * Base for the lines of a stored customer payment. It holds the payment line and the UI context,
 * and reads and writes the applied amounts directly on that line. Subclasses supply the sale's id,
 * type, date, status, currency and balance. Status turns the subclass's status code into localised
 * text using the context's ProductProfile.
 */
using System;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A stored line of a payment: the invoice or order it paid and how much.</summary>
    public abstract class UIReceivePaymentAppliedLine : IUIReceivePaymentEventLine
    {
        private readonly IReceivePaymentEventLineBase _line;

        protected UIReceivePaymentAppliedLine(IReceivePaymentEventLineBase line, IUIContext context)
        {
            // Context is required by Status, which reads Context.ProductProfile on every read.
            _line = line;
            Context = context;
        }

        protected IUIContext Context { get; }

        public abstract int SaleId { get; }

        public abstract SaleRegisterType LineType { get; }

        public abstract DateTime Date { get; }

        public abstract SaleRegisterStatus StatusCode { get; }

        public string Status => StatusCode.GetLocalisedText(Context.ProductProfile);

        public abstract int? ForeignCurrencyId { get; }

        /// <summary>What the invoice or order owes now.</summary>
        protected abstract decimal? BalanceDue { get; }

        /// <summary>What was owed before this payment.</summary>
        public decimal? TotalDue => BalanceDue + AppliedAmount;

        public decimal? TotalDueForeign => _line.AmountForeign;

        public decimal AppliedAmount
        {
            // Reads and writes Amount.Value in place, so the line's Amount object has to exist.
            get { return _line.Amount.Value; }
            set { _line.Amount.Value = value; }
        }

        public decimal AppliedAmountForeign
        {
            // A missing foreign amount reads as 0, but the setter always stores a value, 0
            // included.
            get { return _line.AmountForeign ?? 0; }
            set { _line.AmountForeign = value; }
        }

        /// <summary>
        /// The discounts are kept only on this object, not on the stored line.
        /// </summary>
        public decimal DiscountAmount { get; set; }

        public decimal DiscountAmountForeign { get; set; }
    }
}
