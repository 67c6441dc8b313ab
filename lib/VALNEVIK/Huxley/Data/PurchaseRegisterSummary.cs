/*
 * A row in the purchase register: id and Uid, register type and status, the creating screen, and
 * foreign currency code. It also holds the purchase and supplier invoice numbers, date, optional
 * supplier card, amount, balance due and memo.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class PurchaseRegisterSummary : IPurchaseRegisterSummary
    {
        public int Id { get; set; }
        public Guid Uid { get; set; }
        public PurchaseRegisterType PurchaseType { get; set; }
        public PurchaseRegisterStatus Status { get; set; }
        public int? CreatedByScreen { get; set; }
        public string ForeignCurrencyCode { get; set; }
        public string PurchaseNumber { get; set; }
        public string SupplierInvoiceNumber { get; set; }
        public DateTime Date { get; set; }
        public int? CardId { get; set; }
        public string SupplierName { get; set; }
        public decimal Amount { get; set; }
        public decimal BalanceDue { get; set; }
        public string Memo { get; set; }
    }
}
