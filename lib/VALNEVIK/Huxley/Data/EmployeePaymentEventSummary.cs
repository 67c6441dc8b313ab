/*
 * A flat summary of one employee payment, holding the payee, date, amount, event id and Uid. It
 * also carries the email address, subject and message that go with the payment.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class EmployeePaymentEventSummary : IEmployeePaymentEventSummary
    {
        public int Id { get; set; }
        public string EventId { get; set; }
        public string Payee { get; set; }
        public DateTime PaymentDate { get; set; }
        public decimal Amount { get; set; }
        public Guid Uid { get; set; }
        public string EmailAddress { get; set; }
        public string Subject { get; set; }
        public string Message { get; set; }
    }
}
