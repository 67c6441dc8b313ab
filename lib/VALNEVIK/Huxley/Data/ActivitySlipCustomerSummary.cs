using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class ActivitySlipCustomerSummary : IActivitySlipSummary
    {
        public int Id { get; set; }
        public int? CustomerId { get; set; }
        public string CustomerName { get; set; }
        public decimal Units { get; set; }
        public decimal Amount { get; set; }
    }
}
