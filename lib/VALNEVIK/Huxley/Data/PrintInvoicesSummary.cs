/*
 * An invoice row in the print list: id, print source, number, date, customer and amount, with no
 * email fields.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.FormTemplates;

namespace VALNEVIK.Huxley.Data
{
    public class PrintInvoicesSummary : IPrintInvoicesSummary
    {
        public int Id { get; set; }
        public PrintSource Type { get; set; }
        public string InvoiceNumber { get; set; }
        public DateTime Date { get; set; }
        public string CustomerName { get; set; }
        public decimal Amount { get; set; }
    }
}
