/*
 * A transaction offered for electronic payment, tagged with its ElectronicPaymentType. It carries
 * the business event id, account, date, reference, memo and amount.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class PrepareElectronicPaymentSummary : IPrepareElectronicPaymentSummary
    {
        public ElectronicPaymentTypes ElectronicPaymentType { get; set; }
        public int BusinessEventId { get; set; }
        public int AccountID { get; set; }
        public DateTime Date { get; set; }
        public string EventId { get; set; }
        public string Memo { get; set; }
        public decimal Amount { get; set; }
    }
}
