/*
 * Mirrors the amounts a user applies to one open sale onto a payment line handed in later, and
 * tells the parent payment whether that line carries any amount. The parent is injected first,
 * then the line, and every applied change then flows through OnAppliedChanged.
 */
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>An open invoice or order of the customer on a new payment; what is applied to it is stored on the payment's line for it.</summary>
    public class UIReceivePaymentEventLineInput : UISaleApplicationLine, IUIReceivePaymentEventLine
    {
        private UIReceivePaymentEvent _parent;
        private IReceivePaymentEventLineBase _line;

        public UIReceivePaymentEventLineInput(ISaleRegisterSummary sale, IUIContext context) : base(sale, context)
        {
        }

        public decimal? TotalDue => BalanceDue;

        /// <summary>
        /// This is the same BalanceDue figure as TotalDue, shown only when the sale carries a
        /// foreign currency.
        /// </summary>
        public decimal? TotalDueForeign => ForeignCurrencyId.HasValue ? BalanceDue : (decimal?)null;

        public void InjectParentEvent(UIReceivePaymentEvent parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// The outgoing line is first marked not applied so the parent stops counting it. The
        /// current amounts are then pushed into the new line.
        /// </summary>
        public void InjectNewSaleLine(IReceivePaymentEventLineBase line)
        {
            _parent?.SetApplied(_line, false);
            _line = line;
            OnAppliedChanged();
        }

        protected override void OnAppliedChanged()
        {
            if (_line == null)
            {
                return;
            }
            _line.Amount.Value = AppliedAmount;
            _line.AmountForeign = ForeignCurrencyId.HasValue ? AppliedAmountForeign : (decimal?)null;
            // Either amount being nonzero counts as applied; for example, AppliedAmount 0 with
            // AppliedAmountForeign 12.50 still reports true.
            _parent?.SetApplied(_line, AppliedAmount != 0 || AppliedAmountForeign != 0);
        }
    }
}
