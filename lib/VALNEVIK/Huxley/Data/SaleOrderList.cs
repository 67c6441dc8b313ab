/*
 * One row of an order list holding customer, number, dates and totals. BalanceDue is stored as
 * given, not worked out from TotalAmount and AmountPaid.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class SaleOrderList : ISaleOrderList
    {
        public int Id { get; set; }
        public int CardId { get; set; }
        public string CardName { get; set; }
        public string OrderNumber { get; set; }
        public DateTime Date { get; set; }
        public DateTime? PromisedDate { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal AmountPaid { get; set; }
        public decimal BalanceDue { get; set; }
    }
}
