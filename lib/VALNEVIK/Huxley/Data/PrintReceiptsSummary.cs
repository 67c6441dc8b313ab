/*
 * A receipt row in the print list: id, number, date, payer and amount, with no email fields.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class PrintReceiptsSummary : IPrintReceiptsSummary
    {
        public int Id { get; set; }
        public string ReceiptNumber { get; set; }
        public DateTime Date { get; set; }
        public string Payer { get; set; }
        public decimal Amount { get; set; }
    }
}
