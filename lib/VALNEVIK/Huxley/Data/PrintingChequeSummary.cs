/*
 * A row in the cheque printing list: event id, date, payee, amount and memo, whether the cheque
 * was already printed, and whether it is a paycheque.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class PrintingChequeSummary : IPrintingChequeSummary
    {
        public int Id { get; set; }
        public string EventId { get; set; }
        public DateTime Date { get; set; }
        public string Payee { get; set; }
        public decimal Amount { get; set; }
        public string Memo { get; set; }
        public bool ChequeAlreadyPrinted { get; set; }

        /// <summary>A pay's cheque, not a spend money payment's.</summary>
        public bool IsPaycheque { get; set; }
    }
}
