/*
 * A projection of a purchase: id, optional event and lifecycle Uids, date, purchase and supplier
 * invoice numbers, supplier, amount, balance due, and whether a document is attached.
 */
using System;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.Huxley.Data
{
    public class PurchaseEventProjection : IPurchaseEventProjection
    {
        public int Id { get; set; }
        public Guid? EventUid { get; set; }
        public Guid? LifecycleUid { get; set; }
        public DateTime DateOccurred { get; set; }
        public string PurchaseNumber { get; set; }
        public string SupplierInvoiceNumber { get; set; }
        public string SupplierName { get; set; }
        public decimal Amount { get; set; }
        public decimal BalanceDue { get; set; }
        public bool HasDocument { get; set; }
    }
}
