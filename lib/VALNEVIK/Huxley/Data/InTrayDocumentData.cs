/*
 * Data read from an in-tray document: ABN, invoice and bill numbers, an IsFromAPI flag, and
 * invoice date and amount kept as strings. Beside them sit decimal totals with and without tax, a
 * tax-inclusive flag and the line items, which start as an empty list.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class InTrayDocumentData : IInTrayDocumentData
    {
        public string Abn { get; set; }
        public string InvoiceNumber { get; set; }
        public string BillNumber { get; set; }
        public string InvoiceDate { get; set; }
        public string InvoiceAmount { get; set; }
        public string Comment { get; set; }
        public bool IsFromAPI { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal TotalAmountExcludingTax { get; set; }
        public bool IsTaxInclusive { get; set; }
        public IList<IInTrayDocumentLineItem> LineItems { get; set; } = new List<IInTrayDocumentLineItem>();
    }
}
