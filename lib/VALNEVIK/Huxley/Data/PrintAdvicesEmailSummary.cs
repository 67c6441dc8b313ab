/*
 * A payment listed for emailing remittance advices: cheque number, date, payee, amount and card.
 * It also holds up to five email addresses plus a default remittance address. Uid is nullable, so
 * a row may have none.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class PrintAdvicesEmailSummary : IPrintAdvicesEmailSummary
    {
        public int Id { get; set; }
        public string ChequeNumber { get; set; }
        public DateTime Date { get; set; }
        public string Payee { get; set; }
        public decimal Amount { get; set; }
        public int CardId { get; set; }
        public Guid? Uid { get; set; }
        public string EmailAddress1 { get; set; }
        public string EmailAddress2 { get; set; }
        public string EmailAddress3 { get; set; }
        public string EmailAddress4 { get; set; }
        public string EmailAddress5 { get; set; }
        public string RemittanceStatusDefaultEmail { get; set; }
    }
}
