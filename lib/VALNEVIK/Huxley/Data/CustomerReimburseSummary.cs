using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class CustomerReimburseSummary : ICustomerReimburseSummary
    {
        public Type DomainType { get; set; }
        public int EventId { get; set; }
        public int LineId { get; set; }
        public int? JobId { get; set; }
        public string JobNumber { get; set; }
        public string EventNumber { get; set; }
        public DateTime Date { get; set; }
        public string Memo { get; set; }
        public decimal? Cost { get; set; }
        public decimal? ReimburseAmount { get; set; }
    }
}
