/*
 * Flags record, for each prefillable purchase header field, whether a value was pre-filled and
 * whether the user later changed it, plus whether the pre-fill check has already run.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
    public class PreFillFieldIndicatorState : IPreFillFieldIndicatorState
    {
        public bool PreFillCheckPerformed { get; set; }

        public bool HasPreFilledSupplier { get; set; }
        public bool HaveChangedPreFilledSupplier { get; set; }

        public bool HasPreFilledTaxInclusive { get; set; }
        public bool HaveChangedPreFilledTaxInclusive { get; set; }

        public bool HasPreFilledInvoiceDate { get; set; }
        public bool HaveChangedPreFilledInvoiceDate { get; set; }

        public bool HasPreFilledInvoiceNumber { get; set; }
        public bool HaveChangedPreFilledInvoiceNumber { get; set; }

        public bool HasPreFilledInvoiceComment { get; set; }
        public bool HaveChangedPreFilledInvoiceComment { get; set; }

        /// <summary>
        /// Payment URL has no matching changed flag.
        /// </summary>
        public bool HasPreFilledPaymentUrl { get; set; }
    }
}
