/*
 * One line of an in-tray document. Account, tax type and job are held as text, not ids; quantity,
 * unit price and amount are decimals.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class InTrayDocumentLineItem : IInTrayDocumentLineItem
    {
        public string Description { get; set; }
        public string ItemNumber { get; set; }
        public decimal Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal Amount { get; set; }
        public string AccountCode { get; set; }
        public string TaxType { get; set; }
        public string Job { get; set; }
    }
}
