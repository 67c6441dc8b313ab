/*
 * A purchase row prepared for emailing, shaped like the invoice email row but with a purchase
 * number and supplier name. It holds the card, Uid, print source, date, amount, and message
 * subject and body.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class PrintPurchasesEmailSummary : IPrintPurchasesEmailSummary
    {
        public int Id { get; set; }
        public int CardId { get; set; }
        public Guid Uid { get; set; }
        public PrintSource Type { get; set; }
        public string PurchaseNumber { get; set; }
        public DateTime Date { get; set; }
        public string SupplierName { get; set; }
        public decimal Amount { get; set; }
        public string EmailSubject { get; set; }
        public string EmailBody { get; set; }
        /// <summary>
        /// Five numbered addresses sit beside a separate EmailTo string.
        /// </summary>
        public string EmailAddress1 { get; set; }
        public string EmailAddress2 { get; set; }
        public string EmailAddress3 { get; set; }
        public string EmailAddress4 { get; set; }
        public string EmailAddress5 { get; set; }
        public string EmailTo { get; set; }
    }
}
