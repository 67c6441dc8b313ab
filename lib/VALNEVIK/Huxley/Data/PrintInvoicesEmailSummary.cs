/*
 * An invoice row prepared for emailing. It holds the id, card, Uid, print source, number, date,
 * customer, amount and status, the online payment method as a plain int, and the subject and body
 * to send.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class PrintInvoicesEmailSummary : IPrintInvoicesEmailSummary
    {
        public int Id { get; set; }
        public int CardId { get; set; }
        public Guid Uid { get; set; }
        public PrintSource Type { get; set; }
        public string InvoiceNumber { get; set; }
        public DateTime Date { get; set; }
        public string CustomerName { get; set; }
        public decimal Amount { get; set; }
        public string InvoiceStatus { get; set; }
        public int OnlinePaymentMethod { get; set; }
        public string EmailSubject { get; set; }
        public string EmailBody { get; set; }
        /// <summary>
        /// EmailAddress1 to EmailAddress5 hold up to five addresses, kept apart from the separate
        /// EmailTo string.
        /// </summary>
        public string EmailAddress1 { get; set; }
        public string EmailAddress2 { get; set; }
        public string EmailAddress3 { get; set; }
        public string EmailAddress4 { get; set; }
        public string EmailAddress5 { get; set; }
        public string EmailTo { get; set; }
    }
}
