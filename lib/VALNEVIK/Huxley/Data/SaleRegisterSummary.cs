/*
 * One row of a register that lists invoices, orders and quotes together; it holds stored values,
 * apart from two derived members.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class SaleRegisterSummary : ISaleRegisterSummary
    {
        public int Id { get; set; }
        public Guid Uid { get; set; }
        public string SaleType { get; set; }
        /// <summary>
        /// Matches the SaleType text exactly and case-sensitively: "Order" and "Quote" map to their
        /// own types, and anything else, null included, becomes Sales.
        /// </summary>
        public SaleRegisterType Type => SaleType == "Order" ? SaleRegisterType.Order : SaleType == "Quote" ? SaleRegisterType.Quote : SaleRegisterType.Sales;
        public SaleRegisterStatus Status { get; set; }
        public int? CreatedByScreen { get; set; }
        public int? ForeignCurrencyId { get; set; }
        public string InvoiceNumber { get; set; }
        public DateTime Date { get; set; }
        /// <summary>
        /// Returns Date under the name DateOccurred.
        /// </summary>
        public DateTime DateOccurred => Date;
        public int? CardId { get; set; }
        public string CustomerName { get; set; }
        public string CustomerPO { get; set; }
        public decimal Amount { get; set; }
        public decimal BalanceDue { get; set; }
        public string Memo { get; set; }
    }
}
