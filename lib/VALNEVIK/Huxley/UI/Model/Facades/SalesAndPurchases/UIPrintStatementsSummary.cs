/*
 * Wraps one customer statement summary for a tickable print list. The tick is held here and
 * notifies when set, while payee, balance due and overdue amount are read from the wrapped summary
 * on each access.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    /// <summary>A customer's statement in the list to print, ticked to print it.</summary>
    public class UIPrintStatementsSummary : UIObject<IPrintStatementsSummary>, IUICheckable
    {
        private bool _checked;

        public UIPrintStatementsSummary()
        {
        }

        public UIPrintStatementsSummary(IPrintStatementsSummary summary) : base(summary)
        {
        }

        public bool Checked
        {
            get => _checked;
            set { _checked = value; OnPropertyChanged(nameof(Checked)); }
        }

        /// <summary>
        /// A plain flag; setting it raises no change notification.
        /// </summary>
        public bool ReadOnly { get; set; }

        public int Id => BusinessObject.Id;

        public string Payee => BusinessObject.Payee;

        public decimal BalanceDue => BusinessObject.BalanceDue;

        public decimal Overdue => BusinessObject.Overdue;
    }
}
