/*
 * A statement row prepared for emailing: payee with an optional PayeeUID, balance due, subject and
 * body, five addresses and a separate EmailTo. Unlike the print row, it carries no overdue amount.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class PrintStatementsEmailSummary : IPrintStatementsEmailSummary
    {
        public int Id { get; set; }
        public Guid? PayeeUID { get; set; }
        public string Payee { get; set; }
        public decimal BalanceDue { get; set; }
        public string EmailSubject { get; set; }
        public string EmailBody { get; set; }
        public string EmailAddress1 { get; set; }
        public string EmailAddress2 { get; set; }
        public string EmailAddress3 { get; set; }
        public string EmailAddress4 { get; set; }
        public string EmailAddress5 { get; set; }
        public string EmailTo { get; set; }
    }
}
