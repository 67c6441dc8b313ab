/*
 * One row of a list of open purchases: the card, purchase and supplier invoice numbers, dates,
 * days overdue and balance due, plus a discount date and amount. The foreign currency id is
 * nullable, so a row may have none.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class OpenPurchaseList : IOpenPurchaseList
    {
        public int Id { get; set; }
        public int CardId { get; set; }
        public string CardName { get; set; }
        public string PurchaseNumber { get; set; }
        public string SupplierInvoiceNumber { get; set; }
        public DateTime Date { get; set; }
        public DateTime DueDate { get; set; }
        public int DaysOverdue { get; set; }
        public decimal BalanceDue { get; set; }
        public DateTime DiscountDate { get; set; }
        public decimal DiscountAmount { get; set; }
        public int? ForeignCurrencyId { get; set; }
        public string ForeignCurrencyCode { get; set; }
    }
}
