/*
 * Extends the shared sale-application row for a new credit settlement. Each change to the applied
 * amounts is copied onto a stored settlement line, and the parent event adds or drops that line.
 * The parent should be injected before the line so the first copy reaches the event.
 */
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>An open invoice or order of the customer on a new credit settlement; what is applied to it is stored on the settlement's line for it.</summary>
    public class UISettleSaleReturnEventLineInput : UISaleApplicationLine, IUISettleSaleReturnEventLine
    {
        private UISettleSaleReturnEvent _parent;
        private ISettleSaleReturnEventLineBase _line;

        public UISettleSaleReturnEventLineInput(ISaleRegisterSummary sale, IUIContext context) : base(sale, context)
        {
        }

        public decimal TotalDue => BalanceDue;

        public decimal TotalDueForeign => ForeignCurrencyId.HasValue ? BalanceDue : 0;

        public void InjectParentEvent(UISettleSaleReturnEvent parent)
        {
            _parent = parent;
        }

        public void InjectNewSaleLine(ISettleSaleReturnEventLineBase line)
        {
            _parent?.SetApplied(_line, false);
            _line = line;
            OnAppliedChanged();
        }

        /// <summary>
        /// Overrides the base hook. The foreign amount is written only when the sale has a currency
        /// id, otherwise null, and either amount being nonzero keeps the line on the event.
        /// </summary>
        protected override void OnAppliedChanged()
        {
            if (_line == null)
            {
                return;
            }
            _line.Amount.Value = AppliedAmount;
            _line.AmountForeign = ForeignCurrencyId.HasValue ? AppliedAmountForeign : (decimal?)null;
            _parent?.SetApplied(_line, AppliedAmount != 0 || AppliedAmountForeign != 0);
        }
    }
}
