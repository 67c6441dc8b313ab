/*
 * A purchase row in the print list: id, number, supplier, date, due date and amount, with no email
 * fields.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class PrintPurchasesSummary : IPrintPurchasesSummary
    {
        public int Id { get; set; }
        public string PurchaseNumber { get; set; }
        public string SupplierName { get; set; }
        public DateTime Date { get; set; }
        public DateTime DueDate { get; set; }
        public decimal Amount { get; set; }
    }
}
