using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>One slip of a time billing invoice: what is billed of it now and the adjustment made to it.</summary>
    public class TimeBillingInvoiceActivitySlipsContainer
    {
        public IActivitySlipSummary ActivitySlip { get; set; }
        public decimal TemporaryUnit { get; set; }
        public decimal BillInDollar { get; set; }
        public decimal CalculatedAdjustmentCount { get; set; }
        public decimal CalculatedAdjustmentAmount { get; set; }
    }
}
